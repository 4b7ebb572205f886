/*
 * A WPF grid that runs addition activities: it shows a background picture, the question text, a
 * running total and up to four edge panels of denominations that can be dragged onto the picture.
 * The constructor builds the layers and starts loading the activity; the first question loads once
 * both the control's Loaded event and the activity's Loaded event have fired, in whichever order.
 * QuestionChanged rebuilds the UI for the current question. Each clone dropped on the picture is
 * checked in DraggableDenomination_RestPositionReached, which asks the question to recount its
 * answer. The question's events then refresh the total text or play a compliment that moves to the
 * next question. AdjustLayout sizes the picture from the background image's pixel size and the
 * last known control size.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using AdditionPlus;
using mivaVel.Controls;
using mivaVel.Denominations.Controls;
using mivaVel.Extensions;
using mivaVel.Input;
using mivaVel.Overlay;
using mivaVel.Preview;
using mivaVel.Resources;
using mivaVel.Table;
using mivaVel.Table.Utilities;

namespace AdditionPlus
{
    /// <summary>
    /// Control responsible for displaying Addition activities.
    /// </summary>
    public class AdditionPlusControl : Grid, INavigable
    {
        #region Constants

        /// <summary>
        /// Horizontal gap placed on each side of every cloner in the edge panels.
        /// </summary>
        const double DenominationClonerMargin = 13;

        /// <summary>
        /// Used as the height of each denomination panel, the base margin of the frame rectangles,
        /// and twice per axis in the space the picture may fill.
        /// </summary>
        const double DenominationClonerBorderThickness = 92;

        /// <summary>
        /// Base margin of the question text panel, before AdjustLayout adds the centring offset.
        /// </summary>
        const double QuestionEdgePanelThickness = 99;

        /// <summary>
        /// Base margin of the answer text panel, larger than the question margin so the totals sit
        /// inside the question text.
        /// </summary>
        const double AnswerEdgePanelThickness = 127;

        const double FrameEdgeRadius = 13;

        const double QuestionFontSize = 27;

        const double AnswerFontSize = 70;

        const double FrameBorderThickness = 10;

        const AudioMode ReadSum = AudioMode.Speak;

        /// <summary>
        /// Drawing the canvas and the frame rectangles at this z-index keeps them beneath the edge
        /// panels, which keep the default index of zero.
        /// </summary>
        const int SmallestZIndex = -1;

        const string kAudioMode = "audioMode";

        const string kAudioContent = "audioContent";

        const string kNone = "none";

        const string kSpeak = "speak";

        const string kSpell = "spell";

        const string kFile = "file";

        #endregion

        /// <summary>
        /// Builds the whole visual tree once; later questions only change the contents of the
        /// panels and canvases created here.
        /// </summary>
        public AdditionPlusControl()
        {
            this.Loaded += this.AdditionControl_Loaded;
            this.SizeChanged += this.AdditionPlusControl_SizeChanged;

            m_topQuestionTextBlock.Foreground = new SolidColorBrush(Colors.White);
            m_topQuestionTextBlock.FontSize = QuestionFontSize;
            // One DropShadowEffect instance is shared by all six text blocks.
            m_topQuestionTextBlock.Effect = m_dropShadowEffect;
            m_topQuestionTextBlock.IsHitTestVisible = false;
            // All text blocks start hidden; QuestionChanged shows only those on sides that have
            // denominations.
            m_topQuestionTextBlock.Visibility = Visibility.Collapsed;

            m_bottomQuestionTextBlock.Foreground = new SolidColorBrush(Colors.White);
            m_bottomQuestionTextBlock.FontSize = QuestionFontSize;
            m_bottomQuestionTextBlock.Effect = m_dropShadowEffect;
            m_bottomQuestionTextBlock.IsHitTestVisible = false;
            m_bottomQuestionTextBlock.Visibility = Visibility.Collapsed;

            m_questionEdgeDockPanel.Margin = new Thickness(AdditionPlusControl.QuestionEdgePanelThickness);
            m_questionEdgeDockPanel.Children.Add(m_topQuestionTextBlock);
            m_questionEdgeDockPanel.Children.Add(m_bottomQuestionTextBlock);

            EdgeDockPanel.SetEdgeDock(m_topQuestionTextBlock, EdgeDock.Top);
            EdgeDockPanel.SetEdgeDock(m_bottomQuestionTextBlock, EdgeDock.Bottom);
            
            m_leftAnswerTextBlock.FontSize = AnswerFontSize;
            m_leftAnswerTextBlock.Foreground = new SolidColorBrush(Colors.Orange);
            m_leftAnswerTextBlock.Effect = m_dropShadowEffect;
            m_leftAnswerTextBlock.IsHitTestVisible = false;
            m_leftAnswerTextBlock.Visibility = Visibility.Collapsed;

            m_bottomAnswerTextBlock.FontSize = AnswerFontSize;
            m_bottomAnswerTextBlock.Foreground = new SolidColorBrush(Colors.Orange);
            m_bottomAnswerTextBlock.Effect = m_dropShadowEffect;
            m_bottomAnswerTextBlock.IsHitTestVisible = false;
            m_bottomAnswerTextBlock.Visibility = Visibility.Collapsed;

            m_rightAnswerTextBlock.FontSize = AnswerFontSize;
            m_rightAnswerTextBlock.Foreground = new SolidColorBrush(Colors.Orange);
            m_rightAnswerTextBlock.Effect = m_dropShadowEffect;
            m_rightAnswerTextBlock.IsHitTestVisible = false;
            m_rightAnswerTextBlock.Visibility = Visibility.Collapsed;

            m_topAnswerTextBlock.FontSize = AnswerFontSize;
            m_topAnswerTextBlock.Foreground = new SolidColorBrush(Colors.Orange);
            m_topAnswerTextBlock.Effect = m_dropShadowEffect;
            m_topAnswerTextBlock.IsHitTestVisible = false;
            m_topAnswerTextBlock.Visibility = Visibility.Collapsed;

            m_answerEdgeDockPanel.Margin = new Thickness(AdditionPlusControl.AnswerEdgePanelThickness);
            m_answerEdgeDockPanel.Children.Add(m_leftAnswerTextBlock);
            m_answerEdgeDockPanel.Children.Add(m_bottomAnswerTextBlock);
            m_answerEdgeDockPanel.Children.Add(m_rightAnswerTextBlock);
            m_answerEdgeDockPanel.Children.Add(m_topAnswerTextBlock);

            EdgeDockPanel.SetEdgeDock(m_leftAnswerTextBlock, EdgeDock.Left);
            EdgeDockPanel.SetEdgeDock(m_bottomAnswerTextBlock, EdgeDock.Bottom);
            EdgeDockPanel.SetEdgeDock(m_rightAnswerTextBlock, EdgeDock.Right);
            EdgeDockPanel.SetEdgeDock(m_topAnswerTextBlock, EdgeDock.Top);

            m_leftDenominationPanel.Orientation = Orientation.Horizontal;
            m_bottomDenominationPanel.Orientation = Orientation.Horizontal;
            m_rightDenominationPanel.Orientation = Orientation.Horizontal;
            m_topDenominationPanel.Orientation = Orientation.Horizontal;

            m_leftDenominationPanel.Height = AdditionPlusControl.DenominationClonerBorderThickness;
            m_bottomDenominationPanel.Height = AdditionPlusControl.DenominationClonerBorderThickness;
            m_rightDenominationPanel.Height = AdditionPlusControl.DenominationClonerBorderThickness;
            m_topDenominationPanel.Height = AdditionPlusControl.DenominationClonerBorderThickness;

            m_denominationEdgeDockPanel.Children.Add(m_leftDenominationPanel);
            m_denominationEdgeDockPanel.Children.Add(m_bottomDenominationPanel);
            m_denominationEdgeDockPanel.Children.Add(m_rightDenominationPanel);
            m_denominationEdgeDockPanel.Children.Add(m_topDenominationPanel);

            EdgeDockPanel.SetEdgeDock(m_leftDenominationPanel, EdgeDock.Left);
            EdgeDockPanel.SetEdgeDock(m_bottomDenominationPanel, EdgeDock.Bottom);
            EdgeDockPanel.SetEdgeDock(m_rightDenominationPanel, EdgeDock.Right);
            EdgeDockPanel.SetEdgeDock(m_topDenominationPanel, EdgeDock.Top);

            // The main canvas is added first, so among the children at the same z-index it is
            // drawn under the frame rectangles added next.
            Canvas.SetZIndex(m_mainCanvas, SmallestZIndex);
            this.Children.Add(m_mainCanvas);

            // Frames go in before the three dock panels, so the panels and their cloners draw
            // above the frame.
            this.BuildFrameRectangles();
            this.Children.Add(m_questionEdgeDockPanel);
            this.Children.Add(m_answerEdgeDockPanel);
            this.Children.Add(m_denominationEdgeDockPanel);

            m_activity = new AdditionPlusActivity();
            // Subscribing before LoadConfig means the handler is in place whenever the activity
            // raises Loaded.
            m_activity.Loaded += this.AdditionPlusActivity_Loaded;
            m_activity.LoadConfig();
        }
        
        /// <summary>
        /// Builds a series of <see cref="Rectangle"/>s with pre-defined colour and thickness based 
        /// on <see cref="mFrameRectangleInitData"/>.
        /// </summary>
        void BuildFrameRectangles()
        {
            // Each entry in mFrameRectangleInitData becomes one rounded rectangle. All four share
            // the same margin, so their strokes sit on the same outline. Later children draw on
            // top, and the thicknesses fall from 8 to 3, so each wider, darker stroke shows around
            // the next one. This gives a black, gray, light gray and white layered edge.
            frameRectangles = new Rectangle[mFrameRectangleInitData.Length];

            for (int i = 0; i < mFrameRectangleInitData.Length; i++)
            {
                Rectangle rect = new Rectangle();

                rect.RadiusX = FrameEdgeRadius;
                rect.RadiusY = FrameEdgeRadius;
                rect.Stroke = new SolidColorBrush(mFrameRectangleInitData[i].mStrokeColor);
                rect.StrokeThickness = mFrameRectangleInitData[i].mStrokeThickness;

                // Placeholder margin only; AdjustLayout replaces it once the background image and
                // size are known.
                rect.Margin = new Thickness(AdditionPlusControl.DenominationClonerBorderThickness);

                rect.IsHitTestVisible = false;
                Canvas.SetZIndex(rect, SmallestZIndex);
                this.Children.Add(rect);

                frameRectangles[i] = rect;
            }
        }

        /// <summary>
        /// Adjust the border size of the frame according to size of background image.
        /// </summary>
        void AdditionPlusControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The size is stored because AdjustLayout is also called from QuestionChanged when a
            // new image arrives, with no size event to read from.
            m_LastSize.Width  = e.NewSize.Width;
            m_LastSize.Height = e.NewSize.Height;
            this.AdjustLayout();
        }

        private void AdjustLayout()
        {
            // Nothing is laid out until a background image exists and a size event has given a
            // positive width. m_LastSize starts at 0 by 0.
            if (mBackgroundImage != null)
            {
                if (m_LastSize.Width > 0)
                {
                    var originalSize = new System.Windows.Point(mBackgroundImage.PixelWidth, mBackgroundImage.PixelHeight);
                    // The picture may use the control's area minus the 92-unit denomination border
                    // on both sides and the 10-unit frame. For example, 1920 by 1080 gives 1920 -
                    // 184 - 10 = 1726 by 1080 - 184 - 10 = 886.
                    var containerSize = new System.Windows.Point(m_LastSize.Width - (DenominationClonerBorderThickness * 2) - FrameBorderThickness, 
                                                                   m_LastSize.Height - (DenominationClonerBorderThickness * 2) - FrameBorderThickness);
                    
                    // The canvas takes the image's pixel size multiplied by the helper's per-axis
                    // scaling. The helper's offset is then used to centre everything around it.
                    ScalingHelper helper = new ScalingHelper(originalSize, containerSize, TableManager.StretchOrScale);
                    m_mainCanvas.Width  = (double)mBackgroundImage.PixelWidth * helper.Scaling.X;
                    m_mainCanvas.Height = (double)mBackgroundImage.PixelHeight * helper.Scaling.Y;
                    
                    m_backgroundCanvas.Width  = m_mainCanvas.Width;
                    m_backgroundCanvas.Height = m_mainCanvas.Height;
                    
                    // The offset is added to the left and top, then copied to the right and
                    // bottom. For example, an X offset of 50 gives Left = Right = 92 + 50 = 142,
                    // which shrinks the frame symmetrically onto the scaled picture.
                    Thickness centeredFrameMargin = new Thickness(AdditionPlusControl.DenominationClonerBorderThickness);
                    centeredFrameMargin.Left += helper.Offset.X;
                    centeredFrameMargin.Right = centeredFrameMargin.Left;
                    centeredFrameMargin.Top += helper.Offset.Y;
                    centeredFrameMargin.Bottom = centeredFrameMargin.Top;

                    foreach (Rectangle rect in frameRectangles)
                    {
                        rect.Margin = centeredFrameMargin;
                    }

                    // The question text panel is moved in by the same offset so its text stays
                    // against the centred frame.
                    Thickness centeredEdgePanelMargin = new Thickness(AdditionPlusControl.QuestionEdgePanelThickness);
                    centeredEdgePanelMargin.Left += helper.Offset.X;
                    centeredEdgePanelMargin.Right = centeredEdgePanelMargin.Left;
                    centeredEdgePanelMargin.Top += helper.Offset.Y;
                    centeredEdgePanelMargin.Bottom = centeredEdgePanelMargin.Top;

                    m_questionEdgeDockPanel.Margin = centeredEdgePanelMargin;

                    // The answer panel is centred the same way from its own base margin of 127.
                    centeredEdgePanelMargin = new Thickness(AdditionPlusControl.AnswerEdgePanelThickness);
                    centeredEdgePanelMargin.Left += helper.Offset.X;
                    centeredEdgePanelMargin.Right = centeredEdgePanelMargin.Left;
                    centeredEdgePanelMargin.Top += helper.Offset.Y;
                    centeredEdgePanelMargin.Bottom = centeredEdgePanelMargin.Top;

                    m_answerEdgeDockPanel.Margin = centeredEdgePanelMargin;
                }
            }
        }

        /// <summary>
        /// Detects that the table effect control has run all of its effects, load the next question, and play a new question's audio if it has any.
        /// </summary>
        void TableEffectControl_AllTableEffectsCompleted()
        {
            // This runs both when the compliment effects finish and from the control's Loaded
            // handler. Either way it advances the question and then plays that question's audio.
            this.LoadNextQuestion();
            TableManager.StopAudio(); //This will stop any instructional audio to stop playing, allowing the new question's audio to play instead.
            // Question is null once the activity has passed its last question; in that case no
            // audio is played.
            if ((m_activity.Question != null) && (m_activity.Question.AudioMode != AudioMode.None))
            {
                TableManager.PlayAudio(m_activity.Question.AudioMode, m_activity.Question.AudioContent);
            }
        }

        /// <summary>
        /// Toolbar buttons and the INavigable members below all lead to the same two load methods.
        /// </summary>
        public void TableToolbar_NextQuestionClick(object sender, EventArgs e)
        {
            this.LoadNextQuestion();
        }

        public void TableToolbar_PreviousQuestionClick(object sender, EventArgs e)
        {
            this.LoadPreviousQuestion();
        }

        /// <summary>
        /// Makes the previous question in <see cref="AdditionPlusActivity"/>'s question collection the current one.
        /// All denominations of the current question are removed, and the new question's denominations are loaded.
        /// The actual question statement and answer box are updated as well.
        /// </summary>
        private void LoadPreviousQuestion()
        {
            // The question being left stops its hold and drops its subscribers, so it can no longer complete.
            if (m_question != null)
                m_question.Reset();
            // PreviousQuestion may return null; QuestionChanged then clears the UI and returns
            // early.
            m_question = m_activity.PreviousQuestion();
            this.QuestionChanged();
        }

        /// <summary>
        /// Makes the next question in <see cref="AdditionPlusActivity"/>'s question collection the current one.
        /// All denominations of the current question are removed, and the new question's denominations are loaded.
        /// The actual question statement and answer box are updated as well.
        /// </summary>
        private void LoadNextQuestion()
        {
            // The question being left stops its hold and drops its subscribers, so it can no longer complete.
            if (m_question != null)
                m_question.Reset();
            m_question = m_activity.NextQuestion();
            this.QuestionChanged();
        }

        /// <summary>
        /// After the current question has been updated, this method makes the necessary UI changes to reflect the new current question. 
        /// </summary>
        private void QuestionChanged()
        {
            // Handlers are removed from every clone before the canvas is cleared, so a removed
            // clone can no longer call back into this control.
            foreach (System.Windows.UIElement element in m_mainCanvas.Children)
            {
                DraggableDenomination draggableDenomination = element as DraggableDenomination;

                if (draggableDenomination != null)
                {
                    draggableDenomination.RestPositionReached -= this.DraggableDenomination_RestPositionReached;
                }
            }
            // Clearing the main canvas also drops the previous background canvas; a new one is
            // created further down.
            m_mainCanvas.Children.Clear();
            m_leftDenominationPanel.Children.Clear();
            m_rightDenominationPanel.Children.Clear();
            m_topDenominationPanel.Children.Clear();
            m_bottomDenominationPanel.Children.Clear();
            // Touch contacts are released after the elements that might hold them are gone, before
            // any new piece appears.
            TouchInputManager.ReleaseAllTouchContacts();

            m_leftAnswerTextBlock.Text = "";
            m_bottomAnswerTextBlock.Text = "";
            m_rightAnswerTextBlock.Text = "";
            m_topAnswerTextBlock.Text = "";

            m_topQuestionTextBlock.Text = "";
            m_bottomQuestionTextBlock.Text = "";

            if (m_question == null)
            {
                if (m_activity.QuestionsCount > 0) //If there are no questions, it means there were no questions to begin with, or the user has gone past the last question (user starts with -1, but next triggers this, so count>0 ensures that false positives don't occur)
                {
                    // This blocks the UI thread for half a second before the table is closed.
                    System.Threading.Thread.Sleep(500);
                    TableManager.Close();
                }
                // With no question, every panel and text block stays empty.
                return;
            }

            // Reset drops the question's subscribers, so resetting before subscribing keeps
            // handlers from piling up when a question is visited again.
            m_question.Reset();
            m_question.AnswerUpdated += this.AdditionPlusQuestion_AnswerUpdated;
            m_question.QuestionCompleted += this.AdditionPlusQuestion_QuestionCompleted;

            if (m_question.BackgroundImage != null)
            {
                mBackgroundImage = m_question.BackgroundImage;
            }
            else
            {
                // Questions without their own image fall back to the library's green background.
                mBackgroundImage = new BitmapImage(ImageLibrary.Backgrounds.Green);
            }

            ImageBrush ib = new ImageBrush();
            ib.ImageSource = mBackgroundImage;
            ib.Stretch = Stretch.Fill;

            // A fresh background canvas is made for each question. AdjustLayout sets its size to
            // match the main canvas.
            m_backgroundCanvas = new Canvas();
            m_backgroundCanvas.Background = ib;

            // White fills the main canvas behind the background image brush.
            m_mainCanvas.SetValue(Canvas.BackgroundProperty, new SolidColorBrush(Colors.White));
            m_mainCanvas.Children.Add(m_backgroundCanvas);
            // Layout is redone here because the new image may have a different pixel size, which
            // changes scaling and offsets even without a size change.
            this.AdjustLayout();

            m_topQuestionTextBlock.Text = m_question.QuestionText;
            m_bottomQuestionTextBlock.Text = m_question.QuestionText;
            // The question was just reset, so this shows its starting answer.
            this.UpdateAnswerString();

            // Everything is hidden first, then each side with a non-empty denomination set is
            // filled and its total shown. Question text exists only at the top and bottom, so it
            // appears only with those two sets.
            m_leftAnswerTextBlock.Visibility = Visibility.Collapsed;
            m_bottomAnswerTextBlock.Visibility = Visibility.Collapsed;
            m_rightAnswerTextBlock.Visibility = Visibility.Collapsed;
            m_topAnswerTextBlock.Visibility = Visibility.Collapsed;
            m_bottomQuestionTextBlock.Visibility = Visibility.Collapsed;
            m_topQuestionTextBlock.Visibility = Visibility.Collapsed;
            if (m_question.LeftDenominationSet.Count > 0)
            {
                this.AddDenominationsToPanel(m_question.LeftDenominationSet, m_leftDenominationPanel);
                m_leftAnswerTextBlock.Visibility = Visibility.Visible;
            }
            if (m_question.BottomDenominationSet.Count > 0)
            {
                this.AddDenominationsToPanel(m_question.BottomDenominationSet, m_bottomDenominationPanel);
                m_bottomAnswerTextBlock.Visibility = Visibility.Visible;
                m_bottomQuestionTextBlock.Visibility = Visibility.Visible;
            }
            if (m_question.RightDenominationSet.Count > 0)
            {
                this.AddDenominationsToPanel(m_question.RightDenominationSet, m_rightDenominationPanel);
                m_rightAnswerTextBlock.Visibility = Visibility.Visible;
            }
            if (m_question.TopDenominationSet.Count > 0)
            {
                this.AddDenominationsToPanel(m_question.TopDenominationSet, m_topDenominationPanel);
                m_topAnswerTextBlock.Visibility = Visibility.Visible;
                m_topQuestionTextBlock.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Adds a cloner for each denomination from the provided collection to the provided stack panel.
        /// </summary>
        /// <param name="denominationSet"></param>
        /// <param name="panel"></param>
        private void AddDenominationsToPanel(List<int> denominationSet, StackPanel panel)
        {
            // The panel is cleared again here, so this method also gives a correct result when
            // called on a panel that still has cloners.
            panel.Children.Clear();

            foreach (int i in denominationSet)
            {
                AudioMode denominationAudioMode = AudioMode.None;
                string denominationAudioContent = "";

                // GetDenominationIndex gives -1 when the question holds no audio entry for this
                // denomination value. The piece then keeps AudioMode.None and empty content;
                // otherwise both come from the same index in the question's two parallel audio
                // lists.
                int audioIndex = m_question.GetDenominationIndex(i); //Try to locate the audio mode of the denomination
                if (-1 != audioIndex)
                {
                    denominationAudioMode = m_question.DenominationAudioMode[audioIndex];
                    denominationAudioContent = m_question.DenominationAudioContent[audioIndex];
                }
                
                // The piece shown in the edge panel uses the AssetPack style (a stack), while the
                // clone dragged onto the picture uses the Lite style (one coin). Both have bounds
                // keeping off, so they can be dropped outside the canvas and then faded.
                TouchCloner tc = new TouchCloner(new DraggableDenomination(i, m_question.QuestionType, DenominationStyle.AssetPack, denominationAudioMode, denominationAudioContent) { IsStayInBoundsEnabled = false });
                // The Source is the piece that gets cloned, so what lands on the canvas is the
                // Lite piece, not the stack shown in the panel.
                tc.Source = new DraggableDenomination(i, m_question.QuestionType, DenominationStyle.Lite, denominationAudioMode, denominationAudioContent); 
                ((DraggableDenomination)tc.Source).IsStayInBoundsEnabled = false;

                // Clones are placed on the main canvas. RestPositionReached measures their
                // translation against that canvas's width and height.
                tc.CloneContainer = m_mainCanvas;
                tc.Margin = new Thickness(DenominationClonerMargin, 0, DenominationClonerMargin, 0);

                // Every new clone is wired up here; QuestionChanged removes these subscriptions
                // when the question changes.
                tc.CloneAdded += this.TouchCloner_CloneAdded;

                panel.Children.Add(tc);
            }
        }
        
        /// <summary>
        /// Clones that are not DraggableDenomination get no handler, so they never take part in the
        /// answer.
        /// </summary>
        private void TouchCloner_CloneAdded(object sender, TouchClonerEventArgs e)
        {
            DraggableDenomination draggableDenomination = e.Clone as DraggableDenomination;

            if (draggableDenomination != null)
            {
                draggableDenomination.RestPositionReached += this.DraggableDenomination_RestPositionReached;
            }
        }

        /// <summary>
        /// If a denomination is put down outside the usable space, this method animates the denomination to reflect the fading away into nothing. Also updates the answer.
        /// If the denomination is left in the usable space, its existence is recorded and the answer is updated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DraggableDenomination_RestPositionReached(object sender, EventArgs e)
        {
            // A clone can still come to rest after the activity has run out of questions; then
            // nothing is counted.
            if (m_question == null)
            {
                return;
            }

            DraggableDenomination draggableDenomination = sender as DraggableDenomination;

            if (draggableDenomination == null)
            {
                return;
            }

            //We use the middle of the object to determine if the object is in the usable area.
            double centerPointX = draggableDenomination.TranslateTransform.X + (draggableDenomination.GetProbableWidth() / 2);
            double centerPointY = draggableDenomination.TranslateTransform.Y + (draggableDenomination.GetProbableHeight() / 2);
            
            //This determines if the center lies inside the usable area
            bool isDeletableState = true;
            // The piece counts as inside when its centre lies in [0, Width] by [0, Height],
            // boundaries included. For example, on an 800-wide canvas a piece at X 780 that is 60
            // wide has its centre at 810, so it is outside and fades.
            if (centerPointX < 0)
            {
                isDeletableState = false;
            }
            if (centerPointX > m_mainCanvas.Width)
            {
                isDeletableState = false;
            }
            if (centerPointY < 0)
            {
                isDeletableState = false;
            }
            if (centerPointY > m_mainCanvas.Height)
            {
                isDeletableState = false;
            }
            
            // A piece already in use that is moved within the canvas changes nothing, so the total
            // is only recounted on a transition between in use and not in use.
            if (isDeletableState)
            {
                if (draggableDenomination.InUse == false)
                {
                    draggableDenomination.InUse = true;
                    // The question receives every canvas child and works out the new answer from
                    // them. It then raises AnswerUpdated, which refreshes the total text.
                    m_question.UpdateAnswer(m_mainCanvas.Children);
                    return;
                }
            }
            else
            {
                // A counted piece dragged off is unmarked and the total recounted before the fade
                // starts, so the total drops at once. A piece that was never counted simply fades.
                if (draggableDenomination.InUse == true)
                {
                    draggableDenomination.InUse = false;
                    m_question.UpdateAnswer(m_mainCanvas.Children);
                }
                this.AnimateDenominationFade(draggableDenomination);
            }
        }

        /// <summary>
        /// Creates animations that cause the given <see cref="DraggableDenomination"/> to fade into nothingness, and then be removed from the canvas.
        /// </summary>
        /// <param name="denomination"></param>
        void AnimateDenominationFade(DraggableDenomination denomination)
        {
            // Hit testing is turned off so the piece cannot be picked up again while it fades.
            denomination.IsHitTestVisible = false;
            //Animates the opacity
            DoubleAnimation fadeAnimation = new DoubleAnimation();
            fadeAnimation.From = 1.0;
            fadeAnimation.To = 0.0;
            // The fade lasts one second, from full opacity to none.
            fadeAnimation.Duration = TimeSpan.FromMilliseconds(1000);
            Storyboard.SetTarget(fadeAnimation, denomination);
            Storyboard.SetTargetProperty(fadeAnimation, new PropertyPath(UIElement.OpacityProperty));

            Storyboard storyBoard = new Storyboard();
            storyBoard.Completed += (sender, e) =>
                                {
                                    // QuestionChanged may have cleared the canvas before the fade
                                    // ends, so removal is only attempted if the piece is still
                                    // there.
                                    if (m_mainCanvas.Children.Contains(denomination))
                                    {
                                        m_mainCanvas.Children.Remove(denomination);
                                    }
                                };
            storyBoard.Children.Add(fadeAnimation);
            storyBoard.Begin();
        }

        /// <summary>
        /// Receives a notification that something has changed amongst the dropped denominations, and updates the answer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AdditionPlusQuestion_AnswerUpdated(object sender, EventArgs e)
        {
            this.UpdateAnswerString();
        }

        /// <summary>
        /// Receives a notification from a question that it has reached its maximal answer, and triggers compliment behaviour.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AdditionPlusQuestion_QuestionCompleted(object sender, EventArgs e)
        {
            // The compliment effects run first; when they finish, the callback loads the next
            // question and plays its audio.
            TableManager.PlayCompliment(this.TableEffectControl_AllTableEffectsCompleted);
        }

        void AdditionControl_Loaded(object sender, RoutedEventArgs e)
        {
            // If the activity finished loading before the control, the activity's handler skipped
            // loading a question, so it is done here.
            if (m_bIsActivityLoaded == true)
            {
                this.TableEffectControl_AllTableEffectsCompleted();
            }
            m_bIsControlLoaded = true;
        }

        /// <summary>
        /// Called when the AdditionPlusActivity has been loaded. Shows the first question if the control is loaded, and plays the activity's instruction.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AdditionPlusActivity_Loaded(object sender, mivaVel.Content.ContentEventArgs e)
        {
            // The flag is set first so a later control Loaded event knows the activity is ready.
            m_bIsActivityLoaded = true;
            if (m_bIsControlLoaded == true)
            {
                this.LoadNextQuestion();
            }

            // The instruction plays as soon as the activity is loaded, even if the control is not
            // yet loaded. It plays when there is either text or audio.
            if (!string.IsNullOrEmpty(m_activity.Instruction) || (m_activity.InstructionAudioMode != AudioMode.None))
            {
                TableManager.PlayInstruction(m_activity.Instruction, m_activity.InstructionAudioMode, m_activity.InstructionAudioContent);
            }
        }

        /// <summary>
        /// Formats the current answer into an appropriate string and updates the UI element.
        /// </summary>
        private void UpdateAnswerString()
        {
            if (m_question == null)
            {
                return;
            }

            // The same total is written to all four sides, whether or not they are visible.
            string answerString = this.GetAnswerString(m_question.Answer);

            m_leftAnswerTextBlock.Text = answerString;
            m_bottomAnswerTextBlock.Text = answerString;
            m_rightAnswerTextBlock.Text = answerString;
            m_topAnswerTextBlock.Text = answerString;
        }

        /// <summary>
        /// Formats the given int value into a string value, displaying the "C" (currency) string format. The value is initially 
        /// assumed to be in a unit of cents, so a "/100" action is performed before formatting.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        string GetAnswerString(double value)
        {
            String answerString;
            // The current culture's currency format is set before the try, so it remains the
            // result if creating a specific culture throws.
            answerString = (value / 100).ToString("C");
            try
            {
                // Each currency type picks a culture only for its currency format. For example, a
                // value of 1234 with UnitedStatesDollars becomes 12.34 and shows as $12.34.
                switch (m_question.QuestionType)
                {
                    case DenominationType.ArgentinianPesos:
                        answerString = (value / 100).ToString("C", new CultureInfo("es-MX"));
                        break;
                    case DenominationType.ChineseYuan:
                        answerString = (value / 100).ToString("C", new CultureInfo("zh-CN"));
                        break;
                    case DenominationType.AustralianDollars:
                        answerString = (value / 100).ToString("C", new CultureInfo("en-AU"));
                        break;
                    case DenominationType.BrazilianReal:
                        answerString = (value / 100).ToString("C", new CultureInfo("pt-BR"));
                        break;
                    case DenominationType.CanadianDollars:
                        answerString = (value / 100).ToString("C", new CultureInfo("en-CA"));
                        break;
                    case DenominationType.UnitedStatesDollars:
                        answerString = (value / 100).ToString("C", new CultureInfo("en-US"));
                        break;
                    case DenominationType.Euro:
                        answerString = (value / 100).ToString("C", new CultureInfo("fr-FR"));
                        break;
                    case DenominationType.UnitedKingdomPounds:
                        answerString = (value / 100).ToString("C", new CultureInfo("en-GB"));
                        break;
                    case DenominationType.RussianRubles:
                        answerString = (value / 100).ToString("C", new CultureInfo("ru-RU"));
                        break;
                    case DenominationType.Integer:
                        // Integer questions show the raw value with no division. For example, 7
                        // shows as 7, formatted with the current culture.
                        answerString = value.ToString();
                        break;
                    default:
                        answerString = (value / 100).ToString("C");
                        break;
                }
            }
            catch { }

            return answerString;
        }

        /// <summary>
        /// This flag and the one below let the first question load only after both the control and
        /// the activity are loaded.
        /// </summary>
        private bool m_bIsControlLoaded;

        private bool m_bIsActivityLoaded;

        /// <summary>
        /// Holds the background canvas and every dragged clone. Its size is set in AdjustLayout,
        /// and its children are passed to UpdateAnswer.
        /// </summary>
        Canvas m_mainCanvas = new Canvas();

        /// <summary>
        /// Replaced on each question change and sized to match the main canvas.
        /// </summary>
        Canvas m_backgroundCanvas = new Canvas();
        
        EdgeDockPanel m_questionEdgeDockPanel = new EdgeDockPanel();

        EdgeDockPanel m_answerEdgeDockPanel = new EdgeDockPanel();

        EdgeDockPanel m_denominationEdgeDockPanel = new EdgeDockPanel();

        TextBlock m_topQuestionTextBlock = new TextBlock();

        TextBlock m_bottomQuestionTextBlock = new TextBlock();

        TextBlock m_topAnswerTextBlock = new TextBlock();

        TextBlock m_bottomAnswerTextBlock = new TextBlock();

        TextBlock m_leftAnswerTextBlock = new TextBlock();

        TextBlock m_rightAnswerTextBlock = new TextBlock();

        StackPanel m_leftDenominationPanel = new StackPanel();

        StackPanel m_bottomDenominationPanel = new StackPanel();

        StackPanel m_rightDenominationPanel = new StackPanel();

        StackPanel m_topDenominationPanel = new StackPanel();

        DropShadowEffect m_dropShadowEffect = new DropShadowEffect();

        /// <summary>
        /// The image of the current question; AdjustLayout needs its pixel size.
        /// </summary>
        private BitmapImage mBackgroundImage;

        /// <summary>
        /// Built once in the constructor; AdjustLayout updates their margins.
        /// </summary>
        private Rectangle[] frameRectangles;

        private AdditionPlusActivity m_activity;

        /// <summary>
        /// Null before the first question loads and after the activity goes past either end.
        /// </summary>
        private AdditionPlusQuestion m_question;

        /// <summary>
        /// Stroke colour and thickness for one frame rectangle.
        /// </summary>
        private struct FrameRectInit
        {
            public Color mStrokeColor;
            public double mStrokeThickness;

            public FrameRectInit(Color strokeColor, double strokeThickness)
            {
                mStrokeColor = strokeColor;
                mStrokeThickness = strokeThickness;
            }
        }
        /// <summary>
        /// Order matters: later entries are drawn over earlier ones, so thicknesses must fall for
        /// the outer strokes to stay visible.
        /// </summary>
        private FrameRectInit[] mFrameRectangleInitData = 
        {
            new FrameRectInit(Colors.Black, 8),
            new FrameRectInit(Colors.Gray, 7),
            new FrameRectInit(Colors.LightGray, 5),
            new FrameRectInit(Colors.White, 3)
        };
        /// <summary>
        /// Set only by SizeChanged; zero until the first one, which keeps AdjustLayout idle.
        /// </summary>
        System.Windows.Size m_LastSize = new System.Windows.Size(0, 0);


        /// <summary>
        /// Both directions are always available through INavigable.
        /// </summary>
        public bool IsNextQuestionSupported
        {
            get { return true; }
        }

        public bool IsPrevQuestionSupported
        {
            get { return true; }
        }

        public void NextQuestion()
        {
            LoadNextQuestion();
        }

        public void PrevQuestion()
        {
            LoadPreviousQuestion();
        }
    }
}
