/*
 * Implements the app's dialog service by sending DialogMessage objects through an IMessenger, so
 * the dialog is shown by whichever recipients registered for the given token. The static token
 * properties give the fixed channel names that senders and receivers must share.
 */
using CommunityToolkit.Mvvm.Messaging;
using WpfUILib.UI.Service.Dialog;

namespace actgui.Models
{
    public class MessengerDialogService : Interfaces.IDialogService
    {
        private readonly IMessenger _messenger;
        public MessengerDialogService(IMessenger messenger)
        {
            _messenger = messenger;
        }

        /// <summary>
        /// Each token returns a fixed string. The messenger routes by token value, so a receiver
        /// registered under a different spelling gets no message.
        /// </summary>
        public static string ShowMessageToken { get { return "ShowMessage"; } }
        public static string ShowAlertMessageToken { get { return "ShowAlertMessage"; } }
        public static string ShowPasswordDialogToken { get { return "ShowPasswordDialog"; } }
        public static string ShowSignkeyPasswordDialogToken { get { return "ShowSignkeyPasswordDialog"; } }
        public static string ShowOpenFileDialogToken { get { return "ShowOpenFileDialog"; } }
        public static string ShowConfirmationDialogToken { get { return "ShowConfirmationDialog"; } }
        public static string ShowMigrationDialogToken { get { return "ShowMigrationDialog"; } }
        public static string ShowResultReportDialogToken { get { return "ShowResultReportDialog"; } }
        public static string ShowExportOptionsDialogToken { get { return "ShowExportOptionsDialog"; } }
        public static string ShowCertificateInfoDialogToken { get { return "ShowCertificateInfoDialog"; } }
        public static string ShowPasswordSetDialogToken { get { return "ShowPasswordSetDialog"; } }
        public static string ShowTargetCertificateStatusDialogToken { get { return "ShowTargetCertificateStatusDialog"; } }
        public static bool IsDefaultDialogForTest { get; set; }

        public void ShowMessage(DialogMessage dlgMsg, string token)
        {
            Show(dlgMsg, token);
        }

        /// <summary>
        /// Sends the message under the token. When no recipient is registered for that token, the
        /// message reaches nothing and no dialog appears.
        /// </summary>
        private void Show(DialogMessage dialogMessage, string token)
        {
            _messenger.Send(dialogMessage, token);
        }
    }
}
