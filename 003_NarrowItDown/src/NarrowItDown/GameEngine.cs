/*
 * Runs a table game in which players narrow down a hidden card. It loads an XML config of
 * activities and lets players pick an activity. A spinner then picks a player who hides a secret
 * card, and asking turns rotate while the other players discard cards into their parkings. Control
 * arrives as events from the board, player panels, activity chooser, content loaders and timers;
 * each handler updates the shared chooser, asker, selected item, game state and current activity,
 * then tells panels and board what to show. ConnectAll and SetMainControl must run before config
 * and background loads finish, since those callbacks read the objects they store. Layout follows
 * the background image: a scale transform derived from its pixel size is applied to the canvas,
 * the board and the edge-docked panels.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Xml.Linq;

using NarrowItDown.Controls;
using NarrowItDown.Resources;
using System.Windows.Media.Imaging;
using System;
using System.Windows.Threading;
using mivaVel.Content;
using mivaVel.Extensions;
using mivaVel.Resources;
using mivaVel.Overlay;
using mivaVel.Controls;
using System.Globalization;
using System.Linq;

using mivaVel.Table;
using mivaVel.Input;
using mivaVel;
using mivaVel.Table.Utilities;
using ImageLibrary = NarrowItDown.Resources.ImageLibrary;
namespace NarrowItDown
{
    /// <summary>
    /// Keeps the whole game state in one instance; every handler below runs on the dispatcher
    /// thread through WPF events and DispatcherTimer ticks, so the fields are read and written
    /// without locking.
    /// </summary>
    public class GameEngine
    {
        private const string kChooseACardFilename = "ChooseACard.wav";
        private const string kAskAQuestionFilename = "AskAQuestion.wav";
        /// <summary>
        /// Config file loaded by LoadConfig; its root must pass the checks in LoadContent or no
        /// activity is offered.
        /// </summary>
        private const string kConfigFilename = "config.xml";
        /// <summary>
        /// Only preloaded by LoadConfig; no method shown here plays it.
        /// </summary>
        private const string kGoodQuestionFilename = "GoodQuestion.mp3";

        private const string kTableApplication = "TableApplication";
        private const string kAppName = "NarrowItDown";
        private const string kNameTag = "name";
        private const string kVersionTag = "version";
        /// <summary>
        /// Compared as an exact string with the config's version attribute, so a config marked with
        /// any other text is rejected.
        /// </summary>
        private const string kVersion = "2.5";

        private const string kImages = "Images";
        private const string kTries = "Tries";
        private const string kCards = "Cards";
        private const string kCard = "Card";
        private const string kFile = "File";
        private const string kLabel = "Label";
        private const string kBankWords = "BankWords";
        private const string kWord = "Word";

        private const string kActivities = "Activities";
        private const string kActivity = "Activity";

        /// <summary>
        /// Stays -1 until the spinner first stops, so ChooserPanel, IsIt and anything indexing
        /// mPlayerPanels by it must not be used before mBoard_SpinnerStopped.
        /// </summary>
        private int iChooser = -1;      // who chooses the item in green
        private int iAsker;             // who is asking the questions
        /// <summary>
        /// Set to -1 by StartGame and to the secret card's ID once the reshuffle timer fires after
        /// the chooser drops a card in the well.
        /// </summary>
        private int iSelectedItem;      // item selected by the Chooser
        /// <summary>
        /// Index into m_Activities; set by SetActivity.
        /// </summary>
        private int iCurrentActivity = -1;

        // local copy of controls (we know their exact type in SMART Table)
        private Canvas mBackgroundCanvas;  // background and Pause button
        /// <summary>
        /// Edge-docked containers holding the players' areas; used to shift panels in TranslateEdge
        /// and to find a panel's rotation.
        /// </summary>
        private StackPanel[] mStackPanels;      // zones for players
        private PlayerPanel[] mPlayerPanels;    // players' data
        private MainBoard mBoard;            // board with cards shuffling around
        private ActivityChooserBase mActivityChooser; // chooses an activity

        /// <summary>
        /// Holds one entry per card file of the current activity; SetActivity resets it to an empty
        /// array, and imageLoader_Completed fills it, with index i matching FNames[i] and
        /// mCards[i].
        /// </summary>
        private ImageSource[] cardBMPs = null;   // Bitmaps for background, chooser, and Card images
        private BitmapImage mBackground = null;      // background for the activity
        private BitmapImage[] mActivityImages = null;   // images for the activity CHooser

        /// <summary>
        /// Built by LoadContent from the config's Activity elements, in document order; the
        /// chooser's item IDs index into it.
        /// </summary>
        private Activity[] m_Activities = null;       // all Activities
        private Activity m_currentActivity;            // the current Activity
        private TableControl m_mainControl;
        /// <summary>
        /// Parallel to m_Activities and passed to the activity chooser together with the activity
        /// images.
        /// </summary>
        private string[] m_ActivityNames = null;

        /// <summary>
        /// This and the other m_currentActivity pass-through properties below need SetActivity to
        /// have run first, since m_currentActivity is unset until then.
        /// </summary>
        public string[] FNames
        {
            get
            {
                return m_currentActivity.FNames;
            }
        }
        private string BackgroundFName
        {
            get
            {
                return m_currentActivity.Background;

            }
        }

        public ImageSource[] Images
        {
            get
            {
                return cardBMPs;
            }
        }

        public BitmapImage BackgroundImage
        {
            get
            {
                return mBackground;
            }
        }

        public string[] Label
        {
            get
            {
                return m_currentActivity.Labels;
            }
        }

        public string[] BankWord
        {
            get
            {
                return m_currentActivity.BankWords;
            }
        }

        public AudioMode[] Modes
        {
            get
            {
                return m_currentActivity.Modes;
            }
        }

        public string[] Contents
        {
            get
            {
                return m_currentActivity.Contents;
            }
        }
        public string[] ActivityNames
        {
            get
            {
                return m_ActivityNames;
            }
        }

        /// <summary>
        /// Replaced by AdjustLayout and BackgroundImage_Loaded with the transform computed for each
        /// loaded background, always re-centred on the middle of the 1024 x 768 design area.
        /// </summary>
        private ScaleTransform m_ScaleTransform = new ScaleTransform();
        /// <summary>
        /// Design size of the game surface; layout transforms are centred on half of it (512, 384)
        /// and screen offsets are measured against it.
        /// </summary>
        public static int WIDTH = 1024;
        public static int HEIGHT = 768;

        /// <summary>
        /// Sets the UI culture to the table locale so localized resources follow it; an invalid or
        /// unavailable locale throws here, is ignored, and the thread keeps its current culture.
        /// </summary>
        public GameEngine()
        {
            try
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(TableManager.TableLocale);
            }
            catch (Exception)
            {
            }

            m_ScaleTransform.CenterX = (GameEngine.WIDTH / 2.0);
            m_ScaleTransform.CenterY = (GameEngine.HEIGHT / 2.0);
        }

        /// <summary>
        /// A round moves Spinning to Choosing (chooser hides a card) to Guessing (askers take
        /// turns) to GameOver, and NextChooser starts a new round at Spinning.
        /// </summary>
        private enum GameState { Spinning, Choosing, Guessing, GameOver };
        private GameState gameState;

        /// <summary>
        /// Created once and reused. The interval is the card sweep time plus the parking resize
        /// time, so the life-lost sound and life loss come after the cards have cleared and the
        /// parkings have resized.
        /// </summary>
        private void BuildLifeLostTimer()
        {
            if (mLifeLostTimer == null)
            {
                mLifeLostTimer = new DispatcherTimer();
                mLifeLostTimer.Interval = TimeSpan.FromSeconds(Params.sParams.CardSweepTime + Params.sParams.CardParkingResizeTime);
                mLifeLostTimer.Tick += new EventHandler(mLifeLostTimer_Tick);
            }
        }
        /// <summary>
        /// Stops the timer first, so each Start yields exactly one life loss.
        /// </summary>
        private void mLifeLostTimer_Tick(object sender, EventArgs e)
        {
            mLifeLostTimer.Stop();
            TableManager.PlayResourceAudio(soundPlayer, SoundLibrary.LifeLost, ".wav");
            ChooserPanel.LifeLost();
        }

        public int NumOfTries
        {
            get
            {
                return m_currentActivity.NumOfTries;
            }
        }

        /// <summary>
        /// Index must be a valid panel index; see iChooser.
        /// </summary>
        public PlayerPanel ChooserPanel
        {
            get
            {
                return mPlayerPanels[iChooser];
            }
        }

        public bool IsChoosing
        {
            get
            {
                return gameState == GameState.Choosing;
            }
        }

        private Canvas m_whiteCanvas = null;
        /// <summary>
        /// Wires the game to its controls and must be called before LoadConfig's results arrive,
        /// since content_Loaded hides or shows these panels. The shared MediaElement is placed on
        /// the background canvas and set to manual playback; its MediaOpened handler starts each
        /// sound as soon as it opens. Every player panel reports check presses and images removed
        /// from its parking here, and the board reports the spinner result and end-of-game presses.
        /// </summary>
        public void ConnectAll(
            PlayerPanel[] playerPanels,
            Canvas background, MainBoard board,
            ActivityChooserBase activityChooser,
            StackPanel[] stackPanels)
        {
            soundPlayer = new MediaElement();
            soundPlayer.SetManualPlayback(true);
            soundPlayer.MediaOpened += new RoutedEventHandler(soundPlayer_MediaOpened);

            mBackgroundCanvas = background;
            mBackgroundCanvas.Children.Add(soundPlayer);

            mPlayerPanels = playerPanels;
            mStackPanels = stackPanels;
            mBoard = board;
            mActivityChooser = activityChooser;

            mBoard.SetActivityChooser(mActivityChooser);
            mBoard.SpinnerStopped += new Spinner.SpinnerStoppedHandler(mBoard_SpinnerStopped);
            mBoard.EndOfGamePressed += new MainBoard.EndOfGameHandler(mBoard_EndOfGamePressed);
            foreach (PlayerPanel pp in mPlayerPanels)
            {
                pp.CheckPressed += new PlayerPanel.ToggleButtonPressed(panel_CheckPressed);
                pp.ImageRemoved += new CardParking.ImageRemovedHandler(panel_ImageRemoved);
            }
            mActivityChooser.ItemSelected += new ActivityChooserBase.ItemSelectedHandler(activityChooser_ItemSelected);

            // Loads the activity-chooser background asynchronously; layout is applied in
            // OnChooserBackgroundLoaded once the bitmap arrives.
            ResourceHelper.LoadImageFromResources(ImageLibrary.NarrowItDownBG, OnChooserBackgroundLoaded);

            BuildLifeLostTimer();
        }

        /// <summary>
        /// Applies the chooser background and then scales the main control's edge panel by the
        /// table scale factors about the design centre; m_mainControl must already be set by
        /// SetMainControl.
        /// </summary>
        public void OnChooserBackgroundLoaded(object sender, EventArgs e)
        {
            BitmapImage background = sender as BitmapImage;
            AdjustLayout(background);

            // Scale transform of the EdgeDockPanel 
            ScaleTransform scaleTransform = new ScaleTransform();
            scaleTransform.CenterX = (GameEngine.WIDTH / 2.0);
            scaleTransform.CenterY = (GameEngine.HEIGHT / 2.0);
            scaleTransform.ScaleX = TableControl.SCALEX;
            scaleTransform.ScaleY = TableControl.SCALEY;
            m_mainControl.EdgePanel.RenderTransform = scaleTransform;
        }
        /// <summary>
        /// Paints the image stretched over the background canvas and computes a stretch-or-scale
        /// transform from its pixel size, which is then shared with the board, the table control
        /// and the edge dock panel. Clearing the canvas also drops any activity background layer
        /// added by BackgroundImage_Loaded; the sound player is re-added so it stays on the canvas.
        /// The leftover screen margin on each axis, in design units, is half of screen size divided
        /// by scale minus the design size: a 1366 x 768 screen at scale 1 gives translateX 171 and
        /// translateY 0.
        /// </summary>
        private void AdjustLayout(BitmapImage image)
        {
            ImageBrush backgroundBrush = new ImageBrush();
            backgroundBrush.ImageSource = image;
            backgroundBrush.Stretch = Stretch.Fill;

            double horizontalRecovery = 1;
            double verticalRecovery = 1;

            m_ScaleTransform = Display.ApplyStretchOrScale(image.PixelWidth, image.PixelHeight);
            m_ScaleTransform.CenterX = (GameEngine.WIDTH / 2.0);
            m_ScaleTransform.CenterY = (GameEngine.HEIGHT / 2.0);
            horizontalRecovery = Display.HorizontalRecovery;
            verticalRecovery = Display.VerticalRecovery;
            this.mBackgroundCanvas.Children.Clear();
            this.mBackgroundCanvas.Children.Add(soundPlayer);
            this.mBackgroundCanvas.Background = backgroundBrush;
            this.mBackgroundCanvas.RenderTransform = m_ScaleTransform;
            mBoard.SetRecovery(horizontalRecovery, verticalRecovery);
            mBoard.SetScaleTransform(m_ScaleTransform.ScaleX, m_ScaleTransform.ScaleY);
            mBoard.TransformCanvas(new Size(GameEngine.WIDTH, GameEngine.HEIGHT));
            TableControl.SetScaleTransform(m_ScaleTransform.ScaleX, m_ScaleTransform.ScaleY);
          
            EdgeDockPanel.SetScaleTransform(horizontalRecovery, verticalRecovery);

            double translateX = (Display.GetScreenWidth() / m_ScaleTransform.ScaleX - GameEngine.WIDTH) / 2;
            double translateY = (Display.GetScreenHeight() / m_ScaleTransform.ScaleY - GameEngine.HEIGHT) / 2;

            TranslateEdge(translateX, translateY);
        }
        /// <summary>
        /// Moves the edge-docked player zones outward into the leftover margin. A horizontal margin
        /// shifts only left and right zones (left by minus X, right by plus X); only when X is zero
        /// is a vertical margin applied, to top and bottom zones. With no margin on either axis
        /// nothing moves.
        /// </summary>
        private void TranslateEdge(double translateX, double translateY)
        {
            if (translateX != 0)
            {
                foreach (StackPanel sp in this.mStackPanels)
                {
                    EdgeDock edgeDock = EdgeDockPanel.GetEdgeDock(sp);
                    switch (edgeDock)
                    {
                        case EdgeDock.Top:
                            break;
                        case EdgeDock.Left:
                            EdgeDockPanel.SetEdgeDockTranslateOffset(sp, -translateX, translateY);
                            break;
                        case EdgeDock.Right:
                            EdgeDockPanel.SetEdgeDockTranslateOffset(sp, translateX, translateY);
                            break;
                        case EdgeDock.Bottom:
                            break;
                        default:
                            break;
                    }
                }
            }
            else if(translateY != 0)
            {
                foreach (StackPanel sp in this.mStackPanels)
                {
                    EdgeDock edgeDock = EdgeDockPanel.GetEdgeDock(sp);
                    switch (edgeDock)
                    {
                        case EdgeDock.Top:
                            EdgeDockPanel.SetEdgeDockTranslateOffset(sp, translateX, translateY);
                            break;
                        case EdgeDock.Left:
                            break;
                        case EdgeDock.Right:
                            break;
                        case EdgeDock.Bottom:
                            EdgeDockPanel.SetEdgeDockTranslateOffset(sp, translateX, -translateY);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Starts playback of whatever sound the shared player has just opened.
        /// </summary>
        void soundPlayer_MediaOpened(object sender, RoutedEventArgs e)
        {
            MediaElement player = sender as MediaElement;
            player.Play();
        }
        /// <summary>
        /// Hides the chooser and loads the chosen activity's images, which ends in
        /// imageLoader_Completed and a new spin.
        /// </summary>
        private void activityChooser_ItemSelected(object sender, int id)
        {
            mBoard.HideActivityChooser();
            SetActivity(id, true);
        }

        /// <summary>
        /// Gives every player the activity's number of tries, shows all panels and starts spinning
        /// for the chooser.
        /// </summary>
        public void Reset()
        {
            // reset the panels
            foreach (PlayerPanel pp in mPlayerPanels)
            {
                pp.SetNumOfTries(NumOfTries);
                pp.Show();
            }
            NextChooser();
        }

        /// <summary>
        /// Takes the secret card out of the chooser's well and returns everyone to activity
        /// selection.
        /// </summary>
        private void mBoard_EndOfGamePressed(object sender)
        {
            ChooserPanel.Well.RemoveSecretCard();
            SelectActivity();
        }

        /// <summary>
        /// The spinner's stopped value becomes the chooser index and the round begins.
        /// </summary>
        private void mBoard_SpinnerStopped(object sender, int iValue)
        {
            iChooser = iValue;
            StartGame();
        }
        public void SetMainControl(TableControl control)
        {
            this.m_mainControl = control;
        }

        /// <summary>
        /// The asker starts equal to the chooser so that the first SetNextAsker moves to the player
        /// after the chooser. Every panel's tries are reset, panels switch to chooser-picks /
        /// others-close-eyes, and the board shuffles. Any sound still playing is stopped before the
        /// instruction plays.
        /// </summary>
        public void StartGame()
        {
            iAsker = iChooser;
            iSelectedItem = -1;
            gameState = GameState.Choosing;
            foreach (PlayerPanel pp in mPlayerPanels)
            {
                // reset the selected item for each player
                pp.SetNumOfTries(NumOfTries);
            }

            UpdatePanels();

            mBoard.ShuffleCards();

            soundPlayer.Stop();
            TableManager.PlayLocalizedAudio(soundPlayer, kChooseACardFilename);
        }

        /// <summary>
        /// Acts once the count of panels with a confirmed garbage can reaches one less than the
        /// number of panels. If the asker's discard includes the secret card, the round is lost
        /// when that card is the only discard; otherwise cards go back to the board and the turn
        /// passes, with a delayed life loss while lives remain. If only one card is left on the
        /// board, the round is won. Any other case scores the question: a good one restores a
        /// missing life, a weak one costs a delayed life, and the turn passes.
        /// </summary>
        private void panel_CheckPressed(object sender)
        {
            int iConfirmed = 0;
            foreach (PlayerPanel pp in mPlayerPanels)
            {
                if (pp.GarbageIsConfirmed)
                {
                    ++iConfirmed;
                }
            }

            if (iConfirmed == mPlayerPanels.Length - 1)
            {
                if (DiscardedItem(iSelectedItem) == true)
                {
                    List<int> discardedList = mPlayerPanels[this.iAsker].GetDiscarded();
                    // A discard list holding only the secret card ends the round as lost instead
                    // of costing a life.
                    if (discardedList.Count == 1)
                    {
                        //Revealing SecretCard
                        mBoard.RemoveBankWords();
                        string resultSpeak = TableManager.GetLocalizedString("Secret Card - Play Again");
                        TableManager.PlayInstruction(resultSpeak, AudioMode.Speak, resultSpeak);
                        GameLost();
                    }
                    else
                    {
                        if (ChooserPanel.LifesLeft > 0)
                        {
                            mLifeLostTimer.Start();
                        }
                        // Tosses every owned parked card back onto the board so the wrong discard
                        // is undone.
                        SpitCardsBack();         // bad question
                        SetNextAsker();
                    }
                }
                else if (mBoard.CardsLeft == 1)
                {
                    foreach (PlayerPanel pp in mPlayerPanels)
                    {
                        pp.GarbageReset(GarbageCan.State.ClosedConfirmed);
                        pp.SweepCards();            // remove the good question
                    }

                    //Revealing SecretCard
                    mBoard.RemoveBankWords();
                    string resultSpeak = TableManager.GetLocalizedString("Excellent Questions");
                    TableManager.PlayInstruction(resultSpeak, AudioMode.None, string.Empty);
                    GameWon();
                }
                else
                {
                    bool bEvaluateQuestion = false;
                    // Measured against the asker's discard list count and the cards still on the
                    // board, before SweepCards clears the parkings.
                    bEvaluateQuestion = EvaluateQuestion(mPlayerPanels[this.iAsker].GetDiscarded().Count, mBoard.CardsLeft);
                    foreach (PlayerPanel pp in mPlayerPanels)
                    {
                        pp.GarbageReset(GarbageCan.State.ClosedConfirmed);
                        pp.SweepCards();            // remove the good question
                    }

                    //Restore life
                    if (bEvaluateQuestion  == true && !ChooserPanel.HasAllLifes())
                    {
                        TableManager.PlayResourceAudio(soundPlayer, SoundLibrary.LifeWon, ".wav");
                        ChooserPanel.LifeBack();
                    }
                    else if (!bEvaluateQuestion && ChooserPanel.LifesLeft > 0)
                    {
                        mLifeLostTimer.Start();
                    }
                    SetNextAsker();             // continue game
                }
            }
        }

        /// <summary>
        /// Rewards a question that removed a large enough share of the cards still in play. The
        /// total must exceed the minimum count, and the discarded fraction must exceed the minimum
        /// factor (both strictly): 6 discarded and 4 left give 6 / 10 = 0.6, which earns a life if
        /// the factor is 0.5. A zero total never rewards, so the division is never reached with
        /// zero.
        /// </summary>
        private bool EvaluateQuestion(int iDiscardedCount, int iLeftCount)
        { 
            bool bAwardLife = false;
            int iTotalCount = iDiscardedCount + iLeftCount;
            if (iTotalCount > Params.sParams.MinTotalForReward)
            {
                if ((double)iDiscardedCount / (double)iTotalCount > Params.sParams.MinDiscardFactor)
                {
                    bAwardLife = true;
                }
            }
            return bAwardLife;
        }
        /// <summary>
        /// Each panel is handed a starting delay of zero; the delay is a double passed by value, so
        /// staggering restarts for each panel.
        /// </summary>
        private void SpitCardsBack()
        {
            double delay = 0;
            foreach (PlayerPanel panel in mPlayerPanels)
            {
                SpitCardsBack(panel, delay);
            }
        }

        /// <summary>
        /// Empties one parking. Only images the panel owns are thrown back to the board, each one
        /// CardShuffleDelay seconds later than the previous; images it only mirrors from other
        /// panels are just removed. The loop also stops if the parking reports no first image while
        /// not empty, and the final Clear and UpdateSpacer leave the parking empty and relaid out.
        /// </summary>
        private void SpitCardsBack(PlayerPanel panel, double delay)
        {
            CardParking parking = panel.Parking;

            while (!parking.IsEmpty)
            {
                CardParking.IndexedImage ii = parking.GetFirstImage();
                if (ii == null)
                {
                    break;
                }
                if (ii.Owned)
                {
                    Point parkingPoint = parking.ImageLocation(ii.Index);
                    mBoard.TossCard(parkingPoint, parking, ii.Index, delay);
                    delay += Params.sParams.CardShuffleDelay;
                }
                parking.RemoveImage(ii.Index);
            }
            parking.Clear();
            panel.UpdateSpacer();
        }

        /// <summary>
        /// Ends the round with no asker and reveals the secret card at the chooser's panel, passing
        /// 0 where GameWon passes the lives left.
        /// </summary>
        private void GameLost()
        {
            iAsker = -1;
            gameState = GameState.GameOver;

            UpdatePanels();

            mBoard.RevealSecretCard(cardBMPs[SelectedItem], mCards[SelectedItem].Label,
                ChooserPanel, PanelRotation(ChooserPanel), 0);
        }
        /// <summary>
        /// Like GameLost but reports the chooser's remaining lives with the revealed card.
        /// </summary>
        private void GameWon()
        {
            iAsker = -1;
            gameState = GameState.GameOver;

            UpdatePanels();

            mBoard.RevealSecretCard(cardBMPs[SelectedItem], mCards[SelectedItem].Label,
                ChooserPanel, PanelRotation(ChooserPanel), ChooserPanel.LifesLeft);
        }

        /// <summary>
        /// Asks whether the current asker's discard contains the given card ID.
        /// </summary>
        private bool DiscardedItem(int iSelectedItem)
        {
            return mPlayerPanels[iAsker].DiscardedItem(iSelectedItem);
        }

        /// <summary>
        /// Sets every panel's display state from gameState and the chooser and asker indexes.
        /// </summary>
        private void UpdatePanels()
        {
            switch (gameState)
            {
                case GameState.Spinning:
                    UpdatePanelsSpinning();
                    break;
                case GameState.Choosing:
                    UpdatePanelsChoosing();
                    break;
                case GameState.Guessing:
                    UpdatePanelsGuessing();
                    break;
                case GameState.GameOver:
                    UpdatePanelsGameOver();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The chooser keeps the selection hidden, everyone else sees the guesser view, and every
        /// panel's garbage can and done button are disabled.
        /// </summary>
        private void UpdatePanelsGameOver()
        {
            for (int i = 0; i < mPlayerPanels.Length; ++i)
            {
                if (i == iChooser)
                {
                    mPlayerPanels[i].SetState(PlayerPanel.DisplayState.HideSelection);
                }
                else
                {
                    mPlayerPanels[i].SetState(PlayerPanel.DisplayState.Guesser);
                }
                // disable the GarbageCan and Done button
                mPlayerPanels[i].Disable();
            }
        }

        private void UpdatePanelsSpinning()
        {
            foreach (PlayerPanel pp in mPlayerPanels)
            {
                pp.SetState(PlayerPanel.DisplayState.Spinning);
            }
        }
        private void UpdatePanelsChoosing()
        {
            for (int i = 0; i < mPlayerPanels.Length; ++i)
            {
                if (i == iChooser)
                {
                    mPlayerPanels[i].SetState(PlayerPanel.DisplayState.PickItem);
                }
                else
                {
                    mPlayerPanels[i].SetState(PlayerPanel.DisplayState.CloseYourEyes);
                }
            }
        }
        /// <summary>
        /// Three roles per round: the chooser hides the selection, the asker asks, and all others
        /// guess.
        /// </summary>
        private void UpdatePanelsGuessing()
        {
            for (int i = 0; i < mPlayerPanels.Length; ++i)
            {
                if (i == iChooser)
                {
                    mPlayerPanels[i].SetState(PlayerPanel.DisplayState.HideSelection);
                }
                else if (i == iAsker)
                {
                    mPlayerPanels[i].SetState(PlayerPanel.DisplayState.AskQuestion);
                }
                else
                {
                    mPlayerPanels[i].SetState(PlayerPanel.DisplayState.Guesser);
                }
            }
        }

        /// <summary>
        /// Advances the chooser by one, wrapping to 0 at MaxNumPlayers, and makes that player the
        /// asker too.
        /// </summary>
        private void ChooseNextPlayer()
        {
            ++iChooser;
            if (iChooser == Params.sParams.MaxNumPlayers)
            {
                iChooser = 0;
            }

            iAsker = iChooser;
        }

        public int Chooser
        {
            get
            {
                return iChooser;
            }
        }
        /// <summary>
        /// Compares by reference with the chooser's panel.
        /// </summary>
        public bool IsIt(PlayerPanel panel)
        {
            return panel == mPlayerPanels[iChooser];
        }

        public int SelectedItem
        {
            set
            {
                iSelectedItem = value;
            }
            get
            {
                return iSelectedItem;
            }
        }

        /// <summary>
        /// Leaves Choosing for Guessing, then moves the asker to the next panel, wrapping at the
        /// panel count and skipping the chooser. With 4 panels and chooser 2, asker 1 becomes 2,
        /// which is the chooser, so it becomes 3; asker 3 wraps to 0.
        /// </summary>
        public void SetNextAsker()
        {
            if (gameState == GameState.Choosing)
            {
                gameState = GameState.Guessing;
            }
            iAsker = (iAsker + 1) % mPlayerPanels.Length;
            if (iAsker == iChooser)
            {
                iAsker = (iAsker + 1) % mPlayerPanels.Length;
            }
            UpdatePanels();
        }

        /// <summary>
        /// Switches the current activity and discards the previous card images and background. With
        /// bLoadBitmaps false no images are loaded, so cardBMPs stays an array of nulls.
        /// </summary>
        public void SetActivity(int iActivity, bool bLoadBitmaps)
        {
            iCurrentActivity = iActivity;
            m_currentActivity = m_Activities[iCurrentActivity];
            cardBMPs = new BitmapImage[FNames.Length];
            mBackground = null;

            if (bLoadBitmaps == true)
            {
                LoadActivityBitmaps();
            }
        }

        // Activity done return to the chooser and pick a new activity
        public void NextChooser()
        {
            // Spinning state is set before UpdatePanels so every panel shows the spinning view
            // while the spinner decides the next chooser.
            gameState = GameState.Spinning;
            UpdatePanels();
            mBoard.ShowSpinner();
        }
        /// <summary>
        /// Abandons the round in progress: stops board animations and the pending reshuffle, clears
        /// every parking and well, and removes the cards before going back to activity selection.
        /// </summary>
        public void SwitchActivity()
        {
            mBoard.StopSpinner();
            mBoard.StopSinking();
            mBoard.HideEOG();
            if (mShuffleCardsTimer != null)
            {
                mShuffleCardsTimer.Stop();
            }
            foreach (PlayerPanel pp in mPlayerPanels)
            {
                pp.ClearParking();
                pp.Well.RemoveSecretCard();
            }

            mBoard.RemoveAllCards();
            mBoard.HideSpinner();

            SelectActivity();
        }

        /// <summary>
        /// Puts every panel into activity-choice mode, shows the chooser, and reloads the chooser
        /// background, which resets the layout to it.
        /// </summary>
        private void SelectActivity()
        {
            foreach (PlayerPanel pp in mPlayerPanels)
            {
                pp.SetState(PlayerPanel.DisplayState.ChooseActivity);
            }
            mBoard.ShowActivityChooser();
            ResourceHelper.LoadImageFromResources(ImageLibrary.NarrowItDownBG, OnChooserBackgroundLoaded);
        }

        /// <summary>
        /// Builds one ImageCard per card file, wiring drop and touch-move handlers and its audio
        /// settings, into the mCards array already given to the board. Audio stays disabled from
        /// here until a secret card is dropped in the well. A failing card is skipped with its slot
        /// left null; only an exception with an empty message stops the loop early.
        /// </summary>
        private void BuildImageCards()
        {
            TableManager.DisableAudio();
            for (int i = 0; i < FNames.Length; ++i)
            {
                try
                {
                    ImageCard ic = new ImageCard(Images[i], Label[i], i, 0.0, 0.0, 0.0);
                    ic.OnDropped += new ImageCard.CardDropped(OnCardDropped);
                    ic.TouchMove += new TouchContactEventHandler(CardMoved);
                    ic.AudioMode = Modes[i];
                    ic.AudioContent = Contents[i];
                    mCards[i] = ic;
                }
                catch (Exception objEx) // swallow the missing resource exceptions
                {
                    if (objEx.Message.Length == 0)
                    {
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Lights the card's target glow while it hovers over a valid drop point.
        /// </summary>
        void CardMoved(object sender, TouchContactEventArgs e)
        {
            ImageCard card = sender as ImageCard;
            Boolean isOnTarget = IsCardOverDropTarget(card);
            card.GlowTarget(isOnTarget);
        }
        /// <summary>
        /// While choosing, the only target is the chooser's well, tested at the card centre in the
        /// chooser's player area. Otherwise the target is any non-chooser parking within the drop
        /// radius of the centre in board coordinates.
        /// </summary>
        Boolean IsCardOverDropTarget(ImageCard card)
        {
            if (IsChoosing)
            {
                GeneralTransform transform = card.TransformToVisual(ChooserPanel.PlayersArea);
                Point hotPoint = card.Center;
                hotPoint = transform.Transform(hotPoint);
                return ChooserPanel.IsAtWell(hotPoint, Params.sParams.CardDropRadius);
            }
            else
            {
                GeneralTransform transform = card.TransformToVisual(mBoard.UIElement);
                Point hotPoint = transform.Transform(card.Center);
                CardParking parking = FindParkingAt(hotPoint, Params.sParams.CardDropRadius);
                return parking != null;
            }
        }
        private DispatcherTimer mLifeLostTimer = null;
        private DispatcherTimer mShuffleCardsTimer = null;
        /// <summary>
        /// Handles a card released by touch. A card no longer on the board is ignored, so a drop
        /// already handled is not handled twice. Dropping in the chooser's well while choosing
        /// makes it the secret card; elsewhere, a drop near a guesser's parking moves it there, and
        /// any other drop leaves it on the board.
        /// </summary>
        private void OnCardDropped(object sender, Point cardPoint)
        {
            ImageCard card = sender as ImageCard;
            if (card == null)
            {
                return;
            }
            else  // card has already been dropped
            {
                if (!mBoard.Contains(card))
                {
                    return;
                }
            }
            card.GlowTarget(false);

            if (IsChoosing)
            {
                GeneralTransform transform = card.TransformToVisual(ChooserPanel.PlayersArea);
                Point panelPoint = transform.Transform(cardPoint);
                if (ChooserPanel.IsAtWell(panelPoint, Params.sParams.CardDropRadius))
                {
                    // State changes at once, so further drops during the reshuffle delay go to the
                    // parking branch instead of choosing a second secret card.
                    gameState = GameState.Guessing;
                    SetSecretCard(card);
                    // pause, and shuffle the rest of the cards back in

                    mShuffleCardsTimer = new DispatcherTimer();
                    mShuffleCardsTimer.Interval = TimeSpan.FromSeconds(Params.sParams.CardReshuffleDelay);
                    // Re-enables the audio that BuildImageCards disabled, before the
                    // ask-a-question instruction plays.
                    TableManager.EnableAudio();
                    mShuffleCardsTimer.Tick += new EventHandler(
                        (s, e) =>
                        {
                            mShuffleCardsTimer.Stop();
                            SelectedItem = card.ID;
                            mBoard.ShuffleCards();
                            SetNextAsker();
                            soundPlayer.Stop();
                            TableManager.PlayLocalizedAudio(soundPlayer, kAskAQuestionFilename);
                        }
                    );
                    mShuffleCardsTimer.Start();
                }
            }
            else
            {
                // transfer to another parking spot?
                GeneralTransform transform = card.TransformToVisual(mBoard.UIElement);
                Point boardPoint = transform.Transform(cardPoint);
                CardParking onParking = FindParkingAt(boardPoint, Params.sParams.CardDropRadius);
                if (onParking != null)
                {
                    TransferCardToParking(card, onParking);
                }
            }
        }

        /// <summary>
        /// Shrinks the other cards, opens the chooser's well and sinks the card into it rotated to
        /// match the chooser's edge.
        /// </summary>
        private void SetSecretCard(ImageCard card)
        {
            mBoard.ShrinkRemainigCards(card);
            ChooserPanel.OpenWell();
            mBoard.SinkCard(card, ChooserPanel, PanelRotation(ChooserPanel));
        }

        /// <summary>
        /// Returns the rotation of the edge holding this panel's player area, or 0 if no stack
        /// panel contains it.
        /// </summary>
        private double PanelRotation(PlayerPanel playerPanel)
        {
            foreach (StackPanel stackPanel in mStackPanels)
            {
                if (stackPanel.Children.Contains(playerPanel.PlayersArea))
                {
                    EdgeDock edgeDock = EdgeDockPanel.GetEdgeDock(stackPanel);
                    double rotation = EdgeDockPanel.GetRotation(edgeDock);
                    return rotation;
                }
            }
            return 0;
        }

        /// <summary>
        /// Every panel records the card: the target parking's panel as its own, the rest as another
        /// player's. Then the card is taken off the board.
        /// </summary>
        private void TransferCardToParking(ImageCard card, CardParking onParking)
        {
            foreach (PlayerPanel panel in mPlayerPanels)
            {
                if (panel.Parking == onParking)
                {
                    panel.AddOwnCard(card);
                }
                else
                {
                    panel.AddOthersCard(card);
                }
            }
            mBoard.RemoveCard(card);
        }

        /// <summary>
        /// Checks each non-chooser panel in order and returns the first parking within the radius
        /// of the point, or null when none matches.
        /// </summary>
        private CardParking FindParkingAt(Point boardPoint, double radius)
        {
            foreach (PlayerPanel panel in mPlayerPanels)
            {
                if (panel != ChooserPanel)
                {
                    //transform from Board co-ordinates to the parking-area co-ordinates
                    GeneralTransform transform = mBoard.UIElement.TransformToVisual(panel.PlayersArea);
                    Point parkPoint = transform.Transform(boardPoint);
                    if (panel.InParking(parkPoint, radius))
                    {
                        return panel.Parking;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs when a card is dragged out of a parking: the other panels drop their copy of that
        /// ID, and the card is put back on the board at the release point, measured from the
        /// sending panel's player area.
        /// </summary>
        void panel_ImageRemoved(object sender, CardParking.ImageRemovedArgs args)
        {
            // remove from all lists of parking card ID's
            foreach (PlayerPanel panel in mPlayerPanels)
            {
                if (panel != sender)
                {
                    panel.RemoveImage(args.ID);
                }
            }
            //add to the board
            ImageCard card = mCards[args.ID];
            mBoard.AddCardAt(card, ((PlayerPanel)sender).PlayersArea, args.ReleasePoint);
        }

        /// <summary>
        /// Returns true only while the activity chooser is showing; otherwise it abandons the
        /// current activity, returns to the chooser and reports false.
        /// </summary>
        public bool CloseRequested()
        {
            if (mBoard.IsChoosingActivity)
            {
                return true;
            }

            SwitchActivity();
            return false;
        }
        /// <summary>
        /// Within this class it is raised only from LoadError, so subscribers hear from it only
        /// when loading fails.
        /// </summary>
        public event ContentEventHandler Loaded;

        /// <summary>
        /// Starts two independent asynchronous loads: the config XML, handled in content_Loaded,
        /// and the good-question sound.
        /// </summary>
        public void LoadConfig()
        {
            ContentManager cmgr = new ContentManager();
            cmgr.Loaded += new ContentEventHandler(content_Loaded);
            cmgr.LoadXml(kConfigFilename);
            ContentManager cmgr2 = new ContentManager();

            cmgr2.Loaded += new ContentEventHandler(audioContent_Loaded);
            // We play it here to make sure it is cached in the later flow in the SoundPlayer
            cmgr2.LoadSound(kGoodQuestionFilename);
        }

        private void audioContent_Loaded(object sender, ContentEventArgs e)
        {
            // The loaded sound only warms the cache; soundPlayer, wired in ConnectAll, stays the
            // player of every later sound.
        }
        /// <summary>
        /// A cancelled or failed load is reported through Loaded. Any failure, including a config
        /// rejected by LoadContent, hides all panels and shows no chooser; success goes straight to
        /// activity selection while the activity images are still loading.
        /// </summary>
        private void content_Loaded(object sender, ContentEventArgs e)
        {
            // copy events parameters for the parent, in case we do not get here...
            if (e.Cancelled || e.Error != null)
                LoadError(new ContentEventArgs(e.Error));
            // A config that fails to load or to check out (LoadContent raises its own error) leaves
            // the panels faded and no menu.
            if (e.Cancelled || e.Error != null || !LoadContent(e.Content as XDocument, true))
            {
                foreach (PlayerPanel panel in mPlayerPanels)
                {
                    panel.Hide();
                }
                return;
            }

            // the activities are loaded: show the Chooser for the first one
            SelectActivity();
        }

        /// <summary>
        /// Returns false for a null document without raising an error.
        /// </summary>
        public bool LoadContent(XDocument root, bool bLoadImages)
        {
            if (root != null)
            {
                XElement xlapp = null;
                bool bret = LoadContent(root, ref xlapp, bLoadImages);
                return bret;
            }
            return false;
        }
        /// <summary>
        /// Validates the TableApplication root (name and version attributes must match exactly,
        /// each failure reported via LoadError), then builds one Activity per Activity element. A
        /// missing Activities element, no Activity elements, or any Activity.Load returning null
        /// makes it return false without raising an error. On success the activity chooser images
        /// are loaded asynchronously when requested.
        /// </summary>
        public bool LoadContent(XDocument root, ref XElement xlapp, bool bLoadActivityImage)
        {
            XElement xactivities = null;

            xlapp = root.Element(kTableApplication);
            if (xlapp == null)
            {
                LoadError(string.Format("Missing [{0}] tag", kTableApplication));
                return false;
            }
            XAttribute xa = xlapp.Attribute(kNameTag);
            if ((xa == null) || (xa.Value != kAppName))
            {
                LoadError(string.Format("[{0}.name] attribute must be [{1}]", kTableApplication, kAppName));
                return false;
            }
            xa = xlapp.Attribute(kVersionTag);
            if ((xa == null) || (xa.Value != kVersion))
            {
                LoadError(string.Format("[{0}.version] attribute must be [{1}]", kTableApplication, kVersion));
                return false;
            }
            xactivities = xlapp.Element(kActivities);
            if (xactivities == null)
            {
                return false;
            }

            IEnumerable<XElement> actdecl = xactivities.Elements(kActivity);
            if (actdecl.Count() == 0)
            {
                return false;
            }
            // allocate all Activities
            m_Activities = new Activity[actdecl.Count()];
            m_ActivityNames = new string[actdecl.Count()];
            int iAct = 0;
            foreach (XElement xPack in actdecl)
            {
                m_Activities[iAct] = Activity.Load(xPack);
                if (m_Activities[iAct] == null)
                {
                    return false;
                }
                m_ActivityNames[iAct] = m_Activities[iAct].Name;
                ++iAct;
            }

            // Load Activity Chooser
            string[] FActivityNames = new string[m_Activities.Length];
            for (iAct = 0; iAct < FActivityNames.Length; ++iAct)
            {
                // One chooser image per activity, in activity order, so the loaded images line up
                // with ActivityNames.
                FActivityNames[iAct] = m_Activities[iAct].ActivityImage;
            }

            if (bLoadActivityImage == true)
            {
                ContentManager.ImageArrayLoader actLoader = new ContentManager.ImageArrayLoader(FActivityNames);
                actLoader.Completed += new ContentManager.ImageArrayLoader.ImagesLoadedHandler(activityImages_Completed);
                actLoader.Go();
            }
            return true;
        }

        /// <summary>
        /// Hands the loaded chooser images and names to the activity chooser when it has been
        /// connected; otherwise they are only kept in mActivityImages.
        /// </summary>
        private void activityImages_Completed(object sender, EventArgs e)
        {
            ContentManager.ImageArrayLoader loader = sender as ContentManager.ImageArrayLoader;
            mActivityImages = loader.Images;
            if (mActivityChooser != null)
            {
                mActivityChooser.SetData(mActivityImages, ActivityNames);
            }
        }
        /// <summary>
        /// Loads the optional activity background and the card images separately; the two complete
        /// on their own, and only the card images continue the game through imageLoader_Completed.
        /// </summary>
        private void LoadActivityBitmaps()
        {
            mBackground = null;
            if (!string.IsNullOrEmpty(BackgroundFName))
            {
                ContentManager cmgr = new ContentManager();
                cmgr.Loaded += new ContentEventHandler(BackgroundImage_Loaded);
                cmgr.LoadImage(BackgroundFName);
            }
            ContentManager.ImageArrayLoader imageLoader = new ContentManager.ImageArrayLoader(FNames);
            imageLoader.Completed += new ContentManager.ImageArrayLoader.ImagesLoadedHandler(imageLoader_Completed);
            imageLoader.Go();
        }

        private System.Windows.Controls.MediaElement soundPlayer;

        /// <summary>
        /// Fills cardBMPs by index: the loaded image, or a blocked-access placeholder when a file
        /// was named but did not load, or null when no file was named. It then creates the card
        /// array, gives it to the board, builds the cards into it and resets the players, which
        /// starts the spin.
        /// </summary>
        private void imageLoader_Completed(object sender, EventArgs e)
        {
            ContentManager.ImageArrayLoader loader = sender as ContentManager.ImageArrayLoader;
            cardBMPs = new ImageSource[loader.Images.Length];
            for (int i = 0; i < loader.Images.Length; ++i)
            {
                if (loader.Images[i] != null)
                {
                    cardBMPs[i] = loader.Images[i];
                }
                else if (FNames[i] != null)
                {
                    BitmapImage bi = new BitmapImage(ImageLibrary.AccessBlocked);
                    cardBMPs[i] = bi;
                }
                else
                {
                    cardBMPs[i] = null;
                }
            }
            // ImageArrayLoader has called all of our ContentDelegate
            mCards = new ImageCard[FNames.Length];
            mBoard.SetCards(mCards);
            BuildImageCards();

            Reset();
        }

        private ImageCard[] mCards;

        /// <summary>
        /// Keeps the loaded background and, once the main control is set, shows it on a new canvas
        /// layered over a white background canvas, with a scale transform from its pixel size. If
        /// no image arrived, the default game background brush is painted instead.
        /// </summary>
        private void BackgroundImage_Loaded(object sender, ContentEventArgs e)
        {
            if (e.Content != null)
            {
                BitmapImage img = e.Content as BitmapImage;
                mBackground = img;
            }

            if (this.m_mainControl != null)
            {
                this.m_whiteCanvas = new Canvas();
                if (mBackground != null)
                {
                    ImageBrush backgroundBrush = new ImageBrush();
                    backgroundBrush.ImageSource = mBackground;
                    backgroundBrush.Stretch = Stretch.Fill;

                    double horizontalRecovery = 1;
                    double verticalRecovery = 1;

                    m_ScaleTransform = Display.ApplyStretchOrScale(mBackground.PixelWidth, mBackground.PixelHeight);
                    m_ScaleTransform.CenterX = (GameEngine.WIDTH / 2.0);
                    m_ScaleTransform.CenterY = (GameEngine.HEIGHT / 2.0);
                    horizontalRecovery = Display.HorizontalRecovery;
                    verticalRecovery = Display.VerticalRecovery;
                    this.m_whiteCanvas.Background = backgroundBrush;
                    this.mBackgroundCanvas.SetValue(Canvas.BackgroundProperty, new SolidColorBrush(Colors.White)); 
                    if (this.mBackgroundCanvas.Children.Contains(this.m_whiteCanvas))
                    {
                        this.mBackgroundCanvas.Children.Remove(this.m_whiteCanvas);                        
                    }
                    else
                    {
                        //Restore the size of this.m_whiteCanvas
                        m_whiteCanvas.Width = mBackgroundCanvas.ActualWidth;
                        m_whiteCanvas.Height = mBackgroundCanvas.ActualHeight;
                    }
                    this.mBackgroundCanvas.Children.Add(this.m_whiteCanvas);
                    this.mBackgroundCanvas.RenderTransform = m_ScaleTransform;
                }
                else
                {
                    // Display a black board just in case there is no background, 
                    // Black may look like not loading.
                    this.mBackgroundCanvas.Background = ImageLibrary.NarrowItDownBG.BrushFromBitmap();
                }
            }
        }
        /// <summary>
        /// Raises Loaded with the error arguments when anyone subscribes; with no subscriber the
        /// error is dropped.
        /// </summary>
        private void LoadError(ContentEventArgs contentEventArgs)
        {
            if (Loaded != null)
            {
                Loaded(this, contentEventArgs);
            }
        }
        /// <summary>
        /// Wraps the message in an exception so text errors reach subscribers the same way as load
        /// failures.
        /// </summary>
        private void LoadError(string szMessage)
        {
            LoadError(new ContentEventArgs(new Exception(szMessage)));
        }

    }
}
