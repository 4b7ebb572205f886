using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using mivaVel.Extensions;
using static mivaVel.Resources.ImageLibrary.Controls;
using mivaVel.Behaviors;
namespace mivaVel.Controls
{
	/// <summary>
	/// This class/control docks items to the edges of the screen.  
	/// It is intended to always take up the full size of the screen
	/// </summary>
	public class EdgeDockPanel : Panel
	{
		public static readonly DependencyProperty EdgeDockProperty =
			DependencyProperty.RegisterAttached("EdgeDock", typeof(EdgeDock), 
			typeof(EdgeDockPanel), new PropertyMetadata(EdgeDock.BottomEdge));

		private static readonly DependencyProperty PanelSizeProperty =
			DependencyProperty.RegisterAttached("PanelSize", typeof(Size),
			typeof(EdgeDockPanel), new PropertyMetadata(new Size(0,0)));

		private static readonly DependencyProperty OffsetXProperty =
			DependencyProperty.RegisterAttached("OffsetX", typeof(double),
			typeof(EdgeDockPanel), new PropertyMetadata(0.0));

		private static readonly DependencyProperty OffsetYProperty =
			DependencyProperty.RegisterAttached("OffsetY", typeof(double),
			typeof(EdgeDockPanel), new PropertyMetadata(0.0));

		public const int EDGE_DOCK_COUNT = 4;

		/// <summary>
		/// These are static, so SetScaleTransform affects every EdgeDockPanel at once. Values only
		/// take effect on each panel's next arrange pass.
		/// </summary>
		private static double m_scaleX = 1;
		private static double m_scaleY = 1;


		public static void SetEdgeDock(UIElement element, EdgeDock dock)
		{
			element.SetValue(EdgeDockProperty, dock);
		}

		public static EdgeDock GetEdgeDock(UIElement element)
		{
			return (EdgeDock)element.GetValue(EdgeDockProperty);
		}

		public static void SetEdgeDockTranslateOffset(UIElement element, double offsetX, double offsetY)
		{
			element.SetValue(OffsetXProperty, offsetX);
			element.SetValue(OffsetYProperty, offsetY);
		}

