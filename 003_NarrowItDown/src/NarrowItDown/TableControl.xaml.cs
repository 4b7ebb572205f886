/*
 * Hosts the game table as a user control whose visual tree is built in code once its parameters
 * arrive. The constructor registers a close handler with TableManager and publishes the instance
 * through the static current field. LoadParams then starts an asynchronous read, and
 * loadParams_Loaded does the real construction, falling back to XML embedded in resources when the
 * read yields no Params. The player count picks one of seven edge layouts that fill mStackPanel,
 * mPanelWidth and mBuildOrder. Player panels, the edge panel, the board and the activity chooser
 * are then created and handed to GameEngine. Navigation supports only "next", which switches
 * activity.
 */
using System.Windows;
using System.Windows.Controls;
using mivaVel.Content;
using mivaVel.Controls;
using mivaVel.Preview;
using mivaVel.Table;
using mivaVel.Table.Utilities;
using NarrowItDown.Controls;
using System.Xml.Serialization;
using System.IO;
using NarrowItDown.Resources;

namespace NarrowItDown
{
    public partial class TableControl : UserControl, INavigable
    {
        /// <summary>
        /// Static, so a call to SetScaleTransform changes the value seen through every instance;
        /// both factors start at 1.0, meaning no scaling.
        /// </summary>
        public static double SCALEX = 1.0;
        public static double SCALEY = 1.0;
        /// <summary>
        /// The edge panel exists from construction, but it gets its stack panels only when a
        /// Build*Panels method runs during loadParams_Loaded.
        /// </summary>
        public EdgeDockPanel EdgePanel
        {
            get { return mEdgePanel; }
        }
        /// <summary>
        /// Becomes the control's Content once parameters load. The background canvas is added first
        /// and the edge panel second, so the background draws beneath the players because a Grid
        /// paints later children on top. MainBoard is also given this children collection.
        /// </summary>
        Grid mTableLayoutRoot = new Grid();

        EdgeDockPanel mEdgePanel = new EdgeDockPanel();
        /// <summary>
        /// Receives every part built here through ConnectAll and supplies the answer to close
        /// requests.
        /// </summary>
        GameEngine theEngine = new GameEngine();
        /// <summary>
        /// Indexed by player number, not by layout slot; sized to MaxNumPlayers when parameters
        /// load.
        /// </summary>
        PlayerPanel[] mPlayerPanel;

        /// <summary>
        /// Refers to the most recently constructed instance; it is set in the constructor, before
        /// any parameters load.
        /// </summary>
        public static TableControl current;

        #region ToBeWritten

        /// <summary>
        /// Layout slot i receives player mBuildOrder[i]. Every layout's array is a permutation of 0
        /// to count-1, so each player gets exactly one panel.
        /// </summary>
        int[] mBuildOrder;
        /// <summary>
        /// The container for slot i. In paired layouts two consecutive slots hold the same
        /// StackPanel object, so one edge carries two players, and the array passed to ConnectAll
        /// contains that object twice.
        /// </summary>
        StackPanel[] mStackPanel;
        /// <summary>
        /// Width of the panel built for slot i; it is applied by slot, whichever player lands
        /// there.
        /// </summary>
        PlayerPanel.WidthType[] mPanelWidth;
        MainBoard mBoard;
        ActivityChooserBase mActivityChooser;
        Canvas mBackground;

        #endregion

        public TableControl()
        {

            InitializeComponent();
            // Registered before parameters load, so a close request can arrive before ConnectAll
            // has given the engine its parts.
            TableManager.CloseRequested += OnCloseRequested;
            current = this;
        }

        private bool OnCloseRequested(object sender, System.EventArgs e)
        {
            // Passes the engine's bool answer back to the code raising
            // TableManager.CloseRequested.
            return theEngine.CloseRequested();
        }

        ///<summary>
        /// Loads the parameters used by the application from an .xml file.
        /// This action initiates an asynchronous load, so there may still
        /// be a delay before the controls are completely loaded.
        ///</summary>
        public void LoadParams()
        {
            ContentManager cm = new ContentManager();
            cm.Loaded += loadParams_Loaded;
            // The Params type tells the deserializer what to produce; whatever arrives in
            // e.Content is cast back to Params in loadParams_Loaded.
            cm.Deserialize(typeof(Params), "default.xml");

            // Build any localized string data that we didn't have access to above
            TableManager.BuildLocalizedStrings();
        }

