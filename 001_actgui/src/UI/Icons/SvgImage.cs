using System.Windows.Controls;
using System.Windows.Media;

namespace actgui.UI.Icons
{
    /// <summary>
    /// A blank placeholder bar that is filled with BrushColor.
    /// </summary>
    public class SvgImage : Border
    {
        public SvgImage()
        {
            Width = 32;
            Height = 4;
            Margin = new System.Windows.Thickness(0, 0, 2, 0);
        }

        public Brush BrushColor
        {
            get => Background;
            set => Background = value;
        }
    }
}
