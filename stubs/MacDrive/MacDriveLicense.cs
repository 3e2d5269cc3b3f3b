// Stand-in for the maker's licence store. There is no store here: TryOpen gives a missing licence,
// which nothing in the program changes. Only a test's own calls set its properties.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IxdefenLicense;

namespace MacDrive
{
    public sealed class MacDriveLicense : ILicense
    {
        LicenseState _state = LicenseState.Missing;
        ExpirationType _expirationType;
        DateTime? _expirationDate;
        bool _hasBeenActivated;
        int _activeFeatures;

        MacDriveLicense()
        {
        }

        public static MacDriveLicense TryOpen()
        {
            return new MacDriveLicense();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public LicenseState State {
            get => _state;
            set {
                Set(ref _state, value);
                OnPropertyChanged(nameof(IsActive));
            }
        }

        public ExpirationType ExpirationType { get => _expirationType; set => Set(ref _expirationType, value); }
        public DateTime? ExpirationDate { get => _expirationDate; set => Set(ref _expirationDate, value); }
        public bool HasBeenActivated { get => _hasBeenActivated; set => Set(ref _hasBeenActivated, value); }
        public int ActiveFeatures { get => _activeFeatures; set => Set(ref _activeFeatures, value); }
        public bool IsActive => State == LicenseState.Active;

        /// <summary>
        /// There is no store to read again.
        /// </summary>
        public void Refresh()
        {
        }

        public void Dispose()
        {
        }

        void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
