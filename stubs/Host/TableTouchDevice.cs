// Plain stand-in for the table's multi-touch surface: each finger the host is told of
// (`finger ID down|move|up X Y`, in root coordinates) is a TouchContact of its own, raised through
// mivaVel's input framework as its mouse device raises the mouse's one contact. The host adds it to
// TouchInputManager.TouchDevices once the program has set up its devices.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using mivaVel.Input;

namespace Host
{
    internal sealed class TableTouchDevice : TouchDeviceBase
    {
        readonly Dictionary<int, TouchContact> m_contacts = new Dictionary<int, TouchContact>();

        TableTouchDevice(InputFrameworkBase framework) : base(framework) { }

        /// <summary>Adds the surface to mivaVel's devices; null when the program set up none.</summary>
        public static TableTouchDevice Register()
        {
            if (TouchInputManager.TouchDevices == null) return null;
            // mivaVel keeps its one input framework to itself: the table's device was its own.
            var framework = (InputFrameworkBase)typeof(TouchInputManager)
                .GetField("m_framework", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var device = new TableTouchDevice(framework);
            TouchInputManager.TouchDevices.Add(device);
            return device;
        }

        public override ReadOnlyCollection<TouchContact> TouchContacts
        {
            get { return new List<TouchContact>(m_contacts.Values).AsReadOnly(); }
        }

        public override bool IsInitialized { get { return true; } }

        public override bool IsEnabled { get; set; } = true;

        public override int MaxTouchCount { get { return int.MaxValue; } }

        /// <summary>One finger goes down, moves or lifts; a move or lift of a finger not down is ignored.</summary>
        public void Finger(int finger, string action, Point position)
        {
            if (!IsEnabled) return;
            TouchContact contact;
            if (action == "down")
            {
                if (m_contacts.ContainsKey(finger)) return;
                contact = new TouchContact(this, DeviceIDManager.Instance.AssignID(finger));
                contact.Intensity = 127;
                contact.Size = contact.AxisAlignedSize = new Size(20, 20);
                m_contacts.Add(finger, contact);
            }
            else if (!m_contacts.TryGetValue(finger, out contact)) return;
            contact.Position = position;
            contact.State = action == "down" ? TouchContactState.TouchContactDown
                : action == "move" ? TouchContactState.TouchContactMove : TouchContactState.TouchContactUp;
            contact.TimeStampTicks = ContactTimeController.Instance.GetCurrentTime();
            RaiseTouchContactEvent(contact);
            if (action == "up")
            {
                m_contacts.Remove(finger);
                DeviceIDManager.Instance.DeleteID(contact.ID);
            }
        }
    }
}
