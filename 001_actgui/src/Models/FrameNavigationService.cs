/*
 * Navigates the main window's RootFrame to page URIs and keeps CurrentPage in step with each
 * target. Every change of CurrentPage raises both a property change notification and the
 * PageChange event. Each navigation first clears the frame's back history, then sets right-to-left
 * flow for Hebrew and Arabic cultures and left-to-right for all others.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using actgui.Kernel.Enumeration;
using actgui.Models.Interfaces;
using System.Windows.Navigation;
using NLog;
using CommunityToolkit.Mvvm.ComponentModel;

namespace actgui.Models
{
    public class FrameNavigationService : ObservableObject, INavigationService
    {
        private readonly static ILogger _logger = LogManager.GetCurrentClassLogger();

        public event PageChangeHandler PageChange;

        private PageType _currentPage;

        public PageType CurrentPage
        {
            get
            {
                return _currentPage;
            }
            // The setter is private, so only NavigateTo changes the page. Listeners hear the
            // property change first, then PageChange, which fires only when at least one handler
            // is attached.
            private set
            {
                _currentPage = value;
                OnPropertyChanged(nameof(this.CurrentPage));
                if (PageChange != null)
                {
                    PageChange.Invoke(_currentPage);
                }
            }
        }

        public void NavigateTo(Uri navigateTargetUri, CultureInfo cultureInfo)
        {
            this.NavigateTo(navigateTargetUri, cultureInfo, null);
        }

        /// <summary>
        /// A null URI re-navigates to the frame's current source, which reapplies flow direction
        /// for a new culture. CurrentPage is set before Navigate is called, so listeners see the
        /// new page type before the page loads.
        /// </summary>
        public void NavigateTo(Uri navigateTargetUri, CultureInfo cultureInfo, object parameter)
        {
            Frame frame = ((MainWindow)Application.Current.MainWindow).RootFrame;
            if (navigateTargetUri == null)
            {
                navigateTargetUri = frame.CurrentSource;
            }
            ClearHistory(frame);
            frame.FlowDirection = (cultureInfo.TwoLetterISOLanguageName.Equals("he", StringComparison.OrdinalIgnoreCase)
                                || cultureInfo.TwoLetterISOLanguageName.Equals("ar", StringComparison.OrdinalIgnoreCase))
                                ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            if (frame != null)
            {
                CurrentPage = PageUriToPageType(navigateTargetUri);
                frame.Navigate(navigateTargetUri, parameter);
            }
        }

        private void ClearHistory(Frame frame)
        {
            // RemoveBackEntry is called until it returns null, emptying the back stack; forward
            // entries are left in place.
            if (!frame.CanGoBack && !frame.CanGoForward) return;
            JournalEntry entry = frame.RemoveBackEntry();
            while (entry != null)
                entry = frame.RemoveBackEntry();
        }

        /// <summary>
        /// Parses the last URI segment, without its extension, as a case-sensitive PageType name;
        /// for example, a URI ending in /Views/Home.xaml is tried as Home. On failure the error is
        /// logged and default(PageType) is returned.
        /// </summary>
        private PageType PageUriToPageType(Uri uri)
        {
            PageType pageType;
            if (!Enum.TryParse(Path.GetFileNameWithoutExtension(uri.ToString().Split('/').Last()), out pageType))
            {
                _logger.Error("[PageUriToPageType Failed to translate page Uri to PageType");
            }
            return pageType;
        }
    }
}
