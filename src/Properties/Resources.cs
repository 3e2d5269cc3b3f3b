using System.Resources;

namespace MainApp.Properties
{
    /// <summary>
    /// The strings of Resources.resx.
    /// </summary>
    static class Resources
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager("MainApp.Properties.Resources", typeof(Resources).Assembly);
    }
}
