using System.Configuration;

namespace MainApp.Properties
{
    /// <summary>
    /// The user's settings, saved per user by the .NET settings provider.
    /// </summary>
    sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings) Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool IsFirstRun
        {
            get { return (bool) this[nameof(IsFirstRun)]; }
            set { this[nameof(IsFirstRun)] = value; }
        }
    }
}
