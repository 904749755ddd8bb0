/*
 * Starts the program in a fixed order, since each step relies on the one before it. A second
 * launch hands control to the first instance and stops. Otherwise the container is started first,
 * because every resolve returns null until then. Next the profiles are loaded, the user settles
 * any unreadable ones, and the main window is shown. Some view models are then created ahead of
 * need, and the last connection is reopened when auto-connect is on. On exit, the container's Stop
 * saves the profiles and the settings before WPF shuts down.
 */
using System.Threading.Tasks;
using System.Windows;
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;
using DraroNex.Models;
using DraroNex.ViewModels;

namespace DraroNex
{
    /// <summary>
    /// Starts the program: one instance per user, the container, the profiles, the main window, the
    /// notification checks and the auto-connect; saves profiles and settings on exit.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // A false result means another instance already runs; this one exits before the
            // container exists, so the Stop in OnExit returns at once.
            if (!SingleInstance.Start())
            {
                SingleInstance.ShowFirstInstance();
                Shutdown();
                return;
            }

            // Must run before any ResolveInstance call below, which would otherwise return null
            // and fail on the casts.
            MelretroAppContainer.Start();
            MelretroProfileOperations.LoadMasterProfile();
            if (MelretroProfileOperations.HasInvalidProfile)
            {
                var messageBox = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;
                string message = string.Format("These profiles could not be loaded: {0}. Delete them?", string.Join(", ", MelretroProfileOperations.InvalidProfiles));
                // A true answer from the Delete/Ignore box removes the unreadable profiles; any
                // other answer keeps them out of this session only.
                if (messageBox.ShowWindow(message, MelretroMessageBoxIcon.Warning, MelretroMessageBoxButtonCaption.DeleteIgnore))
                    MelretroProfileOperations.RemoveInvalidProfiles();
                else
                    MelretroProfileOperations.IgnoreInvalidProfiles();
            }

            var mainWindow = MelretroAppContainer.ResolveInstance(typeof(IMainWindowView)) as IMainWindowView;
            // Setting MainWindow makes this the window WPF treats as the program's main one.
            MainWindow = mainWindow as Window;
            mainWindow.ShowWindow();
            // Subscribes to the dashboard model's export before the first export is asked for.
            MelretroAppContainer.ResolveInstance(typeof(ISelectExportFormatViewModel));
            // These three are created on a pool thread so the window shows without waiting. The
            // container's Lazy entries make a resolve from the UI thread during this time get the
            // same instance.
            Task.Run(() =>
            {
                MelretroAppContainer.ResolveInstance(typeof(LevelUpViewModel));
                MelretroAppContainer.ResolveInstance(typeof(ResourcesViewModel));
                MelretroAppContainer.ResolveInstance(typeof(MoreFreeToolsViewModel));
            });

            var hostInformation = MelretroAppContainer.ResolveInstance(typeof(HostInformation)) as HostInformation;
            // IsAutoConnected comes from the saved settings file, or is false for a new
            // HostInformation.
            if (hostInformation.IsAutoConnected)
            {
                (MelretroAppContainer.ResolveInstance(typeof(IConnectToServerViewModel)) as IConnectToServerViewModel).ReConnect();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Stop saves before base.OnExit runs; it does nothing when startup ended at the
            // single-instance check.
            MelretroAppContainer.Stop();
            base.OnExit(e);
        }
    }
}
