namespace MainApp.Modules.MountSelector.ViewModels
{
    /// <summary>
    /// The mount wizard's error page: why mounting failed.
    /// </summary>
    class ErrorViewModel
    {
        public ErrorViewModel(string message)
        {
            this.Message = message;
        }

        public string Message { get; }
    }
}
