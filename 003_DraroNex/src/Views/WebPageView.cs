/*
 * Base class for tabs that each show one server page. Each instance owns a WebBrowserExtension
 * that does the loading and handles the browser's events. The page loads the first time the tab
 * becomes visible, and again whenever ReloadPage is called. The subclass's XAML must make a
 * WebBrowser the control's Content and wire its events to the protected handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using DraroNex.Helper;
using DraroNex.Models;

namespace DraroNex.Views
{
    /// <summary>
    /// A tab that shows one web page in its WebBrowser, through its own WebBrowserExtension: the page
    /// loads when the tab is first shown and again on ReloadPage.
    /// </summary>
    public class WebPageView : UserControl
    {
        private readonly WebBrowserExtension _webBrowserExtension = new WebBrowserExtension();
        private readonly DynamicServerPageKeysEnum _pageKey;
        /// <summary>
        /// Set on the first load, so later visibility changes do not reload the page.
        /// </summary>
        private bool _isLoaded;

        protected WebPageView(DynamicServerPageKeysEnum pageKey)
        {
            _pageKey = pageKey;
            // Loads lazily: a tab that is never shown never requests its page.
            IsVisibleChanged += (sender, e) =>
            {
                if (IsVisible && !_isLoaded)
                    ReloadPage();
            };
        }

        public bool MakeVisible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void ReloadPage()
        {
            Dispatcher.Invoke(() =>
            {
                // Set before loading, inside the dispatcher call, so a load already asked for is
                // not asked for again when visibility changes.
                _isLoaded = true;
                // The cast needs the subclass's Content to be a WebBrowser; any other content
                // throws InvalidCastException.
                _webBrowserExtension.LoadDynamicPage((WebBrowser)Content, _pageKey);
            });
        }

        /// <summary>
        /// Subclass XAML wires the browser's events here. The sender is passed both as the browser
        /// and as the event source.
        /// </summary>
        protected void Browser_Navigated(object sender, NavigationEventArgs e)
        {
            _webBrowserExtension.WebBrowser_Navigated((WebBrowser)sender, sender, e);
        }

        protected void Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            _webBrowserExtension.WebBrowser_LoadCompleted((WebBrowser)sender, sender, e);
        }

        protected void Browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            _webBrowserExtension.WebBrowser_Navigating((WebBrowser)sender, sender, e);
        }
    }
}
