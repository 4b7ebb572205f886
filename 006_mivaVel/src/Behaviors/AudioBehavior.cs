/*
 * Plays an audio clip when the attached element is tapped. A contact down records where and when
 * the finger landed. The matching contact up counts as a tap only if it comes within TAP_TIME
 * seconds and stays within the tap radius of that spot. PlayAudio then asks TableManager to play
 * the configured content, and m_Playing keeps what that call returned until the finish callback
 * clears it. A tap while it is set plays nothing.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using mivaVel.Extensions;
using mivaVel.Input;
using mivaVel.Overlay;
using mivaVel.Table;

namespace mivaVel.Behaviors
{
    public class AudioBehavior : Behavior<InteractiveFrameworkElement>
    {
        /// <summary>
        /// Seconds allowed between contact down and contact up; for example a lift 0.3 s after the
        /// touch qualifies, and one after 0.6 s does not.
        /// </summary>
        private const double TAP_TIME = 0.5;

        private double m_TapRadius = 10;
        
        private AudioMode m_AudioMode;
        private string m_AudioContent;
        private FrameworkElement m_Element;
        private DateTime m_LastTapTime;
        private bool m_Playing;
        private Point m_Position;

        public AudioMode AudioMode
        {
            get { return m_AudioMode; }
            set { m_AudioMode = value; }
        }

        public String AudioContent
        {
            get { return m_AudioContent; }
            set { m_AudioContent = value; }
        }

        public AudioBehavior()
        {
            // The field default of 10 is replaced here by the table-wide tap radius.
            m_TapRadius = TableManager.TapRadius;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            m_Element = this.AssociatedObject.FrameworkElement;
            m_LastTapTime = DateTime.Now;
            m_Playing = false;

            TouchInputManager.AddTouchContactDownHandler(m_Element, AudioBehavior_ContactDown);
            TouchInputManager.AddTouchContactUpHandler(m_Element, AudioBehavior_ContactUp);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            TouchInputManager.RemoveTouchContactDownHandler(m_Element, AudioBehavior_ContactDown);
            TouchInputManager.RemoveTouchContactUpHandler(m_Element, AudioBehavior_ContactUp);
        }

        private void AudioBehavior_ContactDown(object sender, TouchContactEventArgs e)
        {
            m_Position  = e.TouchContact.Position;
            m_LastTapTime = DateTime.Now;
        }

        private void AudioBehavior_ContactUp(object sender, TouchContactEventArgs e)
        {
            if ((DateTime.Now - m_LastTapTime).TotalSeconds < TAP_TIME)
            {
                Point currentPosition = e.TouchContact.Position;
                // Compares the Distance result between the recorded down point and the lift point
                // with the radius; because there is one m_Position, a later finger's down
                // overwrites an earlier one's.
                if (m_Position.Distance(e.TouchContact.Position) < m_TapRadius)
                {
                    PlayAudio(); 
                }
            }
            m_LastTapTime = DateTime.Now;
        }

        private void PlayAudio()
        {
            if (m_AudioMode == AudioMode.None) return;
            if (m_AudioContent == null) return;
            // m_Playing holds the value TableManager.PlayAudio returned, so a call that reports
            // false leaves playback free to be requested on the next tap.
            if (m_Playing) return;

            m_Playing = TableManager.PlayAudio(m_AudioMode, m_AudioContent, PlayAudioFinished);
        }

        private void PlayAudioFinished()
        {
            m_Playing = false;
        }
    }
}
