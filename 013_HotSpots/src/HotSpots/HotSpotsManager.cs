/*
 * Runs the hotspot activities. On load it requests config.xml, builds the activity list through
 * ContentLoader and shows the activities one at a time. For each activity it waits for the
 * background, then places a draggable LabelControl and a HotSpotControl target for every label
 * model. A label that comes to rest within 60 units of its end point is locked there. Once every
 * label is locked a compliment plays and the next activity loads, and moving past the last
 * activity closes the application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using mivaVel.Content;
using mivaVel.Controls;
using mivaVel.Extensions;
using mivaVel.Input;
using mivaVel.Overlay;
using mivaVel.Preview;
using mivaVel.Table;
using JalriLia;

namespace HotSpots
{
    /// <summary>
    /// This is the manager for the hotspots application
    /// </summary>
    public class HotSpotsManager : TableApplicationManager, INavigable
    {
        #region Constants

        // Distance threshold for correctness of answer to activity
        public const double ANSWER_DISTANCE_THRESHOLD = 60;

        #endregion

        #region Private

        private List<ActivityModel> m_ActivityModels;
        private int m_CurrentActivity;
        /// <summary>
        /// Increases on every LoadActivity call. A background completion whose captured value no
        /// longer matches this counter is ignored.
        /// </summary>
        private int m_BackgroundRequest;
        private List<LabelControl> m_LabelControls;
        private List<HotSpotControl> m_AnchorControls;

        #endregion

        #region Constructor

        public HotSpotsManager()
        {
            this.m_ActivityModels = new List<ActivityModel>();
            this.m_CurrentActivity = 0;
            this.m_LabelControls = new List<LabelControl>();
            this.m_AnchorControls = new List<HotSpotControl>();



            this.DefaultBackground = HotSpots.Resources.ImageLibrary.Backgrounds.Purple;

            this.Loaded += new RoutedEventHandler(HotSpotsManager_Loaded);

        }

        #endregion

        #region Loaders

        private void HotSpotsManager_Loaded(object sender, RoutedEventArgs e)
        {
            ContentManager contentLoader = new ContentManager();
            contentLoader.Loaded += new ContentEventHandler(Content_Loaded);
            contentLoader.LoadXml("config.xml");
        }

        private void Content_Loaded(object sender, ContentEventArgs e)
        {
            XDocument xml = e.Content as XDocument;
            if (xml == null)
            {
                return;
            }

            ContentLoader loader = new ContentLoader(xml);
            this.m_ActivityModels = loader.ActivityModels;

            LoadActivity();

            // Instructions play when there is text or an audio mode other than None, and both may
            // be set together.
            if (loader.InstructionsText != null || loader.InstructionsAudioMode != AudioMode.None)
            {
                TableManager.PlayInstruction(loader.InstructionsText, loader.InstructionsAudioMode, loader.InstructionsAudioContent);
            }
        }

        private void LoadActivity()
        {
            // The request number is taken before any early return, so closing or finding an empty
            // list also invalidates background loads still pending.
            int request = ++m_BackgroundRequest;

            // An index at or past the count means the last activity was finished or skipped, so
            // with activities present the application closes. With no activities it calls
            // Background_Loaded with empty arguments instead of closing.
            if (m_CurrentActivity >= m_ActivityModels.Count)
            {
                if (m_ActivityModels.Count > 0)
                {
                    TableManager.Close();
                }
                else
                {
                    Background_Loaded(this, new ContentEventArgs());
                }
                return;
            }

            if (m_ActivityModels[m_CurrentActivity].Background != null)
            {
                ContentManager backgroundLoader = new ContentManager();
                // Only the most recent request reaches Background_Loaded, so a slow earlier load
                // does not replace a newer background.
                backgroundLoader.Loaded += new ContentEventHandler((s, args) =>
                {
                    if (request == m_BackgroundRequest)
                        Background_Loaded(s, args);
                });
                backgroundLoader.LoadImage(m_ActivityModels[m_CurrentActivity].Background);
            }
            else
            {
                Background_Loaded(this, new ContentEventArgs());
            }
        }

        protected override void PostBackgroundLoaded()
        {
            // Everything from the previous activity is removed first, so each load rebuilds the
            // canvas and both control lists from scratch.
            this.Children.Clear();
            this.m_LabelControls.Clear();
            this.m_AnchorControls.Clear();

            // With no activities the canvas stays empty.
            if (m_CurrentActivity >= m_ActivityModels.Count)
            {
                return;
            }

            foreach (LabelModel labelModel in m_ActivityModels[m_CurrentActivity].LabelModels)
            {
                LabelControl labelControl = new LabelControl(labelModel);
                labelControl.SetScaleTransform(this.HorizontalRecovery, this.VerticalRecovery);
                labelControl.TouchDown += new TouchContactEventHandler(LabelControl_TouchDown);
                labelControl.TouchMove += new TouchContactEventHandler(LabelControl_TouchMove);
                labelControl.RestPositionReached += new EventHandler(LabelControl_RestPositionReached);
                // SizeChanged is handled once per label to place the label after its size is
                // known; see LabelControl_SizeChanged.
                labelControl.SizeChanged += (LabelControl_SizeChanged);
                m_LabelControls.Add((labelControl));
                Children.Add(labelControl);

                HotSpotControl anchorControl = new HotSpotControl(labelModel);
                anchorControl.SetScaleTransform(this.HorizontalRecovery, this.VerticalRecovery);
                m_AnchorControls.Add(anchorControl);
                Children.Add(anchorControl);
            }
        }

        #endregion

        #region Methods

        public void LoadNextActivity()
        {
            // The index is clamped to the count, not to the count minus one, so stepping past the
            // last activity reaches the index LoadActivity treats as finished. With 3 activities,
            // index 2 goes to 3 and the application closes; a further call stays at 3.
            m_CurrentActivity++;
            if (m_CurrentActivity > this.m_ActivityModels.Count)
            {
                m_CurrentActivity = this.m_ActivityModels.Count;
            }
            LoadActivity();
        }

        public void LoadPreviousActivity()
        {
            // The index stops at 0, so going back from the first activity reloads it and resets
            // its labels.
            m_CurrentActivity--;
            if (m_CurrentActivity < 0)
            {
                m_CurrentActivity = 0;
            }
            LoadActivity();
        }

        private void ResetActivity()
        {
            foreach (LabelControl label in m_LabelControls)
            {
                label.Reset();
            }
        }

        #endregion

        #region Events

        private void LabelControl_RestPositionReached(object sender, EventArgs e)
        {
            LabelControl label = sender as LabelControl;
            if (label == null)
            {
                return;
            }

            // Only the label's rest position counts. A centre 45 units from End is accepted; at 61
            // units the label stays where it stopped and its image backdrop is cleared.
            if (label.Center.Distance(label.Model.End) <= ANSWER_DISTANCE_THRESHOLD)
            {
                label.Lock();
                foreach (HotSpotControl anchor in m_AnchorControls)
                {
                    // Anchors are matched by end point, and only the first anchor with an equal
                    // End is moved down. int.MinValue / 65535 truncates to -32768, which places it
                    // beneath every child with a higher z-index.
                    if (anchor.Model.End == label.Model.End)
                    {
                        Canvas.SetZIndex(anchor, int.MinValue / 65535);
                        break;
                    }
                }
                CheckAnswers();
            }
            else
            {
                label.RemoveBackdrops();
            }
        }

        private void LabelControl_TouchDown(object sender, TouchContactEventArgs e)
        {
            LabelControl lbl = sender as LabelControl;
            if (lbl == null)
            {
                return;
            }
            lbl.SetBackDropColour();
            
        }

        private void LabelControl_TouchMove(object sender, TouchContactEventArgs e)
        {
            LabelControl lbl = sender as LabelControl;
            if (lbl == null)
            {
                return;
            }

            lbl.SetBackDropColour();
           
        }

        void LabelControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LabelControl lbl = sender as LabelControl;
            if (lbl == null) return;
            // The label is first centred on the fixed point (512, 384) and then animated from
            // there to its start point. Unsubscribing afterwards stops later size changes from
            // resetting it again.
            lbl.Center = new Point(512, 384);
            lbl.Reset();
            lbl.SizeChanged -= LabelControl_SizeChanged;
        }

        private void CheckAnswers()
        {
            // Any unlocked label ends the check. Only when every label is locked does the
            // compliment play, with LoadNextActivity passed as its callback.
            foreach (LabelControl label in m_LabelControls)
            {
                if (!label.Locked)
                {
                    return;
                }
            }

            TableManager.PlayCompliment(LoadNextActivity);
        }

        #endregion

        #region INavigable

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
            LoadNextActivity();
        }

        public void PrevQuestion()
        {
            LoadPreviousActivity();
        }

        #endregion
    }
}
