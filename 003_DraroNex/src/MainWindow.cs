/*
 * Shell window that shows one of four tab views in a shared grid, highlights the matching tab
 * button and clears that tab's notification flag on the view model. The constructor builds the
 * XAML tree and wires title-bar dragging and a message hook. It then resolves the views, view
 * model and logger from MelretroAppContainer and opens the Dashboard tab. ChangeWindowState
 * toggles maximize and restore after double-clicks on title elements or calls from the view.
 * Window_SizeChanged keeps the state, the tooltip and the view model's button image in step with
 * the actual size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DraroNex.Helper;
using DraroNex.Interfaces.Views;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Models;
using System.Windows.Interop;

namespace DraroNex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IMainWindowView
    {
        #region Declarations
        /// <summary>
        /// InitSpecificData fills these fields from the container. Every ShowTab call dereferences
        /// the four view fields, so they must resolve before any tab is shown.
        /// </summary>
        IMainWindowViewModel _mainWindowViewModel = null;
        TracerX.Logger _log = null;
        IDashboardView _dashboardView = null;
        ILevelUpView _levelUpView = null;
        IResourcesView _resourcesView = null;
        IMoreFreeToolsView _moreFreeToolsView = null;        
        #endregion

        /// <summary>
        /// Default Constructor
        /// </summary>
        public MainWindow()
        {
            // This must run first, because the lines below and InitSpecificData use named elements
            // such as melretroTitle and the tab buttons, which exist only after it.
            InitializeComponent();
            melretroTitle.MouseLeftButtonDown += (object sender, MouseButtonEventArgs args) => { this.DragMove(); };            
            // The hook is added on SourceInitialized because the native window handle does not
            // exist before then. After that, WndProc sees each Win32 message sent to the window.
            SourceInitialized += (sender, args) => HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
            // Caps the height at the primary screen's maximized height, so the height test in
            // Window_SizeChanged can be met only by reaching this limit exactly.
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            InitSpecificData();                        
        }
        /// <summary>
        /// Shows hte selected Tab.
        /// </summary>
        /// <param name="maintab"></param>
        public void ShowTab(MainTabs maintab)
        {
            // The order is reset, then highlight and show, then clear the notification.
            // SetDefaultState restyles every button, including the one about to be selected, so it
            // has to come first.
            try
            {
                Style styleWithImage = SetDefaultState(); 
                ActivateContentControl(maintab, styleWithImage);        
                NotifyToOffNotificationSymbol(maintab);
            }
            catch (Exception ex)
            {
                // Failures are logged rather than rethrown. A failure after the reset can leave
                // every button in its default style and every view hidden.
                _log.Error(string.Format("Failed to Show Tab. {0}", ex.Message), ex.StackTrace);
            }
        }

        private void ActivateContentControl(MainTabs maintab, Style styleWithImage)
        {
            // The shared HostInformation gets a flag set to true when LevelUp, Resources or
            // MoreFreeTools is shown. Nothing here resets these flags, and the Dashboard branch
            // does not touch them.
            var hostInfo = MelretroAppContainer.ResolveInstance(typeof(HostInformation)) as HostInformation;
            switch (maintab)
            {
                case MainTabs.Dashboard:
                    btnDashboard.Style = styleWithImage;
                    _dashboardView.MakeVisible = true;

                    // Clearing before adding keeps a single view in the grid, so a tab switch
                    // swaps views rather than stacking them.
                    UserControlGrid.Children.Clear();
                    UserControlGrid.Children.Add(_dashboardView as UserControl);
                    break;
                case MainTabs.LevelUp:
                    btnLevelUp.Style = styleWithImage;
                    _levelUpView.MakeVisible = true;
                    UserControlGrid.Children.Clear();
                    hostInfo.IsLevelUpClicked = true;
                    UserControlGrid.Children.Add(_levelUpView as UserControl);
                    break;
                case MainTabs.Resources:
                    btnResources.Style = styleWithImage;
                    _resourcesView.MakeVisible = true;

                    UserControlGrid.Children.Clear();
                    hostInfo.IsResourceesClicked = true;
                    UserControlGrid.Children.Add(_resourcesView as UserControl);
                    break;
                case MainTabs.MoreFreeTools:
                    btnMoreFreeTools.Style = styleWithImage;
                    _moreFreeToolsView.MakeVisible = true;
                    UserControlGrid.Children.Clear();
                    hostInfo.IsMoreFreeToolsClicked = true;
                    UserControlGrid.Children.Add(_moreFreeToolsView as UserControl);
                    break;
                // An unrecognised tab leaves the previous view in the grid, but SetDefaultState
                // has already unhighlighted all buttons and hidden all views.
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the Window.
        /// </summary>
        public void ShowWindow()
        {
            this.Show();
        }

        /// <summary>
        /// Minimizes the window.
        /// </summary>
        public void MinimizeWindow()
        {
            WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// Maximizes the window.
        /// </summary>
        /// <param name="isRestore">If window is maximized then isRetore is false, otherwise true</param>
        /// <returns>Max rest button image to be shown.</returns>
        public string MaximizeWindow(bool isRestore)
        {
           // Toggles the state and returns the button image for the new state. For example, going
           // from Normal to Maximized returns the restore icon path.
           return ChangeWindowState();            
        }

        public void ExitWindow()
        {
            this.Close();
        }
        #region Implementation
        private void InitSpecificData()
        {
            // Views are resolved before the ShowTab call below because SetDefaultState
            // dereferences them. _log is resolved first as well, so a failure in the first tab
            // switch can be logged.
            _dashboardView = MelretroAppContainer.ResolveInstance(typeof(IDashboardView)) as IDashboardView;
            _levelUpView = MelretroAppContainer.ResolveInstance(typeof(ILevelUpView)) as ILevelUpView;
            _resourcesView = MelretroAppContainer.ResolveInstance(typeof(IResourcesView)) as IResourcesView;
            _moreFreeToolsView = MelretroAppContainer.ResolveInstance(typeof(IMoreFreeToolsView)) as IMoreFreeToolsView;
            _mainWindowViewModel = MelretroAppContainer.ResolveInstance(typeof(IMainWindowViewModel)) as IMainWindowViewModel;
            _log = MelretroAppContainer.ResolveInstance(typeof(TracerX.Logger)) as TracerX.Logger;
            // Without a view model the window has no DataContext, but the first ShowTab still
            // works, because Dashboard has no notification flag to clear.
            if (_mainWindowViewModel != null)
            {
                this.DataContext = _mainWindowViewModel;
            }
            
            //set default layout
            ShowTab(MainTabs.Dashboard);

            Closed += (object sender, EventArgs e) =>
            {
                this.Close();
            };                        
        }   
        
        private Style SetDefaultState()
        {
            // FindResource throws when a key is missing, so both button styles must be defined in
            // reachable resources.
            Style styleWithImage = FindResource("WindowButtonStyleWithImage") as Style;
            Style defaultStyle = FindResource("WindowButtonStyle") as Style;
            btnDashboard.Style = defaultStyle;
            btnLevelUp.Style = defaultStyle;
            btnResources.Style = defaultStyle;
            btnMoreFreeTools.Style = defaultStyle;
            _dashboardView.MakeVisible = false;
            _levelUpView.MakeVisible = false;
            _resourcesView.MakeVisible = false;
            _moreFreeToolsView.MakeVisible = false;
            return styleWithImage;
        }
        
        private void NotifyToOffNotificationSymbol(MainTabs maintab)
        {
            // Dashboard falls through to the default branch, so showing it never reads the view
            // model.
            switch (maintab)
            {
                case MainTabs.LevelUp:
                    // False is written only when the flag is set, so a flag that is already clear
                    // is not assigned again.
                    if (_mainWindowViewModel.LevelUpNotification)
                    {
                        _mainWindowViewModel.LevelUpNotification = false;
                    }
                    break;
                case MainTabs.MoreFreeTools:
                    if (_mainWindowViewModel.MoreFreeToolsNotification)
                    {
                        _mainWindowViewModel.MoreFreeToolsNotification = false;
                    }
                    break;
                case MainTabs.Resources:
                    if (_mainWindowViewModel.ResourcesNotification)
                    {
                        _mainWindowViewModel.ResourcesNotification = false;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: with a maximized height of 1040 and a full width of 1920, a size of 1920 by
            // 1040 maximizes the window and shows the restore icon. A width of 1919, or any
            // smaller height, sets Normal with the maximize icon.
            if ((e.NewSize.Height >= SystemParameters.MaximizedPrimaryScreenHeight) && e.NewSize.Width >= SystemParameters.FullPrimaryScreenWidth)
            {
                WindowState = WindowState.Maximized;
                _mainWindowViewModel.MaxButtonImagePath = "../Assets/Restore-Icon-Orange.png";
                maxRestBtn.ToolTip = "Restore";
            }
            else
            {
                WindowState = WindowState.Normal;
                maxRestBtn.ToolTip = "Maximize";
                _mainWindowViewModel.MaxButtonImagePath = "../Assets/Maximize-Melretro.png";
            }
        }

        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click whose direct target is one of the named title elements toggles
            // the state. The test compares the exact runtime type name, so a subclass with the
            // same element name would not match.
            if ((e.MouseDevice.Target != null) && (e.MouseDevice.Target.GetType().Name == "Border") && ((e.MouseDevice.Target as Border).Name == "appBorder"))
            {
                ChangeWindowState();
            }
            else if ((e.MouseDevice.Target != null) && (e.MouseDevice.Target.GetType().Name == "Grid") && ((e.MouseDevice.Target as Grid).Name == "melretroTitle"))
            {
                ChangeWindowState();
            }
            else if ((e.MouseDevice.Target != null) && (e.MouseDevice.Target.GetType().Name == "Image") && ((e.MouseDevice.Target as Image).Name == "melretroImage"))
            {
                ChangeWindowState();
            }
            else if ((e.MouseDevice.Target != null) && (e.MouseDevice.Target.GetType().Name == "TextBlock") && (((e.MouseDevice.Target as TextBlock).Name == "melretroText1") || ((e.MouseDevice.Target as TextBlock).Name == "melretroText2")))
            {
                ChangeWindowState();
            }
            else if ((e.MouseDevice.Target != null) && (e.MouseDevice.Target.GetType().Name == "TextBlock") && ((e.MouseDevice.Target as TextBlock).Name == "melretroVersion"))
            {
                ChangeWindowState();
            }
        }

        private string ChangeWindowState()
        {
            // The returned icon belongs to the state just entered. Leaving Maximized gives the
            // maximize icon and entering it gives the restore icon, the same pairs
            // Window_SizeChanged uses.
            string MaxRestbuttonImage = string.Empty;
            if (this.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                MaxRestbuttonImage = "../Assets/Maximize-Melretro.png";
                maxRestBtn.ToolTip = "Maximize";
            }
            else
            {
                WindowState = WindowState.Maximized;
                MaxRestbuttonImage = "../Assets/Restore-Icon-Orange.png";
                maxRestBtn.ToolTip = "Restore";
            }
            return MaxRestbuttonImage;
        }

        /// <summary>
        /// Window Procedure Handles The Messages Interms of notificaitons custom commands.
        /// </summary>
        /// <param name="hwnd">Window Handle Value</param>
        /// <param name="msg">Message Notification value</param>
        /// <param name="wParam">First Priority Message Argument</param>
        /// <param name="lParam">Second Priority Messag eArgument</param>
        /// <param name="handled">True if the message has been handled</param>
        /// <returns>Zero To tell the kernel nothing is handled</returns>
        private IntPtr WndProc(IntPtr hwnd,int msg,IntPtr wParam,IntPtr lParam,ref bool handled)
        {
            // When the SingleInstance message arrives, this window is brought to the front.
            // handled stays false and zero is returned, so every message, this one included, still
            // reaches default processing.
            if (msg == SingleInstance.WM_SHOWFIRSTINSTANCE)
            {
                WinApi.ShowToFront(hwnd);
            }
            return IntPtr.Zero;
        }
    }
}
