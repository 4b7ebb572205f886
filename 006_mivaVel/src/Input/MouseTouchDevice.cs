using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Controls;


namespace mivaVel.Input
{
    /// <summary>
    /// MouseTouchDevice class
    /// </summary>
    public sealed class MouseTouchDevice : TouchDeviceBase
    {
        private TouchContact m_touchContact;
        private bool m_bIsInitialized;
        private bool m_bTouchContactDown;
        private bool m_bIsEnabled = true;

        /// <summary>
        /// Initialize resources
        /// </summary>
        public MouseTouchDevice(InputFrameworkBase framework)
            : base(framework)
        {
            // TableManager.RootControl must already exist when the device is constructed.
            Control rootControl = Table.TableManager.RootControl;
            rootControl.Loaded += RootControl_Loaded;
            rootControl.MouseLeftButtonDown += RootControl_MouseLeftButtonDown;
            rootControl.MouseMove += RootControl_MouseMove;
            rootControl.MouseLeftButtonUp += RootControl_MouseLeftButtonUp;
        }

        /// <summary>
        /// Gets the touch contacts.
        /// </summary>
       public override ReadOnlyCollection< TouchContact > TouchContacts
       {
            get 
            {
                // A fresh list is built on each read; it holds at most one contact.
                List< TouchContact> listTouchContact = new List<TouchContact>(1);
                if (m_touchContact != null)
                    listTouchContact.Add(m_touchContact);
                
                return listTouchContact.AsReadOnly(); 
            }
       }

        /// <summary>
        /// Gets a value indicating whether this instance is initialized.
        /// </summary>
       public override bool IsInitialized
       {
            get { return m_bIsInitialized; }
       }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
       public override bool IsEnabled
       {
            get { return m_bIsEnabled; }
            set
            {
                // This resets only when moving from disabled to enabled, dropping any
                // half-finished press.
                if (false == m_bIsEnabled && m_bIsEnabled != value)
                {
                    m_touchContact = null;
                    m_bTouchContactDown = false;
                }
                m_bIsEnabled = value;
            }
       }

        /// <summary>
        /// Handles the Loaded event of the RootControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void RootControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Capture keeps move and up events arriving while the pointer is outside the control;
            // false means the device is not initialized.
            m_bIsInitialized = Table.TableManager.RootControl.CaptureMouse();
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the RootControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        void RootControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events arrive on the UI thread; the lock guards the shared contact state.
            lock (this)
            {
                if (false == m_bIsEnabled)
                    return;

                m_bTouchContactDown = true;

                // If there is no current touch contact create one
                if (m_touchContact == null)
                {
                    // One ID is held per press and returned to the pool on button-up.
                    m_touchContact = new TouchContact( this, DeviceIDManager.Instance.AssignID() );
                }

                // Now set parameters for touch
                m_touchContact.Intensity = 127;
                m_touchContact.Angle     = 0;
                m_touchContact.Position  = e.GetPosition(Table.TableManager.RootControl);
                m_touchContact.Velocity  = new Point(0, 0);
                m_touchContact.Size      = new Size(20, 20);
                m_touchContact.AxisAlignedSize = new Size(20, 20);
                m_touchContact.State     = TouchContactState.TouchContactDown;
                m_touchContact.TimeStampTicks = ContactTimeController.Instance.GetCurrentTime();

                // Let the touch contact do its magic
                RaiseTouchContactEvent( m_touchContact );
            }
        }

        /// <summary>
        /// Handles the MouseMove event of the RootControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        void RootControl_MouseMove(object sender, MouseEventArgs e)
        {
            lock (this)
            {
                if (false == m_bIsEnabled)
                    return;

                // Moves without a press are ignored, so hovering produces no contacts.
                if (false == m_bTouchContactDown)
                    return;

                if (m_touchContact != null)
                {
                    m_touchContact.Position  = e.GetPosition(Table.TableManager.RootControl);
                    m_touchContact.State     = TouchContactState.TouchContactMove;
                    m_touchContact.TimeStampTicks = ContactTimeController.Instance.GetCurrentTime();

                    // Let the touch contact do its magic
                    RaiseTouchContactEvent( m_touchContact );
                }
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the RootControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        void RootControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            lock (this)
            {
                if (false == m_bIsEnabled)
                    return;

                m_bTouchContactDown = false;

                // If there is a current touch contact
                if (m_touchContact != null)
                {
                    m_touchContact.Position  = e.GetPosition(Table.TableManager.RootControl);
                    m_touchContact.State     = TouchContactState.TouchContactUp;
                    m_touchContact.TimeStampTicks = ContactTimeController.Instance.GetCurrentTime();

                    // Let the touch contact do its magic
                    RaiseTouchContactEvent( m_touchContact );

                    // Disabling the device while the button is held means this step never runs and
                    // the ID stays assigned.
                    DeviceIDManager.Instance.DeleteID( m_touchContact.ID );

                    // Now reset the member
                    m_touchContact = null;
                }
            }
        }

        /// <summary>
        /// Gets the max touch count.
        /// </summary>
        public override int MaxTouchCount
        {
            // A mouse gives only one contact at a time.
            get { return 1; }
        }
    }
}
