using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using actgui.Helper;
using actgui.Kernel.Enumeration;
using actgui.Kernel.Extension;
using actgui.Kernel.Parameter;
using actgui.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace actgui.ViewModels
{
    /// <summary>
    /// One setting row, read from an ACT question, a WCTS spec entry or an extended IM entry. The
    /// rules are the inverse of what the exporters in ConfigConvertHelper write.
    /// </summary>
    public class SettingViewModel : ObservableRecipient
    {
        private bool _isSelected;

        private string _selectedOption;

        private string _newPassword;

        private string _keyFilePath;

        private ObservableCollection<BootPriorityViewModel> _bootPriorities;

        /// <summary>
        /// An ACT question: the options' "@prompt"s are listed and the option whose "#text" equals
        /// "@current" is selected; vector and base64 types keep "@current" itself.
        /// </summary>
        public SettingViewModel(string categoryString, int categoryOrdering, ActObject actObject)
        {
            this.CategoryString = categoryString;
            this.CategoryOrdering = categoryOrdering;
            this.Name = actObject.Name;
            this.Description = actObject.Description;
            this.OptionTypeString = actObject.OptionTypeString ?? string.Empty;
            this.Ordering = actObject.Ordering;
            this.SettingList = actObject.SettingList?.Select(x => x["@prompt"]?.ToString()).ToList() ?? new List<string>();
            var matchOption = actObject.SettingList?.FirstOrDefault(x => x["#text"]?.ToString() == actObject.SelectedOption);
            this._selectedOption = this.OptionType == OptionType.StringVector || this.OptionType == OptionType.UploadBase64 || matchOption == null
                ? actObject.SelectedOption
                : matchOption["@prompt"]?.ToString();
            this._isSelected = actObject.IsSelected;
        }

        /// <summary>
        /// A WCTS entry: its "available_settings" map is kept with its keys, and the values are
        /// listed.
        /// </summary>
        public SettingViewModel(WctsObject wctsObject)
        {
            this.CategoryString = wctsObject.CategoryString;
            this.Name = wctsObject.Name;
            this.Description = wctsObject.Description;
            this.OptionTypeString = wctsObject.OptionTypeString ?? string.Empty;
            this.SettingListWithKey = wctsObject.SettingList ?? new Dictionary<string, string>();
            this.SettingList = this.SettingListWithKey.Values.ToList();
            this._selectedOption = wctsObject.SelectedOption;
            this._isSelected = wctsObject.Selected;
        }

        public SettingViewModel(ImObject imObject)
        {
            this.CategoryString = imObject.CategoryString;
            this.Name = imObject.Name;
            this.Description = imObject.Description;
            this.OptionTypeString = string.Empty;
            this.SettingList = imObject.SettingList ?? new List<string>();
            this._selectedOption = imObject.SelectedOption;
            this._isSelected = imObject.IsSelected;
        }

        public string Name { get; }

        public string CategoryString { get; }

        public int CategoryOrdering { get; }

        public int Ordering { get; }

        public string Description { get; }

        public string OptionTypeString { get; }

        public List<string> SettingList { get; }

        public Dictionary<string, string> SettingListWithKey { get; }

        /// <summary>
        /// The type string without "_", matched ignoring case; anything else is General.
        /// </summary>
        public OptionType OptionType =>
            Enum.TryParse(this.OptionTypeString.Replace("_", ""), true, out OptionType optionType) ? optionType : OptionType.General;

        public Category Category => (this.CategoryString ?? string.Empty).ConvertCategoryStringToCategory();

        public bool IsSelected
        {
            get => this._isSelected;

            set => this.SetProperty(ref this._isSelected, value);
        }

        public string SelectedOption
        {
            get => this._selectedOption;

            set => this.SetProperty(ref this._selectedOption, value);
        }

        /// <summary>
        /// The new admin password typed in a BiosAdminPassword row; empty clears the password.
        /// </summary>
        public string NewPassword
        {
            get => this._newPassword;

            set
            {
                if (this.SetProperty(ref this._newPassword, value))
                {
                    this.OnPropertyChanged(nameof(this.PasswordStrength));
                }
            }
        }

        public double PasswordStrength => PasswordStrengthHelper.PasswordStrengthToProgress(this.NewPassword);

        /// <summary>
        /// The private key file of a Certificate row: set adds the key, empty revokes it.
        /// </summary>
        public string KeyFilePath
        {
            get => this._keyFilePath;

            set => this.SetProperty(ref this._keyFilePath, value);
        }

        /// <summary>
        /// The entries of a STRING_VECTOR value, each with its priority number, 1 being first.
        /// </summary>
        public ObservableCollection<BootPriorityViewModel> BootPriorities =>
            this._bootPriorities ??= this.CreateBootPriorities();

        public List<BootPrioritiesNumberViewModel> PriorityNumbers { get; } = new List<BootPrioritiesNumberViewModel>();

        /// <summary>
        /// Takes an image file as base64, or the default logo when imagePath is empty.
        /// </summary>
        public void SetBootLogo(string imagePath)
        {
            this.SelectedOption = string.IsNullOrEmpty(imagePath)
                ? AppParameter.BootLogoDefaultName
                : Convert.ToBase64String(File.ReadAllBytes(imagePath));
        }

        /// <summary>
        /// Gives the entry that held the new number the old number of the moved entry, then rebuilds
        /// the value in priority order.
        /// </summary>
        internal void ChangeBootPriority(BootPriorityViewModel moved, BootPrioritiesNumberViewModel oldNumber)
        {
            var other = this.BootPriorities.FirstOrDefault(x => x != moved && x.Priority.Equals(moved.Priority));
            other?.SetPriorityQuietly(oldNumber);
            this.SelectedOption = string.Join(",", this.BootPriorities.OrderBy(x => x.Priority.Number).Select(x => x.Name));
        }

        private ObservableCollection<BootPriorityViewModel> CreateBootPriorities()
        {
            var entries = (this.SelectedOption ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);
            this.PriorityNumbers.AddRange(entries.Select((x, i) => new BootPrioritiesNumberViewModel(i + 1)));
            return new ObservableCollection<BootPriorityViewModel>(
                entries.Select((x, i) => new BootPriorityViewModel(this, x, this.PriorityNumbers[i])));
        }
    }

    /// <summary>
    /// One entry of a boot priority list with the number chosen for it.
    /// </summary>
    public class BootPriorityViewModel : ObservableRecipient
    {
        private readonly SettingViewModel _owner;

        private BootPrioritiesNumberViewModel _priority;

        public BootPriorityViewModel(SettingViewModel owner, string name, BootPrioritiesNumberViewModel priority)
        {
            this._owner = owner;
            this.Name = name;
            this._priority = priority;
        }

        public string Name { get; }

        public List<BootPrioritiesNumberViewModel> PriorityNumbers => this._owner.PriorityNumbers;

        public BootPrioritiesNumberViewModel Priority
        {
            get => this._priority;

            set
            {
                var oldNumber = this._priority;
                if (value != null && this.SetProperty(ref this._priority, value))
                {
                    this._owner.ChangeBootPriority(this, oldNumber);
                }
            }
        }

        internal void SetPriorityQuietly(BootPrioritiesNumberViewModel number)
        {
            this._priority = number;
            this.OnPropertyChanged(nameof(this.Priority));
        }
    }
}
