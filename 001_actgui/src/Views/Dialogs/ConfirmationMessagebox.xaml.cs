/*
 * Connects the named XAML elements to the base dialog's title, message, confirm, cancel and focus
 * slots. It also takes over mouse-wheel scrolling for a scrollable list in the dialog.
 */
using System.Windows.Controls;
using System.Windows.Input;
using WpfUILib.UI.Control;

namespace actgui.Views.Dialogs;

/// <summary>
/// Interaction logic for ConfirmationMessagebox.xaml.
/// </summary>
public partial class ConfirmationMessagebox : MessageDialogBase
{
    public ConfirmationMessagebox()
    {
        this.InitializeComponent();
        // Must follow InitializeComponent, because the named elements are only set once the XAML
        // has loaded.
        this.SetMajorUIComponents();
    }

    protected override void SetMajorUIComponents()
    {
        this.TitleTextBlock = this.tbTitle;
        this.ContentTextBlock = this.tbMessage;

        this.ConfirmButton = this.btnConfirm;
        this.CancelButton = this.btnCancel;
        this.FocusTarget = this.stubForNarrator; // Narrator focuses on this element when displaying the dialog.
    }

    private void ListViewScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        ScrollViewer scrollViewer = (ScrollViewer)sender;
        // Subtracting Delta turns a negative wheel delta into a downward scroll. For example, a
        // Delta of -120 moves the offset 120 units down.
        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
        // Marking the event handled stops the nested control from applying its own scroll as well.
        e.Handled = true;
    }
}