        void loadParams_Loaded(object sender, ContentEventArgs e)
        {
            // The layout root replaces the XAML content first, so every later addition lands in
            // the control's visible content.
            this.Content = mTableLayoutRoot;

            // Store the loaded parameters.
            Params.sParams = e.Content as Params;

            // If we failed to load the paramters, load them from a 
            // pre-compiled blob in our resources.
            if (null == Params.sParams)
            {
                // The as cast above yields null both when loading failed and when the content is
                // some other type. The embedded XML then supplies Params.sParams, and any
                // exception from that parse propagates out of this handler.
                LoadParamsFromResources();
            }

            // Sized by the loaded player count; every layout's build order and slot arrays have
            // this same length.
            mPlayerPanel = new PlayerPanel[Params.sParams.MaxNumPlayers];

            // Set the default table resolution
            this.Width = 1024;
            // Fixed table size of 1024 by 768, set before any child is built.
            this.Height = 768;

            InitializeComponent();

            // Create the background
            mBackground = new Canvas();
            // Added first, so it sits beneath everything added to the Grid afterwards.
            mTableLayoutRoot.Children.Add(mBackground);

            // Must run before the loop below, which reads the mBuildOrder, mPanelWidth and
            // mStackPanel arrays filled here.
            BuildStackPanels();

            for (int i = 0; i < Params.sParams.MaxNumPlayers; i++)
            {
                // Trace for eight players: i = 0 gives index 1 with Medium width into the top row;
                // then i = 1 gives index 0 with MediumWithSpacer into the same row. Player 1 is
                // therefore added to that row before player 0.
                int index = this.mBuildOrder[i];
                // create a new player panel (will create a new array of stacked card controls within
                mPlayerPanel[index] = new PlayerPanel(mPanelWidth[i], index);

                // add our stack to the next stackpanel, this returns the controls to closest to the outside  
                mStackPanel[i].Children.Add(mPlayerPanel[index].PlayersArea);

            }

            // create an page switchting panel to hold the subpanels
            mTableLayoutRoot.Children.Add(mEdgePanel);



            // Create the "Community Cards" panel
            mBoard = new MainBoard(mTableLayoutRoot.Children);

            //create the activity chooser
            mActivityChooser = new CircleActivityChooser(true);

            // The engine receives this control first, then ConnectAll and LoadConfig follow in
            // that order.
            theEngine.SetMainControl(this);

            // give the probid all of the resources
            theEngine.ConnectAll(mPlayerPanel, mBackground, mBoard, mActivityChooser, mStackPanel);

            // load the game configuration
            theEngine.LoadConfig();

        }

        /// <summary>
        /// Parameters.DefaultXml is read as a byte array through a MemoryStream; the using block
        /// disposes the stream after XmlSerializer finishes.
        /// </summary>
        private void LoadParamsFromResources()
        {
            using (Stream stream = new MemoryStream(Parameters.DefaultXml))
            {
                XmlSerializer ser = new XmlSerializer(typeof(Params));
                Params.sParams = (Params)ser.Deserialize(stream);
            }
        }

        public void SwitchActivity()
        {
            theEngine.SwitchActivity();

        }

        /// <summary>
        /// Only stores the factors in the static fields; nothing here applies a transform to the
        /// visual tree.
        /// </summary>
        public static void SetScaleTransform(double scaleX, double scaleY)
        {
            SCALEX = scaleX;
            SCALEY = scaleY;
        }

