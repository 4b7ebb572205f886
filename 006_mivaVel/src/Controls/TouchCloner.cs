/*
 * A control that shows a model element and, when touched, spawns a clone into a container panel.
 * The touch is moved onto the clone, so the same finger goes on to drag the new copy. Clones come
 * from Source, which defaults to the model when the model is cloneable. The container defaults to
 * the control's parent panel once it loads. Without a model, the control never registers its touch
 * handler and so never clones.
 */
namespace mivaVel.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using mivaVel.Extensions;
	using mivaVel.Input;
	using ICloneable = mivaVel.ICloneable;

	/// <summary>
	/// Carries the newly created clone to CloneAdded subscribers.
	/// </summary>
	public sealed class TouchClonerEventArgs : EventArgs
	{
		object m_clone;

		public TouchClonerEventArgs(object clone)
		{
			m_clone = clone;
		}

		public object Clone
		{
			get
			{
				return m_clone;
			}
		}
	}

	/// <summary>
	/// A control to allow cloning during a touch event
	/// </summary>
	public class TouchCloner : UserControl
	{
		public event TouchClonerEventHandler CloneAdded;

		UIElement m_model;
		ICloneable m_source;
		Border m_border = new Border();
		Dictionary<int, TouchContact> m_capturedTouchContacts = new Dictionary<int, TouchContact>();
        Panel m_cloneContainer;

		public TouchCloner(UIElement model) : this(model, null, null)
		{
		}

		public TouchCloner(UIElement model, ICloneable source) : this(model, source, null)
		{
		}

		public TouchCloner(UIElement model, ICloneable source, Panel cloneContainer)
		{
			m_model = model;

			m_source = source;

            m_cloneContainer = cloneContainer;

			Initialize();
		}

		public ICloneable Source
		{
			get
			{
				return m_source;
			}

			set
			{
				m_source = value;
			}
		}

        public Panel CloneContainer
        {
            set
            {
                m_cloneContainer = value;
            }
        }

		/// <summary>
		/// Nothing happens without both a source and a container, or when the clone is not a
		/// UIElement.
		/// </summary>
		void TouchCloner_TouchContactDown(object sender, TouchContactEventArgs e)
		{
            if (m_source != null && m_cloneContainer != null)
			{
				UIElement clone = m_source.Clone() as UIElement;

				if (clone != null)
				{
					// The contact is released from the cloner first, then captured by the clone,
					// so later move events go to the clone.
					e.TouchContact.Release();
					e.TouchContact.Capture(clone);

                    m_cloneContainer.Children.Add(clone);

					InteractiveControl ic = clone as InteractiveControl;
					if (ic != null)
					{
						Point touchPoint = e.TouchContact.GetPosition(m_cloneContainer);

						// Centres the clone on the finger; a touch at (300, 200) with probable
						// size 100 by 60 gives a translation of (250, 170).
						ic.TranslateTransform.X = touchPoint.X - ic.GetProbableWidth() / 2;
						ic.TranslateTransform.Y = touchPoint.Y - ic.GetProbableHeight() / 2;
						ic.NotifyTranslateTransformUpdated();

						// Lifts the clone above existing items so it is not hidden under them.
						ic.AssignNextZIndex();
					}

                    // Fire our clone added event
					if (CloneAdded != null)
					{
						CloneAdded(this, new TouchClonerEventArgs(clone));
					}
				}
			}
		}

		void Initialize()
		{
			// If a TouchCloner is created with no model passed in
			//	we just return since we don't
			//	have anything to clone.
			if (m_model == null)
			{
				return;
			}

			// Set IsHitTestVisible of our model to be false,
			//	so it doesn't get in the way of TouchInputManager HitTest
			m_model.IsHitTestVisible = false;

			// A transparent brush keeps the border hit-testable across its whole area, not only
			// where the model draws.
			m_border.Background = new SolidColorBrush(Colors.Transparent);
			m_border.Child = m_model;

			Content = m_border;

			if (m_source == null)
			{
				m_source = m_model as ICloneable;
			}

            if (m_cloneContainer == null)
			{
                this.Loaded += delegate(object sender, RoutedEventArgs e)
                {
                    // Checked again at load time because the CloneContainer setter may have
                    // supplied a panel before then; a parent that is not a Panel leaves it null.
                    if (m_cloneContainer == null)
                    {
                        m_cloneContainer = this.Parent as Panel;
                    }
                };
			}

			TouchInputManager.AddTouchContactDownHandler(this, TouchCloner_TouchContactDown);
		}
	}
}
