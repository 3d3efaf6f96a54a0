using WpfUILib.UI.Control;

namespace actgui.Views.Dialogs;

/// <summary>
/// Interaction logic for CertificateInfoMessagebox.xaml.
/// </summary>
public partial class CertificateInfoMessagebox : MessageDialogBase
{
    public CertificateInfoMessagebox()
    {
        this.InitializeComponent();
        // Must follow InitializeComponent, because the named elements are null until then, and the
        // base class reads these slots.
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
}
