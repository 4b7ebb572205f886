/*
 * Runs the hot-spaces activity: it loads config.xml, turns it into questions through
 * ContentLoader, and shows one question at a time by loading its background and then building one
 * region control per region and one draggable control per label. Touch events on labels update
 * which regions hold each label. Once every region reports complete, a compliment plays and the
 * next question loads. m_CurrentActivity is the shared cursor: navigation moves it, LoadActivity
 * reads it to fetch a background, and PostBackgroundLoaded reads it again to build controls.
 * Moving past the last question closes the application.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using mivaVel.Content;
using mivaVel.Controls;
using mivaVel.Input;
using mivaVel.Preview;
using mivaVel.Table;
using mivaVel.Table.Utilities;
using mivaVel.Overlay;
using System.Xml.Linq;
using System.Threading;
using HotSpaces.Resources;

namespace HotSpaces
{
    public class HotSpacesManager : TableApplicationManager, INavigable
    {
        private List<ActivityModel> m_ActivityModels;
        /// <summary>
        /// Index into m_ActivityModels, ranging from 0 to Count, where Count means every question
        /// is done.
        /// </summary>
        private int m_CurrentActivity;
        /// <summary>
        /// Bumped on each LoadActivity call so that only the newest background load is acted on.
        /// </summary>
        private int m_BackgroundRequest;

        private List<LabelControl> m_LabelControls;
        private List<RegionControl> m_RegionControls;

        /// <summary>
        /// Set once CheckAnswers fires completion for the current question and cleared when
        /// controls are rebuilt, so the compliment and the advance happen once per question.
        /// </summary>
        private bool m_completionTriggered;
        private Object m_completionLock;

        private ContentLoader m_Loader;

        #region Properties

        public bool IsNextQuestionSupported
        {
            get { return true; }
        }

        public bool IsPrevQuestionSupported
        {
            get{ return true; }
        }

        #endregion

        #region Constructor
        
        public HotSpacesManager()
        {
            m_completionTriggered = false;
            m_completionLock = new Object();
            m_CurrentActivity = 0;

            m_LabelControls = new List<LabelControl>();
            m_RegionControls = new List<RegionControl>();

            DefaultBackground = ImageLibrary.Backgrounds.Purple;

            Loaded += new RoutedEventHandler( HotSpacesManager_Loaded );
        }

        #endregion

        #region Initialization

        void HotSpacesManager_Loaded( object sender, RoutedEventArgs e )
        {
            ContentManager content = new ContentManager();
            content.Loaded += new ContentEventHandler( Content_Loaded );
            content.LoadXml( "config.xml" );
        }

        /// <summary>
        /// Content that is not an XDocument is ignored, and no question is loaded.
        /// </summary>
        void Content_Loaded( object sender, ContentEventArgs e )
        {
            XDocument root = e.Content as XDocument;
            if ( root == null )
                return;

            m_Loader = new ContentLoader( root );
            m_ActivityModels = m_Loader.ActivityModels;

            // The first question is requested before the instructions play; instructions play when
            // there is text or any audio mode other than None.
            LoadActivity();

            if ( m_Loader.InstructionsText != null ||
                m_Loader.InstructionsAudioMode != AudioMode.None )
            {
                TableManager.PlayInstruction( m_Loader.InstructionsText,
                    m_Loader.InstructionsAudioMode,
                    m_Loader.InstructionsAudioContent );
            }
        }

        /// <summary>
        /// Rebuilds the canvas for m_CurrentActivity: old controls and children are dropped, then a
        /// control is added per supported region and per label. Regions go in first so that the
        /// labels, added later, draw above them.
        /// </summary>
        protected override void PostBackgroundLoaded()
        {
            // Cleared here because a new question starts with no completion fired.
            m_completionTriggered = false;

            m_LabelControls.Clear();
            m_RegionControls.Clear();

            Children.Clear();

            // With no questions the canvas stays empty.
            if ( m_CurrentActivity >= m_ActivityModels.Count )
                return;

            RegionControl regionControl;
            foreach ( IRegionModel model in m_ActivityModels[m_CurrentActivity].RegionModels )
            {
                regionControl = null;

                if ( model is RectangleRegionModel )
                {
                    regionControl = new RectangleRegionControl( model as RectangleRegionModel );
                }
                else if ( model is EllipseRegionModel )
                {
                    regionControl = new EllipseRegionControl( model as EllipseRegionModel );
                }
                else if ( model is PolygonRegionModel )
                {
                    regionControl = new PolygonRegionControl( model as PolygonRegionModel );
                }
                
                // A region model of any other type gets no control and takes no part in answer
                // checking.
                if ( regionControl != null )
                {
                    regionControl.ShowHints = m_ActivityModels[ m_CurrentActivity ].ShowHints;
                    regionControl.SetScaleTransform( HorizontalRecovery, VerticalRecovery );
                    m_RegionControls.Add( regionControl );
                    Children.Add( regionControl );
                }
            }

            LabelControl labelControl;
            foreach ( LabelModel model in m_ActivityModels[ m_CurrentActivity ].LabelModels )
            {
                labelControl = new LabelControl( model );
                labelControl.SetScaleTransform( HorizontalRecovery, VerticalRecovery );
                // TouchDown lifts a label out of its regions, TouchMove highlights it over a
                // region, and RestPositionReached drops it into regions and checks answers.
                labelControl.TouchDown += new TouchContactEventHandler( LabelControl_TouchDown );
                labelControl.TouchMove += new TouchContactEventHandler( LabelControl_TouchMove );
                labelControl.RestPositionReached += new EventHandler( LabelControl_RestPositionReached );
                labelControl.SizeChanged += new SizeChangedEventHandler( LabelControl_SizeChanged );
                m_LabelControls.Add( labelControl );
                Children.Add( labelControl );
            }
        }

        /// <summary>
        /// Past the end with questions loaded, pauses half a second and closes. With no questions,
        /// goes straight to Background_Loaded with empty content. Otherwise loads the question's
        /// background image if it has one, or continues without one.
        /// </summary>
        private void LoadActivity()
        {
            // Incremented on every path, the no-image path included, so an image load still
            // pending from an earlier question is ignored when it finishes.
            int request = ++m_BackgroundRequest;

            if ( m_CurrentActivity >= m_ActivityModels.Count )
            {
                if ( m_ActivityModels.Count > 0 )
                {
                    Thread.Sleep( 500 );
                    TableManager.Close();
                }
                else
                {
                    Background_Loaded( this, new ContentEventArgs() );
                }
                
                return;
            }

            if ( m_ActivityModels[ m_CurrentActivity ].Background != null )
            {
                ContentManager backgroundContent = new ContentManager();
                // Only the most recent request reaches Background_Loaded, so a slow earlier load
                // does not replace a newer background.
                backgroundContent.Loaded += new ContentEventHandler( ( s, args ) =>
                {
                    if ( request == m_BackgroundRequest )
                        Background_Loaded( s, args );
                } );
                backgroundContent.LoadImage( m_ActivityModels[ m_CurrentActivity ].Background );
            }
            else
            {
                Background_Loaded( this, new ContentEventArgs() );
            }
        }

        public void LoadNextActivity()
        {
            // Capped at Count, not Count - 1, so that stepping past the last question reaches the
            // closing branch of LoadActivity. With 3 questions, moving on from index 2 gives 3,
            // and the table closes.
            m_CurrentActivity++;
            if ( m_CurrentActivity > m_ActivityModels.Count )
                m_CurrentActivity = m_ActivityModels.Count;

            LoadActivity();
        }

        public void LoadPreviousActivity()
        {
            // Going back from the first question stays at 0 and rebuilds that question's controls.
            m_CurrentActivity--;
            if ( m_CurrentActivity < 0 )
                m_CurrentActivity = 0;

            LoadActivity();
        }

        /// <summary>
        /// Picking up a label removes it from every region, so a label only counts toward a region
        /// after it comes to rest.
        /// </summary>
        void LabelControl_TouchDown( object sender, TouchContactEventArgs e )
        {
            LabelControl control = sender as LabelControl;
            if ( control == null )
                return;

            foreach ( RegionControl region in m_RegionControls )
            {
                region.RemoveLabel( control );
            }

            control.InRegion = false;
            control.SetBackDropColour();
        }

        void LabelControl_TouchMove( object sender, TouchContactEventArgs e )
        {
            LabelControl control = sender as LabelControl;
            if ( control == null )
                return;

            // Stops at the first region that contains the label; OverRegion is cleared only when
            // none does.
            foreach ( RegionControl region in m_RegionControls )
            {
                if ( IsInRegion( region, control ) )
                {
                    control.OverRegion = true;
                    control.SetBackDropColour();
                    return;
                }
            }

            control.OverRegion = false;
            control.SetBackDropColour();
        }

        /// <summary>
        /// Runs when a dragged label settles. The label joins every region that contains it and
        /// leaves the rest, so a label over two overlapping regions ends up in both; the answers
        /// are then checked.
        /// </summary>
        void LabelControl_RestPositionReached( object sender, EventArgs e )
        {
            LabelControl control = sender as LabelControl;
            if ( control == null )
                return;

            bool inRegion = false;
            foreach ( RegionControl region in m_RegionControls )
            {
                if ( IsInRegion( region, control ) )
                {
                    region.AddLabel( control );
                    inRegion = true;
                }
                else
                {
                    region.RemoveLabel( control );
                }
            }

            control.InRegion = inRegion;
            control.OverRegion = inRegion;
            control.RemoveBackdrops();

            CheckAnswers();
        }

        /// <summary>
        /// Hit-tests according to the region's model type and casts the control to match; a region
        /// of any other type never contains a label.
        /// </summary>
        bool IsInRegion( RegionControl region, LabelControl control )
        {
            if ( region.Model is EllipseRegionModel )
                return ( region as EllipseRegionControl ).PointInRegion( control );
            else if ( region.Model is PolygonRegionModel )
                return (region as PolygonRegionControl).PointInRegion(control);
            else if ( region.Model is RectangleRegionModel )
                return ( region as RectangleRegionControl ).PointInRegion( control );
            
            return false;
        }

        /// <summary>
        /// Acts only on the first size change: the sized label is centred at (512, 384), reset, and
        /// the handler detached. Removing with a new delegate works because delegates compare equal
        /// by target and method.
        /// </summary>
        void LabelControl_SizeChanged( object sender, SizeChangedEventArgs e )
        {
            LabelControl control = sender as LabelControl;
            if ( control == null )
                return;

            control.Center = new Point( 512, 384 );
            control.Reset();
            control.SizeChanged -= new SizeChangedEventHandler( LabelControl_SizeChanged );
        }

        /// <summary>
        /// Fires completion when every region reports Complete. The lock and flag make it fire once
        /// per question even if several labels come to rest; with no regions at all, the first
        /// label to rest completes the question.
        /// </summary>
        private void CheckAnswers()
        {
            lock ( m_completionLock )
            {
                if ( m_completionTriggered )
                {
                    return;
                }

                foreach ( RegionControl region in m_RegionControls )
                {
                    if ( !region.Complete )
                        return;
                }
                m_completionTriggered = true;

                OnCompletion();
            }
        }

        private void OnCompletion()
        {
            // LoadNextActivity is passed to PlayCompliment as the callback that moves to the next
            // question.
            TableManager.PlayCompliment(LoadNextActivity);
        }

        #endregion

        #region INavigable Members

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
