using WpfUILib.UI.Control;

namespace actgui.Views.Dialogs;

/// <summary>
/// Interaction logic for AlertMessagebox.xaml.
/// </summary>
public partial class AlertMessagebox : MessageDialogBase
{
    public AlertMessagebox()
    {
        this.InitializeComponent();
        // Must follow InitializeComponent, because the named elements are null until then.
        this.SetMajorUIComponents();
    }

    protected override void SetMajorUIComponents()
    {
        this.TitleTextBlock = this.tbTitle;
        this.ContentTextBlock = this.tbMessage;

        this.ConfirmButton = this.btnConfirm;
        this.CancelButton = this.btnCancel;
        this.FocusTarget = this.stubForNarrator; // Narrator focuses on this element when displaying the dialog.

        // Only the confirm button is shown; Collapsed removes cancel from the layout.
        this.CancelButton.Visibility = System.Windows.Visibility.Collapsed;
    }
}
