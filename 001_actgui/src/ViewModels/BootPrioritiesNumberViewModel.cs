/*
 * Holds one selectable number for a boot-priorities list and raises change notifications so bound
 * views update. Equality and hashing use only Number, so two instances with the same number are
 * treated as the same item whatever their IsSelected state.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace actgui.ViewModels
{
    public class BootPrioritiesNumberViewModel : ObservableRecipient
    {
        private bool _isSelected;

        private int _number;

        public BootPrioritiesNumberViewModel(int number)
        {
            this.Number = number;
        }

        public int Number
        {
            get => this._number;

            // SetProperty stores the value and raises PropertyChanged only when it differs from
            // the current one.
            set => this.SetProperty(ref this._number, value);
        }

        public bool IsSelected
        {
            get => this._isSelected;

            set => this.SetProperty(ref this._isSelected, value);
        }

        public override string ToString()
        {
            return Number.ToString();
        }

        /// <summary>
        /// Instances with the same Number are equal even if IsSelected differs. Any other type
        /// falls back to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is BootPrioritiesNumberViewModel that)
            {
                return this.Number == that.Number;
            }
            else
            {
                return base.Equals(obj);
            }
        }

        /// <summary>
        /// Matches Equals by hashing only Number, so equal items always share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Number.GetHashCode();
        }
    }
}
