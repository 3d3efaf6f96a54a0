using System.Windows;

namespace actgui.UI.Controls
{
    /// <summary>
    /// An empty focusable element that takes the focus when a dialog opens, so that a screen reader
    /// starts reading the dialog from its top.
    /// </summary>
    public class DialogStubForNarrator : FrameworkElement
    {
        public DialogStubForNarrator()
        {
            Focusable = true;
        }
    }
}
