/*
 * A static, process-wide registry that maps each interface or class to a lazily created single
 * instance. Start fills a new container with factories and publishes it. After that,
 * ResolveInstance from any class returns the same object for a type on every call. Stop saves the
 * profiles and the HostInformation settings, then raises OnDispose to the subscribers. The code
 * depends on this order: Start before any resolve, and Stop only at exit.
 */
using System;
using System.Collections.Concurrent;
using DraroNex.Interfaces.Models;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;
using DraroNex.Models;
using DraroNex.ViewModels;
using DraroNex.Views;

namespace DraroNex.Helper
{
    /// <summary>
    /// Holds one shared instance of each of the program's classes, created on first resolve from
    /// the factory that Start registers, so no view type is loaded before its view is asked for.
    /// </summary>
    public class MelretroAppContainer : IDisposable
    {
        public delegate void DisposeHandler();

        /// <summary>
        /// Raised when the program ends and the container is disposed.
        /// </summary>
        public event DisposeHandler OnDispose;

        /// <summary>
        /// Null until Start runs; while it is null, ResolveInstance returns null for every type.
        /// </summary>
        private static MelretroAppContainer _current;
        /// <summary>
        /// Each entry is a Lazy, so a factory runs once, on first Value. Two threads resolving the
        /// same type together, as App does from a pool thread, get one shared instance.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Lazy<object>> _instances = new ConcurrentDictionary<Type, Lazy<object>>();

        /// <summary>
        /// Registers the program's classes in a new container, which every later resolve uses.
        /// </summary>
        public static void Start()
        {
            var container = new MelretroAppContainer();
            // Registers the container itself, so other classes can resolve it and subscribe to
            // OnDispose.
            container.Register(typeof(MelretroAppContainer), () => container);
            container.Register(typeof(TracerX.Logger), () => new TracerX.Logger());
            // LoadData returns null for a missing or unreadable file, and then default settings
            // are used.
            container.Register(typeof(HostInformation), () => Utility.LoadData<HostInformation>(IOHelper.HostInformationPath) ?? new HostInformation());
            container.Register(typeof(IConnectToServerModel), () => new ConnectToServerModel());
            container.Register(typeof(IDashboardModel), () => new DashboardModel());
            container.Register(typeof(ISelectExportFormatModel), () => new SelectExportFormatModel());
            container.Register(typeof(INotificationRoutine), () => new NotificationRoutine());
            container.Register(typeof(IMainWindowViewModel), () => new MainWindowViewModel());
            container.Register(typeof(IDashboardViewModel), () => new DashboardViewModel());
            container.Register(typeof(IBrowseServersViewModel), () => new BrowseServersViewModel());
            container.Register(typeof(IOpenProfileViewModel), () => new OpenProfileViewModel());
            container.Register(typeof(ISaveNewProfileViewModel), () => new SaveNewProfileViewModel());
            container.Register(typeof(IDeleteProfileViewModel), () => new DeleteProfileViewModel());
            container.Register(typeof(ISelectExportFormatViewModel), () => new SelectExportFormatViewModel());
            container.Register(typeof(IMelretroMessageBoxViewModel), () => new MelretroMessageBoxViewModel());
            container.Register(typeof(LevelUpViewModel), () => new LevelUpViewModel());
            container.Register(typeof(ResourcesViewModel), () => new ResourcesViewModel());
            container.Register(typeof(MoreFreeToolsViewModel), () => new MoreFreeToolsViewModel());
            container.Register(typeof(IMainWindowView), () => new MainWindow());
            container.Register(typeof(IMelretroMessageBox), () => new MelretroMessageBox());
            container.Register(typeof(IConnectToServerViewModel), () => new ConnectToServerViewModel());
            container.Register(typeof(IDashboardView), () => new DashboardView());
            container.Register(typeof(IConnectToServer), () => new ConnectToServer());
            container.Register(typeof(IBrowseServers), () => new BrowseServers());
            container.Register(typeof(ISelectExportFormat), () => new SelectExportFormat());
            container.Register(typeof(ILevelUpView), () => new LevelUpView());
            container.Register(typeof(IResourcesView), () => new ResourcesView());
            container.Register(typeof(IMoreFreeToolsView), () => new MoreFreeToolsView());
            container.Register(typeof(IConfigureSearchViewModel), () => new ConfigureSearchViewModel());
            container.Register(typeof(IConfigureSearch), () => new ConfigureSearch());
            container.Register(typeof(IOpenProfile), () => new OpenProfile());
            container.Register(typeof(ISaveNewProfile), () => new SaveNewProfile());
            container.Register(typeof(IDeleteProfile), () => new DeleteProfile());
            // Published only after every registration. A second Start would replace the container,
            // and instances created by the old one would not carry over.
            _current = container;
        }

        /// <summary>
        /// Saves the profiles and the settings, then disposes the container, which raises OnDispose.
        /// </summary>
        public static void Stop()
        {
            // Covers an exit before Start, such as the second-instance shutdown in App.
            if (_current == null)
                return;
            MelretroProfileOperations.SaveMasterProfile();
            // Resolving here creates the default HostInformation if nothing used it yet, so the
            // settings file is written in every case.
            Utility.SaveData(IOHelper.HostInformationPath, ResolveInstance(typeof(HostInformation)) as HostInformation);
            // Dispose only raises OnDispose; _current stays set, so resolves still work
            // afterwards.
            _current.Dispose();
        }

        /// <summary>
        /// The shared instance of a registered type, or null for a type that is not registered.
        /// </summary>
        public static object ResolveInstance(Type type)
        {
            Lazy<object> instance = null;
            // The first Value on an entry runs its factory. A factory that throws makes every
            // later resolve of that type throw the same exception, because Lazy caches it.
            return _current != null && _current._instances.TryGetValue(type, out instance) ? instance.Value : null;
        }

        private void Register(Type type, Func<object> factory)
        {
            // The indexer overwrites, so registering a type twice keeps the later factory.
            _instances[type] = new Lazy<object>(factory);
        }

        public void Dispose()
        {
            // Raises OnDispose only when someone subscribed; with no subscribers nothing happens.
            OnDispose?.Invoke();
        }
    }
}
