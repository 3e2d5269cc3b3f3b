// Stand-in for the maker's licence library: a product licence, its state and its expiry.
using System;
using System.ComponentModel;

namespace IxdefenLicense
{
    public interface ILicense : INotifyPropertyChanged, IDisposable
    {
        LicenseState State { get; }
        ExpirationType ExpirationType { get; }
        DateTime? ExpirationDate { get; }
        bool HasBeenActivated { get; }
        int ActiveFeatures { get; }
        bool IsActive { get; }

        void Refresh();
    }

    public enum LicenseState
    {
        Missing,
        Active,
        Expired,
        Invalid,
    }

    public enum ExpirationType
    {
        None,
        Time,
    }
}
