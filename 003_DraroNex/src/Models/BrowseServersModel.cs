/*
 * Lists SQL Server instances visible on the network and reports them in batches.
 * GetServerMachinesInfo runs the enumeration synchronously on the calling thread. Each row becomes
 * "server\instance", or just the server name when the instance is blank. Names go to the
 * in-progress callback five at a time, then the remainder, then the completion callback.
 * Completion is reported whether the enumeration succeeds or throws, and the elapsed time is
 * logged at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Diagnostics;
using DraroNex.Helper;

namespace DraroNex.Models
{
  public sealed class BrowseServersModel : Interfaces.Models.IBrowseServersModel
    {
        #region constructor
        /// <summary>
        /// The first callback receives each batch of names; the second runs once when enumeration
        /// ends.
        /// </summary>
        public BrowseServersModel(Action<List<string>> populateServerNamesInProgress,
            Action populateServerNamesComplete)
        {
            _populateServerNamesInProgress = populateServerNamesInProgress;
            _populateServerNamesComplete = populateServerNamesComplete;
        }
        #endregion

        #region public
        /// <summary>
        /// Call this method to get the host machine information
        /// </summary>
        public void GetServerMachinesInfo()
        {
            PullHostNames();
        }
        #endregion

        #region private method
        void PullHostNames()
        {
            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var hostNames = new List<string>();
                // Each returned row carries a ServerName and an InstanceName column, read by name
                // below.
                DataTable dt = SqlDataSourceEnumerator.Instance.GetDataSources();
                foreach (DataRow dr in dt.Rows)
                {
                    var serverName = dr[dt.Columns["ServerName"]].ToString();
                    var instanceName = dr[dt.Columns["InstanceName"]].ToString();
                    var hostName = string.Empty;
                    if (!string.IsNullOrEmpty(instanceName))
                        hostName = $"{serverName}\\{instanceName}";
                    else
                        hostName = $"{serverName}";

                    hostNames.Add(hostName);

                    // A batch is flushed every fifth name. With 12 servers the callback gets names
                    // 1-5 and 6-10 here, then 11-12 after the loop. The same list object is
                    // cleared after each call, so a callback that keeps the reference instead of
                    // copying it sees it change.
                    if (hostNames.Count%offsetCount == 0)
                    {
                        _populateServerNamesInProgress(hostNames);
                        hostNames.Clear();
                    }
                }
                sw.Stop();                
                // After the loop at most four names remain, so this always sends the remainder.
                // When the count was a multiple of five, the list sent is empty.
                if (hostNames.Count < offsetCount)
                    _populateServerNamesInProgress(hostNames);
                _populateServerNamesComplete();
                
            }
            catch (Exception ex)
            {
                // Logged by the exception; completion is still reported, so callers stop waiting.
                new Exceptions.ConnectToServerException(ex.Message, ex);
                _populateServerNamesComplete();
            }
            finally
            {
                // Runs on success and failure. On failure the stopwatch was never stopped, so the
                // time read runs up to this point.
                var log = MelretroAppContainer.ResolveInstance(typeof(TracerX.Logger)) as TracerX.Logger;
                log.Info($"Time taken for retrieving SQL Instances is {sw.ElapsedMilliseconds}Milliseconds");
            }
        }
        #endregion

        #region model specific events
        //Page loading events
        private Action<List<string>> _populateServerNamesInProgress;
        private Action _populateServerNamesComplete;
        /// <summary>
        /// Batch size for progress callbacks.
        /// </summary>
        const int offsetCount = 5;
        #endregion
    }
}
