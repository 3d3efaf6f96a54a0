/*
 * Handles the settings page's buttons. Going back sends the shared navigation service to the main
 * page. Two buttons open web pages through the shell's default handler. The license link opens a
 * license text file next to the assembly with its associated application. Each license launch
 * outcome, whether success, missing file, failed start or exception, is written to the class
 * logger rather than shown to the user.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using actgui.Kernel.Parameter;
using actgui.ViewModels;
using NLog;

namespace actgui.Views;

/// <summary>
/// Interaction logic for SettingsPage.xaml.
/// </summary>
public partial class SettingsPage
{
    /// <summary>
    /// Static fields, so every page instance shares one locator and one navigation service,
    /// resolved once for the type.
    /// </summary>
    private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
    private static readonly Models.INavigationService _navigationService = _viewModelLocator.NavigationService;

    private ILogger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// The path is built once per instance from the assembly location, so the file must sit beside
    /// the executable.
    /// </summary>
    private readonly string _licenseFile = Path.Combine(AppParameter.AssemblyPath, "LICENSE.txt");

    public SettingsPage()
    {
        this.InitializeComponent();
    }

    private void PreviousPageButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // Navigation passes a fresh CultureInfo built from the current culture's name.
        _navigationService.NavigateTo(new Uri("Views/MainPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
    }

    private void PrivacyButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // UseShellExecute must be true, because a URL cannot be launched as an executable and only
        // the shell can hand it to the default browser.
        Process.Start(new ProcessStartInfo
        {
            FileName = "https://www.vendor.example/terms_of_use_notice_privacy_policy/privacy_policy/",
            UseShellExecute = true,
        });
    }

    private void Button_Click_LicenseHyperlinkText(object sender, System.Windows.RoutedEventArgs e)
    {
        this.OpenLicenseFileWithDefaultApplication();
    }

    private void TosButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        Process.Start(new ProcessStartInfo
        {
            FileName = "https://www.vendor.example/terms_of_use_notice_privacy_policy/official-site/",
            UseShellExecute = true,
        });
    }

    private void OpenLicenseFileWithDefaultApplication()
    {
        try
        {
            // When the file is missing, the method logs an error instead of attempting a launch.
            if (File.Exists(this._licenseFile))
            {
                // The using block only disposes the Process object. The opened application keeps
                // running.
                using var myProc = new Process
                {
                    StartInfo = new ProcessStartInfo(this._licenseFile)
                    {
                        UseShellExecute = true,
                    },
                };

                // Start returns false when no new process was started, and that case is logged as
                // a failure.
                if (myProc.Start())
                {
                    this._logger.Debug("[DefaultLaunch] Open file: " + this._licenseFile + " with associated application succeeded.");
                }
                else
                {
                    this._logger.Error("[DefaultLaunch] Failed to open file: " + this._licenseFile + " with associated application.");
                }
            }
            else
            {
                this._logger.Error("[DefaultLaunch] File: " + this._licenseFile + " does not exist!");
            }
        }
        catch (Exception ex)
        {
            // Any launch exception, such as having no associated application, is only logged, so
            // it never escapes the click handler.
            this._logger.Error("[DefaultLaunch] Exception occurred with message: " + ex.Message);
        }
    }
}
