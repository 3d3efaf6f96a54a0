/*
 * Connects the named XAML elements to the base dialog's slots, putting focus on the password
 * control itself. Pressing Enter inside it raises a click on the confirm button.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WpfUILib.UI.Control;

namespace actgui.Views.Dialogs;

/// <summary>
/// Interaction logic for PasswordMessagebox.xaml.
/// </summary>
public partial class PasswordMessagebox : MessageDialogBase
{
    public PasswordMessagebox()
    {
        this.InitializeComponent();
        this.SetMajorUIComponents();
    }

    protected override void SetMajorUIComponents()
    {
        this.TitleTextBlock = this.tbTitle;
        this.ContentTextBlock = this.tbMessage;

        this.ConfirmButton = this.btnConfirm;
        this.CancelButton = this.btnCancel;
        // Unlike the stub target used by other dialogs, this one lets typing start in the password
        // field as soon as the dialog appears.
        this.FocusTarget = this.PasswordControl;  // Narrator focuses on this element when displaying the dialog.
    }

    private void PasswordInputControl_KeyDown(object sender, KeyEventArgs e)
    {
        // Keys other than Enter are left to the password input.
        if (e.Key == Key.Return)
        {
            this.btnConfirm.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }
    }
}
