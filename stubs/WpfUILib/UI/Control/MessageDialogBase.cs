// Replacement for the maker's WpfUILib library: the base window of the program's message dialogs.
using System.Windows;
using System.Windows.Controls;
using WpfUILib.UI.Service.Dialog;

namespace WpfUILib.UI.Control
{
    /// <summary>
    /// Shows a DialogMessage's title and text, closes on its buttons, focuses FocusTarget and hands
    /// the answer to the message.
    /// </summary>
    public abstract class MessageDialogBase : Window
    {
        protected MessageDialogBase()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            Loaded += (sender, e) => FocusTarget?.Focus();
        }

        protected TextBlock TitleTextBlock { get; set; }

        protected TextBlock ContentTextBlock { get; set; }

        protected Button ConfirmButton { get; set; }

        protected Button CancelButton { get; set; }

        protected UIElement FocusTarget { get; set; }

        /// <summary>
        /// Names the dialog's own elements; called by each dialog after InitializeComponent.
        /// </summary>
        protected abstract void SetMajorUIComponents();

        /// <summary>
        /// Shows the message modally over owner and returns whether it was confirmed.
        /// </summary>
        public bool ShowMessage(DialogMessage message, Window owner)
        {
            DataContext = message;
            Title = message.Title;
            TitleTextBlock.Text = message.Title;
            ContentTextBlock.Text = message.Content;
            ConfirmButton.Content ??= "OK";
            CancelButton.Content ??= "Cancel";
            ConfirmButton.IsDefault = true;
            CancelButton.IsCancel = true;
            ConfirmButton.Click += (sender, e) => DialogResult = true;
            if (owner != null && owner.IsLoaded)
            {
                Owner = owner;
            }
            message.Result = ShowDialog() == true;
            return message.Result;
        }
    }
}
