using actgui.Managers;
using actgui.Models;
using actgui.Models.Interfaces;
using CCSharpUtils.Infrastructure;
using CommunityToolkit.Mvvm.Messaging;

namespace actgui.ViewModels
{
    /// <summary>
    /// Creates the program's services and view models once and hands them to the pages.
    /// </summary>
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            this.NavigationService = new FrameNavigationService();
            this.DialogService = new MessengerDialogService(WeakReferenceMessenger.Default);
            this.MachineInfo = new MachineInfoModel(new Infrastructure(), new ActFunctionManager());
            this.MainViewModel = new MainViewModel(this.MachineInfo, this.DialogService, this.NavigationService);
        }

        public INavigationService NavigationService { get; }

        public IDialogService DialogService { get; }

        public IMachineInfo MachineInfo { get; }

        public MainViewModel MainViewModel { get; }
    }

    public static class ViewModelLocatorHelper
    {
        private static ViewModelLocator _viewModelLocator;

        /// <summary>
        /// The one locator of the program, created on first use.
        /// </summary>
        public static ViewModelLocator GetViewModelLocator()
        {
            return _viewModelLocator ??= new ViewModelLocator();
        }
    }
}
