/*
 * Drives a WPF WebBrowser that shows a page whose address comes from configuration, and falls back
 * to a local HTML file when that page can't be shown. LoadDynamicPage picks the page by key,
 * stores the key and address, and navigates. The public handlers take the browser plus the
 * arguments of its Navigating, Navigated and LoadCompleted events. Navigating keeps the browser on
 * addresses containing the stored address and sends web and mail links outside. Navigated and
 * LoadCompleted spot error pages by title and swap in the static file for the same key, which also
 * replaces the stored address.
 */
using mshtml;
using System;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace DraroNex.Helper
{
   public class WebBrowserExtension
    {       
        #region local variables
        /// <summary>
        /// Address the browser may stay on. LoadDynamicPage sets it to the configured URL, and
        /// LoadStaticHtmlPage replaces it with the fallback file path. WebBrowser_Navigating reads
        /// it, so one of those two must have run first.
        /// </summary>
        string _url;
        TracerX.Logger _log;
        /// <summary>
        /// Page key from the last LoadDynamicPage call; GetURL uses it to choose the matching
        /// static fallback file.
        /// </summary>
        Models.DynamicServerPageKeysEnum _dynamicServerPageKeysEnum;       
        #endregion
        #region public methods
        public void WebBrowser_Navigated(WebBrowser webBrowser,object sender, NavigationEventArgs e)
        {
            
            // Sets the native browser's Silent flag for the current document so it shows no dialog
            // boxes; see SetSilent.
            SetSilent(webBrowser, true); // make it silent
            if (webBrowser.Document != null)
            {
                var htmlDocument = (HTMLDocument)webBrowser.Document;
                //Loading static pages incase unable to load URLs
                var name = htmlDocument.nameProp.Trim();
                // These are the titles of the browser's built-in error pages, and a match means
                // the requested page failed, so the local copy is loaded instead. The title is
                // trimmed first, so surrounding spaces don't prevent a match.
                if (name == "Navigation Canceled" ||
                    name == "Page Not Found" ||
                    name == "This page can’t be displayed" ||
                    name == "This program cannot display the webpage")
                {
                    LoadStaticHtmlPage(webBrowser);
                }
            }
            
        }
        /// <summary>
        /// Reaches the native browser object through the document. It asks the document's COM
        /// service provider for the browser service under the interface id in the variable names,
        /// then sets Silent through late-bound IDispatch. A document without the provider, or a
        /// query that yields nothing, leaves the setting unchanged without error.
        /// </summary>
        private void SetSilent(WebBrowser browser, bool silent)
        {
            if (browser == null)
                throw new ArgumentNullException("browser");

            // get an IWebBrowser2 from the document
            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
            if (sp != null)
            {
                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                object webBrowser;
                // The returned HRESULT is ignored; success is judged only by whether an object
                // came back.
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    // PutDispProperty makes this a COM property put on the IDispatch object rather
                    // than a method call.
                    webBrowser.GetType().InvokeMember("Silent", 
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }
        }
        /// <summary>
        /// Does the same error-title check as WebBrowser_Navigated and also handles a missing
        /// document, then hides the page's scroll bars once loading ends.
        /// </summary>
        public void WebBrowser_LoadCompleted(WebBrowser webBrowser, object sender,NavigationEventArgs e)
        {
            // Having no document at all after loading also counts as a failed load, and leaves no
            // document to run the script below in.
            if (webBrowser.Document == null)
            {
                LoadStaticHtmlPage(webBrowser);
                return;
            }
            else
            {
                var htmlDocument = (HTMLDocument)webBrowser.Document;
                //Loading static pages incase unable to load URLs
                var name = htmlDocument.nameProp.Trim();
                if (name == "Navigation Canceled" ||
                    name == "Page Not Found" ||
                    name == "This page can’t be displayed" ||
                    name == "This program cannot display the webpage")
                {
                    LoadStaticHtmlPage(webBrowser);
                }
            }
            // Setting overflow to hidden on the root element removes the page's scroll bars;
            // execScript runs it in the current document's window as JavaScript.
            string script = "document.documentElement.style.overflow ='hidden'";

            // Invoke the script using this WebBrowser's current Document  
            webBrowser.InvokeScript("execScript",
                new object[] { script, "JavaScript" });
        }
        public void WebBrowser_Navigating(WebBrowser webBrowser, object sender, NavigatingCancelEventArgs e)
        {
            if (!e.Uri.ToString().Trim().ToLower().Contains(_url.Trim().ToLower()))
            {
                e.Cancel = true;
                // Cancelled addresses that aren't absolute http, https or mailto links are simply
                // dropped; the rest are handed to a new process.
                if (!IsExternalLink(e.Uri))
                    return;
                var proc = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = e.Uri.AbsoluteUri
                };
                // The address is started as the file name, so whatever the system registers for
                // that scheme opens it, such as the default web browser or mail client.
                System.Diagnostics.Process.Start(proc);

            }
        }
        /// <summary>
        /// Navigates to the address configured under the key's enum name. Any failure, such as a
        /// malformed address that makes new Uri throw, is logged and the static fallback for the
        /// same key is loaded instead.
        /// </summary>
        public void LoadDynamicPage(WebBrowser webBrowser,Models.DynamicServerPageKeysEnum dynamicServerPageKeysEnum)
        {
            try
            {
                // Stored before reading the config so that GetURL can still pick the right
                // fallback if the read or the Uri fails.
                _dynamicServerPageKeysEnum = dynamicServerPageKeysEnum;
                _url = Utility.ReadFromConfig(_dynamicServerPageKeysEnum.ToString());
                UseDispatcherIfNecessary(webBrowser, () => webBrowser.Navigate(new Uri(_url)));               
            }
            catch (Exception ex)
            {
                // The logger is resolved from the container on the first failure and kept for
                // later ones.
                if (_log == null)
                    _log = Helper.MelretroAppContainer.ResolveInstance(typeof(TracerX.Logger)) as TracerX.Logger;
                _log.Error(string.Format("Failed to load Dynamic HTML page. {0}", ex.Message), ex.StackTrace);
                LoadStaticHtmlPage(webBrowser);

            }
        }
        #endregion
        #region private method
        /// <summary>
        /// True only for absolute http, https or mailto addresses; null and relative URIs give
        /// false.
        /// </summary>
        private static bool IsExternalLink(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri &&
                   (uri.Scheme == Uri.UriSchemeHttp ||
                    uri.Scheme == Uri.UriSchemeHttps ||
                    uri.Scheme == Uri.UriSchemeMailto);
        }
        void UseDispatcherIfNecessary(WebBrowser webBrowser, Action actionToBeExecuted)
        {
            // Run on the browser's UI thread when called from another thread
            if (!webBrowser.Dispatcher.CheckAccess())
                webBrowser.Dispatcher.Invoke(actionToBeExecuted);
            else
                actionToBeExecuted();
        }
        /// <summary>
        /// Navigates to the local HTML file for the stored page key. When the key has no file or
        /// the file is missing, nothing happens and the browser keeps its current content. Any
        /// exception is logged and not rethrown.
        /// </summary>
        void LoadStaticHtmlPage(WebBrowser webBrowser)
        {
           try
            {
                string fileName = GetURL();
                if (System.IO.File.Exists(fileName))
                {
                    // Backslashes become forward slashes before building the Uri, e.g.
                    // C:\App\StaticHTML\x.html becomes C:/App/StaticHTML/x.html. The path also
                    // becomes the new _url, so it is what the Navigating filter compares against
                    // from now on.
                    _url = fileName.Replace("\\", "/");
                    UseDispatcherIfNecessary(webBrowser, () => webBrowser.Navigate(new Uri(_url)));                  
                }
            }
            catch (Exception ex)
            {
                if (_log == null)
                    _log = Helper.MelretroAppContainer.ResolveInstance(typeof(TracerX.Logger)) as TracerX.Logger;
                _log.Error(string.Format("Failed to load  HTML page. {0}", ex.Message), ex.StackTrace);                
            }
        }
        /// <summary>
        /// Builds the fallback path under StaticHTML in the application's base directory for the
        /// stored key. Keys other than the three listed give an empty string, which File.Exists
        /// rejects, so no fallback is shown.
        /// </summary>
        string GetURL()
        {
            string applicationPath = AppDomain.CurrentDomain.BaseDirectory;
            string urlPath = string.Empty;
            switch (_dynamicServerPageKeysEnum)
            {
                case Models.DynamicServerPageKeysEnum.LevelUpPage:
                    urlPath = string.Format(@"{0}StaticHTML\SQL Column Search-Upgrade.html", applicationPath);
                    break;
                case Models.DynamicServerPageKeysEnum.ResourcesPage:
                    urlPath = string.Format(@"{0}StaticHTML\SQL Column Search-Resources-Static.html", applicationPath);
                    break;
                case Models.DynamicServerPageKeysEnum.MoreFreeToolsPage:
                    urlPath = string.Format(@"{0}StaticHTML\SQL Column Search-MoreFreeTools-Static.html", applicationPath);
                    break;
            }
            return urlPath;
        } 
        #endregion
        #region internal class
        /// <summary>
        /// COM declaration of the service-provider interface, used only by SetSilent to query the
        /// document for the browser object.
        /// </summary>
        [System.Runtime.InteropServices.ComImport,
        System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown),
        System.Runtime.InteropServices.Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
        interface IOleServiceProvider
        {
            /// <summary>
            /// PreserveSig returns the HRESULT as the int result instead of turning a failure into
            /// an exception.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            int QueryService(
                [System.Runtime.InteropServices.In] ref Guid guidService,
                [System.Runtime.InteropServices.In] ref Guid riid,
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] out object ppvObject);
        }
        #endregion
    }
}