        void BuildStackPanels()
        {
            // Only counts 2 through 8 build a layout. Any other value falls to the default branch
            // and leaves mStackPanel, mPanelWidth and mBuildOrder unassigned.
            switch (Params.sParams.MaxNumPlayers)
            {
                case 2:
                    {
                        Build2Panels();
                        break;
                    }
                case 3:
                    {
                        Build3Panels();
                        break;
                    }
                case 4:
                    {
                        Build4Panels();
                        break;
                    }
                case 5:
                    {
                        Build5Panels();
                        break;
                    }
                case 6:
                    {
                        Build6Panels();
                        break;
                    }
                case 7:
                    {
                        Build7Panels();
                        break;
                    }
                case 8:
                    {
                        Build8Panels();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

        }

        /// <summary>
        /// Builds four horizontal rows, one per edge, each shared by two consecutive slots. Even
        /// slots get the plain width and odd slots the WithSpacer width, and the build order swaps
        /// each pair (1, 0, 3, 2, ...).
        /// </summary>
        void Build8Panels()
        {
            mStackPanel = new StackPanel[8];
            mPanelWidth = new PlayerPanel.WidthType[8];

            mStackPanel[0] = new StackPanel() { Orientation = Orientation.Horizontal };

            EdgeDockPanel.SetEdgeDock(mStackPanel[0], EdgeDock.Top);
            mEdgePanel.Children.Add(mStackPanel[0]);
            this.mPanelWidth[0] = PlayerPanel.WidthType.Medium;
            // Slot 1 reuses slot 0's panel instead of creating one, so the top row holds two
            // players.
            this.mStackPanel[1] = mStackPanel[0];
            this.mPanelWidth[1] = PlayerPanel.WidthType.MediumWithSpacer;

            mStackPanel[2] = new StackPanel() { Orientation = Orientation.Horizontal };

            EdgeDockPanel.SetEdgeDock(mStackPanel[2], EdgeDock.Left);
            mEdgePanel.Children.Add(mStackPanel[2]);
            this.mPanelWidth[2] = PlayerPanel.WidthType.Narrow;
            this.mStackPanel[3] = mStackPanel[2];
            this.mPanelWidth[3] = PlayerPanel.WidthType.NarrowWithSpacer;

            mStackPanel[4] = new StackPanel() { Orientation = Orientation.Horizontal };

            EdgeDockPanel.SetEdgeDock(mStackPanel[4], EdgeDock.Bottom);
            mEdgePanel.Children.Add(mStackPanel[4]);
            this.mPanelWidth[4] = PlayerPanel.WidthType.Medium;
            this.mStackPanel[5] = mStackPanel[4];
            this.mPanelWidth[5] = PlayerPanel.WidthType.MediumWithSpacer;

            mStackPanel[6] = new StackPanel() { Orientation = Orientation.Horizontal };

            EdgeDockPanel.SetEdgeDock(mStackPanel[6], EdgeDock.Right);
            mEdgePanel.Children.Add(mStackPanel[6]);
            mPanelWidth[6] = PlayerPanel.WidthType.Narrow;
            this.mStackPanel[7] = mStackPanel[6];
            this.mPanelWidth[7] = PlayerPanel.WidthType.NarrowWithSpacer;

            // Swapping each pair adds the odd-numbered player to a row before its even-numbered
            // partner.
            this.mBuildOrder = new int[] { 1, 0, 3, 2, 5, 4, 7, 6 };
        }

        /// <summary>
        /// Same as the eight-player layout except the right edge holds one Full-width player in its
        /// own StackPanel, so slot 6 keeps player 6.
        /// </summary>
        void Build7Panels()
        {
            mStackPanel = new StackPanel[7];
            mPanelWidth = new PlayerPanel.WidthType[7];

            mStackPanel[0] = new StackPanel() { Orientation = Orientation.Horizontal };

            EdgeDockPanel.SetEdgeDock(mStackPanel[0], EdgeDock.Top);
            mEdgePanel.Children.Add(mStackPanel[0]);
            this.mPanelWidth[0] = PlayerPanel.WidthType.Medium;
            this.mStackPanel[1] = mStackPanel[0];
            this.mPanelWidth[1] = PlayerPanel.WidthType.MediumWithSpacer;

            mStackPanel[2] = new StackPanel() { Orientation = Orientation.Horizontal };

            EdgeDockPanel.SetEdgeDock(mStackPanel[2], EdgeDock.Left);
            mEdgePanel.Children.Add(mStackPanel[2]);
            this.mPanelWidth[2] = PlayerPanel.WidthType.Narrow;
            this.mStackPanel[3] = mStackPanel[2];
            this.mPanelWidth[3] = PlayerPanel.WidthType.NarrowWithSpacer;

            mStackPanel[4] = new StackPanel() { Orientation = Orientation.Horizontal };
            EdgeDockPanel.SetEdgeDock(mStackPanel[4], EdgeDock.Bottom);
            mEdgePanel.Children.Add(mStackPanel[4]);
            this.mPanelWidth[4] = PlayerPanel.WidthType.Medium;
            this.mStackPanel[5] = mStackPanel[4];
            this.mPanelWidth[5] = PlayerPanel.WidthType.MediumWithSpacer;

            // No Orientation is set here, unlike the paired rows, so this StackPanel uses its
            // default vertical stacking.
            mStackPanel[6] = new StackPanel();
            EdgeDockPanel.SetEdgeDock(mStackPanel[6], EdgeDock.Right);
            mEdgePanel.Children.Add(mStackPanel[6]);
            mPanelWidth[6] = PlayerPanel.WidthType.Full;

            this.mBuildOrder = new int[] { 1, 0, 3, 2, 5, 4, 6 };
        }

        /// <summary>
        /// Top and bottom rows hold two players each, and left and right edges hold one Full-width
        /// player each. The order {1, 0, 2, 4, 3, 5} swaps the top pair (slots 0, 1) and the bottom
        /// pair (slots 3, 4).
        /// </summary>
        void Build6Panels()
        {
            mStackPanel = new StackPanel[6];
            mPanelWidth = new PlayerPanel.WidthType[6];

            mStackPanel[0] = new StackPanel() { Orientation = Orientation.Horizontal };

            EdgeDockPanel.SetEdgeDock(mStackPanel[0], EdgeDock.Top);
            mEdgePanel.Children.Add(mStackPanel[0]);
            this.mPanelWidth[0] = PlayerPanel.WidthType.Medium;
            this.mStackPanel[1] = mStackPanel[0];
            this.mPanelWidth[1] = PlayerPanel.WidthType.MediumWithSpacer;

            mStackPanel[2] = new StackPanel();

            EdgeDockPanel.SetEdgeDock(mStackPanel[2], EdgeDock.Left);
            mEdgePanel.Children.Add(mStackPanel[2]);
            this.mPanelWidth[2] = PlayerPanel.WidthType.Full;

            mStackPanel[3] = new StackPanel() { Orientation = Orientation.Horizontal };

            EdgeDockPanel.SetEdgeDock(mStackPanel[3], EdgeDock.Bottom);
            mEdgePanel.Children.Add(mStackPanel[3]);
            this.mPanelWidth[3] = PlayerPanel.WidthType.Medium;
            this.mStackPanel[4] = mStackPanel[3];
            this.mPanelWidth[4] = PlayerPanel.WidthType.MediumWithSpacer;

            mStackPanel[5] = new StackPanel();

            EdgeDockPanel.SetEdgeDock(mStackPanel[5], EdgeDock.Right);
            mEdgePanel.Children.Add(mStackPanel[5]);
            mPanelWidth[5] = PlayerPanel.WidthType.Full;

            this.mBuildOrder = new int[] { 1, 0, 2, 4, 3, 5 };
        }

        /// <summary>
        /// Only the top edge is paired; left, bottom and right each get one Full-width player, so
        /// the order swaps just slots 0 and 1.
        /// </summary>
        void Build5Panels()
        {
            mStackPanel = new StackPanel[5];
            mPanelWidth = new PlayerPanel.WidthType[5];

            mStackPanel[0] = new StackPanel() { Orientation = Orientation.Horizontal };
            EdgeDockPanel.SetEdgeDock(mStackPanel[0], EdgeDock.Top);
            mEdgePanel.Children.Add(mStackPanel[0]);
            this.mPanelWidth[0] = PlayerPanel.WidthType.Medium;
            this.mStackPanel[1] = mStackPanel[0];
            this.mPanelWidth[1] = PlayerPanel.WidthType.MediumWithSpacer;

            mStackPanel[2] = new StackPanel();
            EdgeDockPanel.SetEdgeDock(mStackPanel[2], EdgeDock.Left);
            mEdgePanel.Children.Add(mStackPanel[2]);
            this.mPanelWidth[2] = PlayerPanel.WidthType.Full;

            mStackPanel[3] = new StackPanel();
            EdgeDockPanel.SetEdgeDock(mStackPanel[3], EdgeDock.Bottom);
            mEdgePanel.Children.Add(mStackPanel[3]);
            mPanelWidth[3] = PlayerPanel.WidthType.Full;

            mStackPanel[4] = new StackPanel();
            EdgeDockPanel.SetEdgeDock(mStackPanel[4], EdgeDock.Right);
            mEdgePanel.Children.Add(mStackPanel[4]);
            mPanelWidth[4] = PlayerPanel.WidthType.Full;

            this.mBuildOrder = new int[] { 1, 0, 2, 3, 4 };
        }

        /// <summary>
        /// One Full-width player per edge in top, left, bottom, right order with no pairing, so the
        /// build order is the identity.
        /// </summary>
        void Build4Panels()
        {
            mStackPanel = new StackPanel[4];
            mPanelWidth = new PlayerPanel.WidthType[4];

            mStackPanel[0] = new StackPanel();
            EdgeDockPanel.SetEdgeDock(mStackPanel[0], EdgeDock.Top);
            mEdgePanel.Children.Add(mStackPanel[0]);
            this.mPanelWidth[0] = PlayerPanel.WidthType.Full;

            mStackPanel[1] = new StackPanel();
            EdgeDockPanel.SetEdgeDock(mStackPanel[1], EdgeDock.Left);
            mEdgePanel.Children.Add(mStackPanel[1]);
            this.mPanelWidth[1] = PlayerPanel.WidthType.Full;

            mStackPanel[2] = new StackPanel();
            EdgeDockPanel.SetEdgeDock(mStackPanel[2], EdgeDock.Bottom);
            mEdgePanel.Children.Add(mStackPanel[2]);
            mPanelWidth[2] = PlayerPanel.WidthType.Full;

            mStackPanel[3] = new StackPanel();
            EdgeDockPanel.SetEdgeDock(mStackPanel[3], EdgeDock.Right);
            mEdgePanel.Children.Add(mStackPanel[3]);
            mPanelWidth[3] = PlayerPanel.WidthType.Full;

            this.mBuildOrder = new int[] { 0, 1, 2, 3 };
        }

        /// <summary>
        /// Same as the four-player layout without the right edge.
        /// </summary>
        void Build3Panels()
        {
            mStackPanel = new StackPanel[3];
            mPanelWidth = new PlayerPanel.WidthType[3];

            mStackPanel[0] = new StackPanel();
            EdgeDockPanel.SetEdgeDock(mStackPanel[0], EdgeDock.Top);
            mEdgePanel.Children.Add(mStackPanel[0]);
            this.mPanelWidth[0] = PlayerPanel.WidthType.Full;

            mStackPanel[1] = new StackPanel();
            EdgeDockPanel.SetEdgeDock(mStackPanel[1], EdgeDock.Left);
            mEdgePanel.Children.Add(mStackPanel[1]);
            this.mPanelWidth[1] = PlayerPanel.WidthType.Full;

            mStackPanel[2] = new StackPanel();
            EdgeDockPanel.SetEdgeDock(mStackPanel[2], EdgeDock.Bottom);
            mEdgePanel.Children.Add(mStackPanel[2]);
            this.mPanelWidth[2] = PlayerPanel.WidthType.Full;

            this.mBuildOrder = new int[] { 0, 1, 2 };
        }

        /// <summary>
        /// Two players face each other on the top and bottom edges.
        /// </summary>
        void Build2Panels()
        {
            mStackPanel = new StackPanel[2];
            mPanelWidth = new PlayerPanel.WidthType[2];

            mStackPanel[0] = new StackPanel();
            EdgeDockPanel.SetEdgeDock(mStackPanel[0], EdgeDock.Top);
            mEdgePanel.Children.Add(mStackPanel[0]);
            this.mPanelWidth[0] = PlayerPanel.WidthType.Full;

            mStackPanel[1] = new StackPanel();
            EdgeDockPanel.SetEdgeDock(mStackPanel[1], EdgeDock.Bottom);
            mEdgePanel.Children.Add(mStackPanel[1]);
            this.mPanelWidth[1] = PlayerPanel.WidthType.Full;

            this.mBuildOrder = new int[] { 0, 1 };
        }

        private void TableApplicationControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #region INavigable Members

        /// <summary>
        /// Always true; NextQuestion turns a next request into an activity switch through the
        /// engine.
        /// </summary>
        public bool IsNextQuestionSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Always false, matching PrevQuestion, whose body does nothing.
        /// </summary>
        public bool IsPrevQuestionSupported
        {
            get { return false; }
        }

        public void NextQuestion()
        {
            SwitchActivity();
        }

        public void PrevQuestion()
        {

        }


        #endregion
    }
}
