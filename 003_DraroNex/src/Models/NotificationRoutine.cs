namespace DraroNex.Models
{
    using System;
    using System.Net;
    using System.Net.NetworkInformation;
    using Exceptions;
    using Helper;
    using Interfaces.Models;
    using TracerX;

    /// <summary>
    /// The P.O.C. class to check the internet connectivity, download the content and compare against the existing content
    /// </summary>
    public class NotificationRoutine: INotificationRoutine
    {
        private Logger _log;
        /// <summary>
        /// Set only by CompareContent, so it keeps its last value (false on a new instance) when
        /// the download fails.
        /// </summary>
        private bool isFirstRun;

        /// <summary>
        /// The _string data
        /// </summary>
        private string _webData = string.Empty;

        /// <summary>
        /// The DateTime _key string used to store the download date time value in config file
        /// </summary>
        private string DateTimeKey = string.Empty;
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationRoutine"/> class.
        /// </summary>
        public NotificationRoutine()
        {
            _log = MelretroAppContainer.ResolveInstance(typeof(Logger)) as Logger; 
        }

        /// <summary>
        /// Checks whether there is an internet connection available
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>Boolean indicating if the connection is possible</returns>
        private bool CheckInternetConnectivity(string url)
        {
            // False when the network is down, the download throws, or the page is empty.
            bool isInternetAvailable = false;
            try
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    using (WebClient client = new WebClient())
                    {
                        // Connectivity is judged by downloading the whole configured page. The
                        // text is kept for ReadDataFromSite, so this must run before
                        // CheckWithServerWebPage.
                        this._webData = client.DownloadString(url);
                    }

                    if (!string.IsNullOrEmpty(this._webData))
                    {
                        isInternetAvailable = true;
                    }
                }
            }
            catch (Exception connectionException)
            {
              new NotificationRoutineException(string.Format("Unable to reach to site {0} due to {1}", url, connectionException.Message), connectionException);
            }

            return isInternetAvailable;
        }

        /// <summary>
        /// Compares the content from site with the value in config
        /// </summary>
        /// <returns>
        /// Boolean indicating comparison
        /// </returns>
        private bool CheckWithServerWebPage()
        {
            bool isNewDataAvailable = false;

            try
            {
                DateTime valueFromSite = this.ReadDataFromSite();

                // DateTimeKey must already be set; CheckServerDataStatus assigns it just before
                // this call.
                // A page without a readable date brings no new data.
                isNewDataAvailable = valueFromSite != DateTime.MinValue && this.CompareContent(this.DateTimeKey, valueFromSite);
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message, ex.StackTrace);
            }

            return isNewDataAvailable;
        }

        /// <summary>
        /// the DateTime downloaded from the webpage
        /// </summary>
        private DateTime ReadDataFromSite()
        {
            // Errors are logged and swallowed, so a missing tag or an unparsable date comes back as
            // DateTime.MinValue.
            DateTime contentValueFromSite = new DateTime();
            try
            {
                //The date value of the site is inside the date meta tag

                int _start = this._webData.IndexOf("<meta name=\"date\" content=\"", StringComparison.InvariantCultureIgnoreCase);

                //date meta content not found in the webpage
                if (_start < 0)
                {
                    throw new ApplicationException("Date meta tag not found in the html page.");
                }

                // First '>' after the tag start. If there is none, IndexOf returns -1 and
                // Substring throws into the catch.
                int _end = this._webData.IndexOf(">", _start, StringComparison.InvariantCultureIgnoreCase);
                string dataLine = this._webData.Substring(_start, _end - _start);

                // Attributes are found by splitting on spaces, so a value containing a space keeps
                // only its first word.
                string[] dataLineSplitWords = dataLine.Split(new char[] { ' ' });

                string scheme = "";
                string date = "";
                foreach (string word in dataLineSplitWords)
                {
                    // Here we will get the scheme format and content

                    //content which is required
                    if (word.Trim().StartsWith("content", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Strips the prefix and all quotes, e.g. content="X" becomes X.
                        date = word.Replace("content=\"", "").Replace("\"", "");
                    }

                    //schema is the format of date
                    // sometimes the returned date is simple string format we should convert it to date

                    if (word.Trim().StartsWith("scheme", StringComparison.InvariantCultureIgnoreCase))
                    {
                        scheme = word.Replace("scheme=\"", "").Replace("\"", "");
                    }
                }

                //  if it is a simple string just try to parse the date 
                //  and do not consider the schema value
                //  but if it is an exception take into consideration the schema value
                

                if (!DateTime.TryParse(date, out contentValueFromSite))
                {
                    // Maps the scheme to .NET format letters, e.g. "YYYY-mm-DD" becomes
                    // "yyyy-MM-dd"; "MM" is left unchanged.
                    scheme = scheme.Replace("YYYY", "yyyy").Replace("DD", "dd").Replace("mm", "MM");
                    if (DateTime.TryParseExact(date, scheme, System.Globalization.CultureInfo.CurrentUICulture, System.Globalization.DateTimeStyles.None, out contentValueFromSite))
                    {
                        Console.WriteLine(contentValueFromSite);
                    }
                    else
                    {
                        throw new ApplicationException("Unable to parse date from the web page.");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message, ex.StackTrace);
            }
            return contentValueFromSite;
        }

        /// <summary>
        /// Compare the date which has been read in the website against the date in config
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns>Boolean indicating whether there is a new data in server</returns>
        private bool CompareContent(string key, DateTime value)
        {
            bool isNewDataAvailable = false;
            // Holds the short date written below, read back with Convert.ToDateTime in the current
            // culture.
            string oldContentValueDateTimeString = Utility.ReadFromConfig(key);

            // if key is not present, as it is first run of the application
            /*
             * for this check do not have to create an extra key only style changes are done using this key
             * if null then it is first run always, no need to check with web server
             */ 

            if (string.IsNullOrEmpty(oldContentValueDateTimeString))
            {
                this.isFirstRun = true;
            }
            else
            {
                this.isFirstRun = false;
            }

            // Only the day is compared. Any change, earlier or later, counts as new and overwrites
            // the stored date, so a second check of the same page returns false.
            if (string.IsNullOrEmpty(oldContentValueDateTimeString) || value.Date != Convert.ToDateTime(oldContentValueDateTimeString).Date)
            {
                Utility.WriteToConfig(this.DateTimeKey, value.ToShortDateString());
                isNewDataAvailable = true;
            }

            return isNewDataAvailable;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the delegate that is run when there is new data from the server.
        /// </summary>
        /// <value>
        /// The <see cref="OnUpdateReceived" />.
        /// </value>
        public event NotifyUpdate OnUpdateReceived;

        #endregion Properties

        /// <summary>
        /// Reads the URL from config under the key's name, downloads and compares it, then always
        /// raises OnUpdateReceived. LevelUpPage maps to LevelUp, ResourcesPage to Resources, and any
        /// other key to MoreFreeTools.
        /// </summary>
        public void CheckServerDataStatus(DynamicServerPageKeysEnum key)
        {
            try
            {
                string url = Utility.ReadFromConfig(key.ToString());
                bool dataAvailable = this.CheckInternetConnectivity(url);

                if (dataAvailable)
                {
                    // One config entry per page, e.g. ResourcesPage stores its date under
                    // "ResourcesPageDateTimeKey".
                    this.DateTimeKey = string.Format("{0}DateTimeKey", key.ToString());
                    dataAvailable = this.CheckWithServerWebPage();
                }

                if (this.OnUpdateReceived != null)
                {
                    this.OnUpdateReceived(dataAvailable, this.isFirstRun, key == DynamicServerPageKeysEnum.LevelUpPage ? MainTabs.LevelUp: key == DynamicServerPageKeysEnum.ResourcesPage ? MainTabs.Resources : MainTabs.MoreFreeTools); 
                }
            }
            catch (Exception ex)
            {
                new NotificationRoutineException(string.Format("Failed to Check Server Data Status for key {0}", key), ex);
            }
        }
    }
}
