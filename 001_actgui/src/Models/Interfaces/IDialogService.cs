/*
 * Shows a DialogMessage, with a string token passed alongside it.
 */
using WpfUILib.UI.Service.Dialog;

namespace actgui.Models.Interfaces {
    public interface IDialogService {
        void ShowMessage(DialogMessage dlgMsg, string token);
    }
}
