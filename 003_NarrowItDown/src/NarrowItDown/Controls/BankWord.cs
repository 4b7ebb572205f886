/*
 * Defines a word tile for the bank: a draggable border holding one text block whose size, colour
 * and opacity come from Params.sParams. The tile can be rotated and, if the settings allow, moved,
 * but never scaled.
 */
using System.Windows.Controls;
using System.Windows.Media;

using mivaVel.Controls;

namespace NarrowItDown.Controls {
  class BankWord :DraggableBorder {
    private TextBlock mText;

    public string Text { set { this.mText.Text = value; } }
    
    public BankWord() : base() {
      this.mText = new TextBlock();
      this.mText.FontSize = Params.sParams.BankWordSize;
      this.mText.Foreground = new SolidColorBrush(Params.sParams.BankWordColor);
      this.mText.Opacity = Params.sParams.BankWordOpacity;
      this.Content = this.mText;

      this.IsTranslateEnabled = Params.sParams.BankWordAllowTranslate;
      this.IsScaleEnabled = false;
      this.IsRotateEnabled = true;
      this.IsMoveToTopOnTouchEnabled = false;
    }
  }
}
