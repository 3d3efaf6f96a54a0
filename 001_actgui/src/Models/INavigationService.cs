/*
 * Navigation contract: callers navigate to a page URI under a given culture, optionally passing a
 * parameter. Subscribers to PageChange receive the new PageType, which CurrentPage also exposes.
 */
using System;
using System.Globalization;
using actgui.Kernel.Enumeration;

namespace actgui.Models {
    public interface INavigationService {
        event PageChangeHandler PageChange;

        PageType CurrentPage { get; }

        void NavigateTo(Uri navigateTargetUri, CultureInfo cultureInfo);

        void NavigateTo(Uri navigateTargetUri, CultureInfo cultureInfo, object parameter);
    }

    public delegate void PageChangeHandler(PageType currentPage);
}
