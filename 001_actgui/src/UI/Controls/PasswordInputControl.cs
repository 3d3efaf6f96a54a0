using System;
using System.Windows;
using System.Windows.Controls;

namespace actgui.UI.Controls
{
    /// <summary>
    /// A password box that exposes its password; its key presses bubble up to the dialogs.
    /// </summary>
    public class PasswordInputControl : UserControl
    {
        private readonly PasswordBox _passwordBox = new PasswordBox { MinWidth = 200 };

        public PasswordInputControl()
        {
            Content = _passwordBox;
            // A UserControl is not focusable by default; the dialogs focus this control, which hands the focus on.
            Focusable = true;
            _passwordBox.PasswordChanged += (sender, e) => PasswordChanged?.Invoke(this, EventArgs.Empty);
            GotFocus += (sender, e) => _passwordBox.Focus();
        }

        public event EventHandler PasswordChanged;

        public string Password
        {
            get => _passwordBox.Password;
            set => _passwordBox.Password = value;
        }
    }
}
