using System.Windows;
using actgui.UI.Controls;
using actgui.ViewModels;
using Microsoft.Win32;

namespace actgui.Views;

/// <summary>
/// Interaction logic for MainPage.xaml: the file dialogs, whose paths go to MainViewModel.
/// </summary>
public partial class MainPage
{
    private const string JsonFilter = "JSON files (*.json)|*.json";

    private readonly MainViewModel _viewModel = ViewModelLocatorHelper.GetViewModelLocator().MainViewModel;

    public MainPage()
    {
        this.InitializeComponent();
        this.DataContext = this._viewModel;
        this._viewModel.CloseRequested += (sender, e) => Application.Current.MainWindow?.Close();
        this.Loaded += async (sender, e) => await this._viewModel.InitializeAsync();
    }

    private void ImportButton_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFileDialog { Filter = JsonFilter, Multiselect = true };
        if (dialog.ShowDialog() == true)
        {
            this._viewModel.Import(dialog.FileNames);
        }
    }

    private void ExportButton_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new SaveFileDialog { Filter = "IM (*.json)|*.json|Extended IM (*.json)|*.json|ACT (*.json)|*.json" };
        if (dialog.ShowDialog() == true)
        {
            this._viewModel.ExportFile(dialog.FileName, dialog.FilterIndex);
        }
    }

    private void ExportPackageButton_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new SaveFileDialog { Filter = "Package (*.zip)|*.zip" };
        if (dialog.ShowDialog() == true)
        {
            this._viewModel.ExportPackage(dialog.FileName);
        }
    }

    private void BootLogoButton_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFileDialog { Filter = "Images (*.bmp;*.jpg;*.png)|*.bmp;*.jpg;*.jpeg;*.png" };
        if (dialog.ShowDialog() == true)
        {
            GetSetting(sender).SetBootLogo(dialog.FileName);
        }
    }

    private void BootLogoDefaultButton_Click(object sender, RoutedEventArgs e)
    {
        GetSetting(sender).SetBootLogo(null);
    }

    private void KeyFileButton_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFileDialog { Filter = "Private key (*.pem;*.key)|*.pem;*.key|All files (*.*)|*.*" };
        if (dialog.ShowDialog() == true)
        {
            GetSetting(sender).KeyFilePath = dialog.FileName;
        }
    }

    /// <summary>
    /// A row's box is built anew on scrolling, filtering and navigation: it shows what the row holds.
    /// </summary>
    private void NewPasswordInput_Loaded(object sender, RoutedEventArgs e)
    {
        ((PasswordInputControl)sender).Password = GetSetting(sender).NewPassword;
    }

    private void NewPasswordInput_PasswordChanged(object sender, System.EventArgs e)
    {
        GetSetting(sender).NewPassword = ((PasswordInputControl)sender).Password;
    }

    private static SettingViewModel GetSetting(object sender)
    {
        return (SettingViewModel)((FrameworkElement)sender).DataContext;
    }
}
