namespace MainApp.Messages
{
    /// <summary>
    /// The licence's state, expiry or activation has changed. It carries nothing, so one instance serves.
    /// </summary>
    class LicenseStateChangedMessage
    {
        public static LicenseStateChangedMessage Instance { get; } = new LicenseStateChangedMessage();
    }
}
