// Replacement for the maker's WpfUILib library: the message a dialog shows and the answer it hands back.
using System.Collections.Generic;

namespace WpfUILib.UI.Service.Dialog
{
    /// <summary>
    /// Sent through the messenger; the receiver shows the dialog modally, so the answer is in
    /// the message when Send returns.
    /// </summary>
    public class DialogMessage
    {
        public DialogMessage(string title, string content, IEnumerable<string> items = null)
        {
            Title = title;
            Content = content;
            Items = items;
        }

        public string Title { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Lines for dialogs that show a list.
        /// </summary>
        public IEnumerable<string> Items { get; set; }

        /// <summary>
        /// True when the dialog was confirmed.
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// What the user typed, such as a password.
        /// </summary>
        public string Input { get; set; }

        /// <summary>
        /// Index of the option chosen in dialogs that offer a choice.
        /// </summary>
        public int Option { get; set; }
    }
}
