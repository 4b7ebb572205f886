/*
 * Shows queued instruction and compliment messages as the same text on all four edges of an
 * edge-docked panel, optionally with a border image and a sound, and then fades the panel out.
 * Every Play method builds a TableEffect, enqueues it and starts it only when the queue was empty,
 * and the playing effect stays at the queue head until its fade storyboard completes. PlayEffect
 * delays the storyboard's start by a time derived from the text or from the sound's length. The
 * Completed handler dequeues the effect, raises TableEffectCompleted, and then either plays the
 * next head or clears the playing state and raises AllTableEffectsCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using mivaVel.Table;
using mivaVel.Extensions;
using System.Windows.Threading;
using mivaVel.Resources;

namespace mivaVel.Controls
{
    public class TableEffectControl : UserControl
    {
        private const double FadeOutDuration = 2000.0; // for 2 seconds
        
        private const string kNone = "none";
		private const string kSpeak = "speak";
		private const string kSpell = "spell";
		private const string kFile = "file";

        public event TableEffectEventHandler TableEffectCompleted;
        public event TableEffectEventHandler AllTableEffectsCompleted;

        /// <summary>
        /// True once the fade storyboard has begun for the current effect. While a sound of unknown
        /// length is loading it stays false, which lets whichever of the sound or timer handlers
        /// fires first start the fade.
        /// </summary>
        private bool m_bIsPlayingEffect;

        private string m_audioMode;

        public string AudioMode
        {
            get { return m_audioMode; }
            set { m_audioMode = value; }
        }

        /// <summary>
        /// Set by PlayEffect to the text of the effect being shown.
        /// </summary>
        private string m_audioContent;

        public string AudioContent
        {
            get { return m_audioContent; }
            set { m_audioContent = value; }
        }

        private EdgeDockPanel m_effectPanel = new EdgeDockPanel();
        private TextBlock m_leftTextBlock = new TextBlock();
        private TextBlock m_bottomTextBlock = new TextBlock();
        private TextBlock m_rightTextBlock = new TextBlock();
        private TextBlock m_topTextBlock = new TextBlock();

        /// <summary>
        /// Its BeginTime acts as the display time: the panel stays fully visible for that delay and
        /// then fades over FadeOutDuration.
        /// </summary>
        private Storyboard m_effectStoryBoard = new Storyboard();
        private DoubleAnimation m_fadeOutAnimation = new DoubleAnimation();

        /// <summary>
        /// The head is the effect currently on screen and is dequeued only when its fade completes,
        /// so a count of 1 right after Enqueue means nothing was playing.
        /// </summary>
        private Queue<TableEffect> m_effectQueue = new Queue<TableEffect>();

        public TableEffectControl()
        {
            m_leftTextBlock.FontSize = 35;
            m_bottomTextBlock.FontSize = 35;
            m_rightTextBlock.FontSize = 35;
            m_topTextBlock.FontSize = 35;

            m_leftTextBlock.Padding = new Thickness(0, 0, 0, 5);
            m_topTextBlock.Padding = new Thickness(0, 0, 0, 5);
            m_rightTextBlock.Padding = new Thickness(0, 0, 0, 5);
            m_bottomTextBlock.Padding = new Thickness(0, 0, 0, 5);

            // For a UI language other than English, the text shrinks to 65% (35 becomes 22.75) and
            // the bottom padding grows from 5 to 15.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName != "en")
            {
                m_leftTextBlock.FontSize *= .65;
                m_bottomTextBlock.FontSize *= .65;
                m_rightTextBlock.FontSize *= .65;
                m_topTextBlock.FontSize *= .65;

                m_leftTextBlock.Padding = new Thickness(0, 0, 0, 5 + 10);
                m_bottomTextBlock.Padding = new Thickness(0, 0, 0, 5 + 10);
                m_rightTextBlock.Padding = new Thickness(0, 0, 0, 5 + 10);
                m_topTextBlock.Padding = new Thickness(0, 0, 0, 5 + 10);
            }

            m_effectPanel.Children.Add(m_leftTextBlock);
            m_effectPanel.Children.Add(m_bottomTextBlock);
            m_effectPanel.Children.Add(m_rightTextBlock);
            m_effectPanel.Children.Add(m_topTextBlock);

            EdgeDockPanel.SetEdgeDock(m_leftTextBlock, EdgeDock.LeftEdge);
            EdgeDockPanel.SetEdgeDock(m_bottomTextBlock, EdgeDock.BottomEdge);
            EdgeDockPanel.SetEdgeDock(m_rightTextBlock, EdgeDock.RightEdge);
            EdgeDockPanel.SetEdgeDock(m_topTextBlock, EdgeDock.TopEdge);

            m_fadeOutAnimation.From = 1.0;
            m_fadeOutAnimation.To = 0.0;
            m_fadeOutAnimation.Duration = TimeSpan.FromMilliseconds(FadeOutDuration);
            // The animation drives the panel's Opacity from 1 to 0. PlayEffect resets Opacity to
            // From before each effect, because the previous fade left it at 0.
            Storyboard.SetTarget(m_fadeOutAnimation, m_effectPanel);
            Storyboard.SetTargetProperty(m_fadeOutAnimation, new PropertyPath(UIElement.OpacityProperty));

            m_effectStoryBoard.Children.Add(m_fadeOutAnimation);
            m_effectStoryBoard.Completed += EffectStoryBoard_Completed;

            this.Content = m_effectPanel;
            // Hit testing is off while idle. PlayEffect turns it on while an effect shows, and the
            // Completed handler turns it off when the queue drains.
            IsHitTestVisible = false;
        }

        public bool IsPlayingEffect
        {
            get { return m_bIsPlayingEffect; }
        }

        /// <summary>
        /// With a null image the effect has no background brush, so PlayEffect keeps whatever
        /// background the panel already had.
        /// </summary>
        public void PlayInstruction(string text, MediaElement sound, BitmapImage image)
        {
            ImageBrush brush = null;
            if (image != null)
            {
                brush = new ImageBrush();
                brush.ImageSource = image;
            }
            TableEffect te = new TableEffect(TableEffectType.Instruction, text, sound, brush);
            m_effectQueue.Enqueue(te);
            if (1 == m_effectQueue.Count)
                PlayEffect(te);
        }

        /// <summary>
        /// Without an image argument, a random border image from the library becomes the
        /// background.
        /// </summary>
        public void PlayInstruction(string text, MediaElement sound)
        {
            BitmapImage bi = new BitmapImage(ImageLibrary.Borders.Random);
            ImageBrush brush = null;
            if (bi != null)
            {
                brush = new ImageBrush();
                brush.ImageSource = bi;
            }
            TableEffect te = new TableEffect(TableEffectType.Instruction, text, sound, brush);

            m_effectQueue.Enqueue(te);
            if (1 == m_effectQueue.Count)
                PlayEffect(te);
        }

        public void PlayInstruction(string text)
        {
            BitmapImage bi = new BitmapImage(ImageLibrary.Borders.Random);
            ImageBrush brush = null;
            if (bi != null)
            {
                brush = new ImageBrush();
                brush.ImageSource = bi;
            }
            TableEffect te = new TableEffect(TableEffectType.Instruction, text, null, brush);

            m_effectQueue.Enqueue(te);
            if (1 == m_effectQueue.Count)
                PlayEffect(te);
        }

        public void PlayCompliment(string text, MediaElement sound, BitmapImage image)
        {
            ImageBrush brush = null;
            if (image != null)
            {
                brush = new ImageBrush();
                brush.ImageSource = image;
            }
            TableEffect te = new TableEffect(TableEffectType.Compliment, text, sound, brush);

            m_effectQueue.Enqueue(te);
            if (1 == m_effectQueue.Count)
                PlayEffect(te);
        }

        public void PlayCompliment(string text, MediaElement sound)
        {
            BitmapImage bi = new BitmapImage(ImageLibrary.Borders.Random);
            ImageBrush brush = null;
            if (bi != null)
            {
                brush = new ImageBrush();
                brush.ImageSource = bi;
            }
            TableEffect te = new TableEffect(TableEffectType.Compliment, text, sound, brush);

            m_effectQueue.Enqueue(te);
            if (1 == m_effectQueue.Count)
                PlayEffect(te);
        }

        /// <summary>
        /// Resolves to the (string, MediaElement) overload with no sound, so it also gets a random
        /// border.
        /// </summary>
        public void PlayCompliment(string text)
        {
            this.PlayCompliment(text, null);
        }

        /// <summary>
        /// Picks a random compliment sound and uses its Tag as the text; a missing sound or an
        /// empty Tag switches to a fixed glyph string in a symbol font.
        /// </summary>
        public void PlayCompliment(Action callback)
        {
            BitmapImage bi = new BitmapImage(ImageLibrary.Borders.Random);
            ImageBrush brush = null;
            if (bi != null)
            {
                brush = new ImageBrush();
                brush.ImageSource = bi;
            }
            MediaElement me = ResourceHelper.GetRandomCompliment();

            string text = "";
            FontFamily font = new FontFamily("Comic Sans MS");
            if (me != null && me.Tag != null)
                text = me.Tag.ToString();

            if (text == null || text == "")
			{
				text = "% % % % %";
				font = new FontFamily("Webdings");
			}

			// When nothing is queued, every AllTableEffectsCompleted subscriber is dropped,
			// including any attached elsewhere, so callbacks from an earlier finished batch do not
			// run again. Callbacks added while effects are pending accumulate, and all of them run
			// when the queue drains.
			if (m_effectQueue.Count == 0)
				this.AllTableEffectsCompleted = null;

			if (callback != null)
			{
				this.AllTableEffectsCompleted +=
					(s, e) => callback.Invoke();
			}

            TableEffect te = new TableEffect(TableEffectType.Compliment, text, me, brush);
            te.Font = font;
            

            m_effectQueue.Enqueue(te);
            if (1 == m_effectQueue.Count)
                PlayEffect(te);
        }

        /// <summary>
        /// Runs when a fade finishes; the Count guard makes a completion with an empty queue do
        /// nothing.
        /// </summary>
        private void EffectStoryBoard_Completed(object sender, EventArgs e)
        {
            // Leaves the panel at the animation's end value, 0.
            m_effectPanel.Opacity = (double)m_fadeOutAnimation.To;

            TableEffect completedEffect;
            if (m_effectQueue.Count > 0)
            {
                completedEffect = m_effectQueue.Dequeue();

                if (TableEffectCompleted != null)
                {
                    TableEffectCompleted(this, new TableEffectEventArgs(completedEffect));
                }

                if (m_effectQueue.Count > 0)
                {
                    // Peek rather than Dequeue, because the next effect must stay at the head
                    // until its own fade completes.
                    PlayEffect(m_effectQueue.Peek());
                }
                else
                {
                    IsHitTestVisible = false;
                    m_bIsPlayingEffect = false;

                    if (AllTableEffectsCompleted != null)
                    {
                        // The event carries the last effect that finished.
                        AllTableEffectsCompleted(this, new TableEffectEventArgs(completedEffect));
                    }
                }
            }
        }

        /// <summary>
        /// There are three paths. With no sound, or a sound element not in the visual tree, the
        /// text shows on a timer. A sound whose length is not yet known waits for the media to
        /// open, and a sound with a known length delays the fade by that length.
        /// </summary>
        private void PlayEffect(TableEffect effect)
        {
            this.AudioContent = effect.Text;

            if (effect.Sound == null || effect.Sound.Parent == null)
            {
                IsHitTestVisible = true;
                m_effectPanel.Opacity = (double)m_fadeOutAnimation.From;
                if (effect.Background != null)
                    m_effectPanel.Background = effect.Background;

                if (effect.Text != null)
                {
                    if (effect.Font != null)
                    {
                        m_leftTextBlock.FontFamily = effect.Font;
                        m_bottomTextBlock.FontFamily = effect.Font;
                        m_rightTextBlock.FontFamily = effect.Font;
                        m_topTextBlock.FontFamily = effect.Font;
                    }
                    m_leftTextBlock.Text = effect.Text;
                    m_bottomTextBlock.Text = effect.Text;
                    m_rightTextBlock.Text = effect.Text;
                    m_topTextBlock.Text = effect.Text;

                    // to set the background duration for an effect set the effectStoryBoard.BeginTime to a TimeSpan that corresponds to the intended duration of the effect
                    string[] words = effect.Text.Split(new char[] { ' ' });
                    // BeginTime is 1000 * (words + spaces * 0.05) ms, where spaces = Length -
                    // words / 2 in integer division. For "Well done" there are 2 words and length
                    // 9, so spaces = 9 - 1 = 8 and the delay is 1000 * (2 + 0.4) = 2400 ms before
                    // the 2 s fade. Empty text gives 1 word and 1000 ms, and null text keeps the
                    // previous BeginTime.
                    int spaces = effect.Text.Length - words.Length / 2;

                    m_effectStoryBoard.BeginTime = TimeSpan.FromMilliseconds(1000 * (words.Length + spaces * 0.05));
                }
                m_effectStoryBoard.Begin();
                m_bIsPlayingEffect = true;
            }
            else
            {
                // two cases

                // 1. try to determine the length of the sound before playing it

                // NOTE: There is an issue with MediaElement such that the
                //       NaturalDuration is always 00:00:00 until you play
                //       the media--in which case it appears to be accurate.
                

                if (Duration.Automatic == effect.Sound.NaturalDuration || new Duration(TimeSpan.Zero) == effect.Sound.NaturalDuration)
                {
                    // An effect that follows another in the queue fades after its own sound too.
                    m_bIsPlayingEffect = false;
                    // The flag was just cleared because, when this runs from the Completed
                    // handler, it is still true from the previous effect. Without that, the
                    // guarded handlers below would never start this effect's fade and the queue
                    // would stall.
                    IsHitTestVisible = true;
                    m_effectPanel.Opacity = (double)m_fadeOutAnimation.From;
                    if (effect.Background != null)
                        m_effectPanel.Background = effect.Background;
                    if (effect.Text != null)
                    {
                        if (effect.Font != null)
                        {
                            m_leftTextBlock.FontFamily = effect.Font;
                            m_bottomTextBlock.FontFamily = effect.Font;
                            m_rightTextBlock.FontFamily = effect.Font;
                            m_topTextBlock.FontFamily = effect.Font;
                        }

                        m_leftTextBlock.Text = effect.Text;
                        m_bottomTextBlock.Text = effect.Text;
                        m_rightTextBlock.Text = effect.Text;
                        m_topTextBlock.Text = effect.Text;
                    }

                    
                    // If the sound has neither opened nor failed within 5 seconds, the fade starts
                    // at once.
                    DispatcherTimer soundLoadingTimer = new DispatcherTimer();
                    soundLoadingTimer.Interval = TimeSpan.FromMilliseconds(5000);
                    soundLoadingTimer.Tick += (sender, e) =>
                    {
                        soundLoadingTimer.Stop();
                        if (!m_bIsPlayingEffect)
                        {
                            m_effectStoryBoard.BeginTime = TimeSpan.Zero;
                            m_effectStoryBoard.Begin();
                            m_bIsPlayingEffect = true;
                        }
                    };
                    soundLoadingTimer.Start();

                    // Rewinds so that a sound element used by an earlier effect plays from the
                    // start.
                    effect.Sound.SetManualPlayback(true);
                    effect.Sound.Position = TimeSpan.Zero;
                    // Once the media opens, its NaturalDuration is valid, so the fade is delayed
                    // by the sound's length, as in the known-length path.
                    effect.Sound.MediaOpened += (sender, e) =>
                    {
                        soundLoadingTimer.Stop();
                        effect.Sound.Play();

                        if (!m_bIsPlayingEffect)
                        {
                            m_effectStoryBoard.BeginTime = effect.Sound.NaturalDuration.TimeSpan;
                            m_effectStoryBoard.Begin();
                            m_bIsPlayingEffect = true;
                        }
                    };

                    // A failed sound fades the text immediately instead of waiting for the timer.
                    effect.Sound.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>((sender, e) =>
                        {
                            if (!m_bIsPlayingEffect)
                            {
                                soundLoadingTimer.Stop();
                                m_effectStoryBoard.BeginTime = TimeSpan.Zero;
                                m_effectStoryBoard.Begin();
                                m_bIsPlayingEffect = true;
                            }
                        });
                    effect.Sound.Play();
                }
                else
                {
                    IsHitTestVisible = true;
                    m_effectPanel.Opacity = (double)m_fadeOutAnimation.From;
                    if (effect.Background != null)
                        m_effectPanel.Background = effect.Background;

                    if (effect.Text != null)
                    {
                        if (effect.Font != null)
                        {
                            m_leftTextBlock.FontFamily = effect.Font;
                            m_bottomTextBlock.FontFamily = effect.Font;
                            m_rightTextBlock.FontFamily = effect.Font;
                            m_topTextBlock.FontFamily = effect.Font;
                        }
                        m_leftTextBlock.Text = effect.Text;
                        m_bottomTextBlock.Text = effect.Text;
                        m_rightTextBlock.Text = effect.Text;
                        m_topTextBlock.Text = effect.Text;
                    }

                    effect.Sound.SetManualPlayback(true);
                    effect.Sound.Position = TimeSpan.Zero;
                    effect.Sound.Play();
                    // The panel stays visible for the sound's length and then fades.
                    m_effectStoryBoard.BeginTime = effect.Sound.NaturalDuration.TimeSpan;
                    m_effectStoryBoard.Begin();
                    m_bIsPlayingEffect = true;
                }
            }
        }

        /// <summary>
        /// Starts the fade with no delay and marks the effect as playing; the Completed handler
        /// then advances the queue as usual.
        /// </summary>
        private void m_SpeechHandler_SpeechCompleted(object sender, EventArgs e)
        {
            m_effectStoryBoard.BeginTime = TimeSpan.FromMilliseconds(0.0);
            m_effectStoryBoard.Begin();
            m_bIsPlayingEffect = true;
        }
    }
}
