/*
 * A horizontal strip of left arrow, item button and right arrow lets the user step through
 * activity labels one at a time and pick the one shown. ActivityChooserBase defines the show, hide
 * and size contract and the ItemSelected event. ActivityChooser implements it with touch buttons
 * sized from Params.sParams. SetData loads the labels and resets to the first one, the arrow
 * handlers move m_currentItem and swap the arrow brushes between enabled and disabled images, and
 * clicking the middle button raises ItemSelected with the current index. SetData must be called
 * before any arrow is clicked, because the handlers read m_Labels.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using mivaVel.Controls;
using System.Windows.Media;
using System.Windows;
using mivaVel.Extensions;

namespace NarrowItDown.Controls {
  public abstract class ActivityChooserBase {
    public abstract void SetData(BitmapImage[] images, string[] labels);
    public abstract void Hide();
    public abstract void Show();
    public abstract double Width();
    public abstract double Height();
    public abstract bool IsVisible { get; }

    public abstract System.Windows.UIElement Control { get; }

    public delegate void ItemSelectedHandler(object sender, int id);
    public event ItemSelectedHandler ItemSelected;
    /// <summary>
    /// Raises ItemSelected with this chooser as sender; does nothing when no handler is attached.
    /// </summary>
    protected void OnItemSelected(int id) {
      if (ItemSelected != null) {
        ItemSelected(this, id);
      }
    }
  }

  public class ActivityChooser : ActivityChooserBase {
    private StackPanel mPanel;
    private TouchButton mLeftArrow, mRightArrow, mItem;
    private string[] m_Labels;
    /// <summary>
    /// Index into m_Labels of the label shown on mItem, kept between 0 and m_Labels.Length - 1 by
    /// the arrow handlers.
    /// </summary>
    private int m_currentItem;
    private Brush[] m_ArrowBrushes;
    private enum BrushId {
      LeftArrow,
      LeftArrowDisabled,
      RightArrow,
      RightArrowDisabled,
      /// <summary>
      /// count is not a brush; it equals the number of entries above and sizes m_ArrowBrushes.
      /// </summary>
      count
    }

    public ActivityChooser() {
      mPanel = new StackPanel();
      mPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
      BuildBrushes();
      mLeftArrow = new TouchButton();
      mLeftArrow.Background = m_ArrowBrushes[(int)BrushId.LeftArrow];
      mLeftArrow.Click += new System.Windows.RoutedEventHandler(mLeftArrow_Click);
      mLeftArrow.Width = Params.sParams.ActivityChooserArrowWidth;
      mLeftArrow.Height = Params.sParams.ActivityChooserArrowHeight;
      mPanel.Children.Add(mLeftArrow);
      mItem = new TouchButton();
      // Every label is drawn over the same default activity image; only the text changes while
      // browsing.
      mItem.Background = Resources.ImageLibrary.DefaultActivityImage.BrushFromBitmap();
      mItem.Width = Params.sParams.ActivityChooserItemWidth;
      mItem.Height = Params.sParams.ActivityChooserArrowHeight;
      mItem.FontSize = Params.sParams.ActivityChooserLabelSize;
      mItem.FontWeight = FontWeights.Bold;
      mItem.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);

      mItem.Click += new System.Windows.RoutedEventHandler(mItem_Click);
      mPanel.Children.Add(mItem);
      mRightArrow = new TouchButton();
      mRightArrow.Background = m_ArrowBrushes[(int)BrushId.RightArrow];
      mRightArrow.Click += new System.Windows.RoutedEventHandler(mRightArrow_Click);
      mRightArrow.Width = Params.sParams.ActivityChooserArrowWidth;
      mRightArrow.Height = Params.sParams.ActivityChooserArrowHeight;
      mPanel.Children.Add(mRightArrow);
      m_currentItem = 0;
    }

    /// <summary>
    /// Reports the index, not the label, so callers map it back into the array they passed to
    /// SetData.
    /// </summary>
    void mItem_Click(object sender, System.Windows.RoutedEventArgs e) {
      OnItemSelected(m_currentItem);
    }

    private void BuildBrushes() {
      m_ArrowBrushes = new Brush[(int)BrushId.count];
      m_ArrowBrushes[(int)BrushId.LeftArrow] = Resources.ImageLibrary.Arrow.Left.BrushFromBitmap();
      m_ArrowBrushes[(int)BrushId.LeftArrowDisabled] = Resources.ImageLibrary.Arrow.LeftDisabled.BrushFromBitmap();
      m_ArrowBrushes[(int)BrushId.RightArrow] = Resources.ImageLibrary.Arrow.Right.BrushFromBitmap();
      m_ArrowBrushes[(int)BrushId.RightArrowDisabled] = Resources.ImageLibrary.Arrow.RightDisabled.BrushFromBitmap();
    }

    /// <summary>
    /// A disabled arrow still receives clicks, and the bounds check turns them into no-ops. Example
    /// with 3 labels: from index 1 a click moves to 2, shows that label, re-enables the left arrow
    /// and greys out the right one; a further click changes nothing.
    /// </summary>
    void mRightArrow_Click(object sender, System.Windows.RoutedEventArgs e) {
      if (m_currentItem < m_Labels.Length - 1) {
        m_currentItem++;
        mItem.Content = m_Labels[m_currentItem];
        mLeftArrow.Background = m_ArrowBrushes[(int)BrushId.LeftArrow];
        if (m_currentItem == m_Labels.Length - 1) {
          mRightArrow.Background = m_ArrowBrushes[(int)BrushId.RightArrowDisabled];
        }
      }
    }

    /// <summary>
    /// Mirror of the right arrow: stepping back always re-enables the right arrow and greys out the
    /// left one on reaching index 0.
    /// </summary>
    void mLeftArrow_Click(object sender, System.Windows.RoutedEventArgs e) {
      if (m_currentItem > 0) {
        m_currentItem--;
        mItem.Content = m_Labels[m_currentItem];
        mRightArrow.Background = m_ArrowBrushes[(int)BrushId.RightArrow];
        if (m_currentItem == 0) {
          mLeftArrow.Background = m_ArrowBrushes[(int)BrushId.LeftArrowDisabled];
        }
      }
    }

    /// <summary>
    /// labels must hold at least one entry, since labels[0] is read at once, and the array is kept
    /// by reference. With a single label both arrows show disabled brushes.
    /// </summary>
    public override void SetData(BitmapImage[] images, string[] labels) {
      m_Labels = labels;
      m_currentItem = 0;
      mItem.Content = m_Labels[0];
      mLeftArrow.Background = m_ArrowBrushes[(int)BrushId.LeftArrowDisabled];
      if (m_Labels.Length > 1)
        mRightArrow.Background = m_ArrowBrushes[(int)BrushId.RightArrow];
      else
        mRightArrow.Background = m_ArrowBrushes[(int)BrushId.RightArrowDisabled];
    }

    public override void Hide() {
      // Collapsed rather than Hidden, so the panel also gives up its layout space.
      mPanel.Visibility = System.Windows.Visibility.Collapsed;
    }

    public override void Show() {
      mPanel.Visibility = System.Windows.Visibility.Visible;
    }

    public override bool IsVisible {
      get {
        return mPanel.Visibility == System.Windows.Visibility.Visible;
      }
    }

    /// <summary>
    /// ActualHeight and ActualWidth reflect the last layout pass, so they are 0 before the panel
    /// has been measured and arranged.
    /// </summary>
    public override double Height() {
      return mPanel.ActualHeight;
    }

    public override double Width() {
      return mPanel.ActualWidth;
    }

    public override System.Windows.UIElement Control {
      get { return mPanel; }
    }
  }
}
