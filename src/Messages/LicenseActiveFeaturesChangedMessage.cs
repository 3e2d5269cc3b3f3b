namespace MainApp.Messages
{
    /// <summary>
    /// The licence's active features have changed. It carries nothing, so one instance serves.
    /// </summary>
    class LicenseActiveFeaturesChangedMessage
    {
        public static LicenseActiveFeaturesChangedMessage Instance { get; } = new LicenseActiveFeaturesChangedMessage();
    }
}
