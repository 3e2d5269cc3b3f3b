/*
 * Builds the Caliburn.Micro container in a fixed order: core services first, then each type of
 * this assembly marked SingletonAttribute or PerRequestAttribute, then the IoC hooks. Once all
 * registration is done, only the singletons that implement IBackgroundService are started, and the
 * main window's view model is resolved last.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using Caliburn.Micro;
using MainApp.ViewModels;
using RocketApp;
using RocketApp.Attributes;
using StorageInfo;

namespace MainApp
{
    /// <summary>
    /// The start: registers the services and view models, starts the background services and opens
    /// the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Set first, because Caliburn.Micro's UI-thread helpers read PlatformProvider.Current.
            PlatformProvider.Current = new XamlPlatformProvider();

            var container = new SimpleContainer();
            container.Singleton<IEventAggregator, EventAggregator>();
            container.Singleton<IWindowManager, WindowManager>();
            container.Instance<IStorageInfoService>(new StorageInfoService());
            var types = typeof(App).Assembly.GetTypes();
            // Inherit is false, so a subclass of a marked type is not registered unless it is
            // marked itself.
            var singletons = types.Where(type => type.IsDefined(typeof(SingletonAttribute), false)).ToList();
            foreach (var type in singletons)
            {
                container.RegisterSingleton(type, null, type);
            }
            foreach (var type in types)
            {
                // This runs over all types, so a type carrying both attributes is registered both
                // ways.
                if (type.GetCustomAttribute<PerRequestAttribute>(false) is PerRequestAttribute perRequest)
                {
                    container.RegisterPerRequest(type, perRequest.Key, type);
                }
            }
            IoC.GetInstance = container.GetInstance;
            IoC.GetAllInstances = type => container.GetAllInstances(type, null);
            IoC.BuildUp = container.BuildUp;

            foreach (var type in singletons.Where(typeof(IBackgroundService).IsAssignableFrom))
            {
                ((IBackgroundService)container.GetInstance(type, null)).Start();
            }

            container.GetInstance<IWindowManager>().ShowWindowAsync(container.GetInstance<MainWindowViewModel>());
        }
    }
}
