using WpfUILib.UI.Control;

namespace actgui.Views.Dialogs;

/// <summary>
/// Interaction logic for GeneralMessagebox.xaml.
/// </summary>
public partial class GeneralMessagebox : MessageDialogBase
{
    public GeneralMessagebox()
    {
        this.InitializeComponent();
        // Must follow InitializeComponent, because the named elements are null until then; the
        // base class uses these slots.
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