		/// <summary>
		/// This is where we arrange one element
		/// </summary>
		/// <param name="element"></param>
		/// <param name="dock"></param>
		/// <returns></returns>
		private static void ArrangeElement(UIElement element, EdgeDock dock)
		{
			// Left and right docks swap the two scale factors, so transformedHeightSize is the
			// footprint after a quarter turn. With desired 200x100, scaleX 2 and scaleY 1 it is
			// 200x200 while transformedWidthSize is 400x100.
			Size desiredSize = element.DesiredSize;
			Size transformedWidthSize = desiredSize;
			transformedWidthSize.Width = desiredSize.Width * m_scaleX;
			transformedWidthSize.Height = desiredSize.Height * m_scaleY;
			Size transformedHeightSize = desiredSize;
			transformedHeightSize.Width = desiredSize.Width * m_scaleY;
			transformedHeightSize.Height = desiredSize.Height * m_scaleX;
			// The panel size is copied into each child in ArrangeOverride before this runs,
			// because this static method has no reference to the panel.
			Size canvasSize = (Size)element.GetValue(PanelSizeProperty);
			Point arrangedPoint = new Point();

			RotateTransform rotator = new RotateTransform();
			ScaleTransform scaler = new ScaleTransform();

			var offsetX = (double)element.GetValue(OffsetXProperty);
			var offsetY = (double)element.GetValue(OffsetYProperty);

			switch (dock)
			{

				case EdgeDock.LeftEdge:
					rotator.Angle = 90; //left prep for rotation
					scaler.ScaleX = m_scaleY;
					scaler.ScaleY = m_scaleX;
					// After a 90 degree turn about its centre the element's footprint swaps width
					// and height. Shifting left by half the width and right by half the height
					// puts its rotated edge flush at x = 0.
					arrangedPoint.X = -transformedHeightSize.Width / 2 + transformedHeightSize.Height / 2 + offsetX; //center on edge
					arrangedPoint.Y = canvasSize.Height / 2 - transformedHeightSize.Height / 2 + offsetY; //center on edge
					rotator.CenterX = transformedHeightSize.Width / 2;
					rotator.CenterY = transformedHeightSize.Height / 2;
					break;

				case EdgeDock.BottomEdge:
					rotator.Angle = 0;
					scaler.ScaleX = m_scaleX;
					scaler.ScaleY = m_scaleY;
					arrangedPoint.X = canvasSize.Width / 2 - transformedWidthSize.Width / 2 + offsetX; //center x
					arrangedPoint.Y = canvasSize.Height - transformedWidthSize.Height + offsetY; //y is already on edge
					rotator.CenterX = transformedWidthSize.Width / 2;
					rotator.CenterY = transformedWidthSize.Height / 2;
					break;
				case EdgeDock.RightEdge:
					rotator.Angle = 270; //right prep for rotation
					scaler.ScaleX = m_scaleY;
					scaler.ScaleY = m_scaleX;
					// This mirrors the left edge. The rotated element is pulled in from the right
					// border by half its width plus half its height, so its rotated edge touches
					// canvasSize.Width.
					arrangedPoint.X = canvasSize.Width - transformedHeightSize.Width / 2 - transformedHeightSize.Height / 2 + offsetX; //center on edge
					arrangedPoint.Y = canvasSize.Height / 2 - transformedHeightSize.Height / 2 + offsetY; //center on edge
					rotator.CenterX = transformedHeightSize.Width / 2;
					rotator.CenterY = transformedHeightSize.Height / 2;
					break;

				case EdgeDock.TopEdge:
					rotator.Angle = 180;
					scaler.ScaleX = m_scaleX;
					scaler.ScaleY = m_scaleY;
					arrangedPoint.X = canvasSize.Width / 2 - transformedWidthSize.Width / 2 + offsetX; //center x
					arrangedPoint.Y = 0 + offsetY; //y is already on edge
					rotator.CenterX = transformedWidthSize.Width / 2;
					rotator.CenterY = transformedWidthSize.Height / 2;
					break;


			}


			//We want to scale before rotating per perspective


			TransformGroup tGroup = new TransformGroup();
			// Scale is added before rotate so the scale factors act along the element's own axes.
			// With the order swapped, left and right items would stretch along the wrong screen
			// axis.
			tGroup.Children.Add(scaler);
			tGroup.Children.Add(rotator);

			element.RenderTransform = tGroup;
			// Layout uses the unscaled desired size. Scaling and rotation exist only in the
			// RenderTransform, so they never change the slot the element is arranged into.
			element.Arrange(new Rect(arrangedPoint, desiredSize));


		}

		protected override Size MeasureOverride(Size availableSize)
		{

			foreach (UIElement child in Children)
			{
				//Tell the dock panel how big it is (every child is the same size)
				child.Measure(availableSize);
			}

			// The base Panel measure result is returned, not the children's sizes. The panel
			// relies on ArrangeOverride taking the full finalSize.
			return base.MeasureOverride(availableSize);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			//position each child on the side it belongs
			foreach (UIElement child in Children)
			{
				child.SetValue(PanelSizeProperty, finalSize);
				EdgeDock dock = GetEdgeDock(child);

				ArrangeElement(child, dock);

			}

			//need to return the final size
			return finalSize;
		}


		/// <summary>
		/// Utility to determine rotation in degrees based on the dock
		/// </summary>
		/// <param name="dock"></param>
		/// <returns></returns>
		public static double GetRotation(EdgeDock dock)
		{
			// These angles must match the ones set in ArrangeElement. Any value outside the four
			// edges falls back to 0, the same as the bottom edge.
			switch (dock)
			{
				case EdgeDock.BottomEdge:
					return 0;
				case EdgeDock.RightEdge:
					return 270;
				case EdgeDock.TopEdge:
					return 180;
				case EdgeDock.LeftEdge:
					return 90;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Call this before a layout pass, because nothing here invalidates the arrange.
		/// </summary>
		public static void SetScaleTransform(double scaleX, double scaleY)
		{
			m_scaleX = scaleX;
			m_scaleY = scaleY;
		}


	}
}
