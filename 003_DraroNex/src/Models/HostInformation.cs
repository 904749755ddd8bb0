/*
 * Holds the server connection settings and some UI flags for the host; DashboardModel resolves it
 * to build its connection strings. It is serializable to XML with Status excluded, and the
 * constructor starts with empty server and user names and an empty server list, while ProfileNames
 * starts null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace DraroNex.Models
{   
    [Serializable]
    public class HostInformation
    {
        public HostInformation()
        {
            ConnectionParameters = new ConnectionInfo() { ServerName = string.Empty, UserName = string.Empty };
            ConnectedServers = new List<string>();
        }

        #region public properties

        [XmlIgnore]
        public ConnectionStatus Status { get; set; }

        public ConnectionInfo ConnectionParameters { get; set; }

        public bool IsAutoConnected { get; set; }

        public List<string> ConnectedServers { get; set; }

        public List<string> ProfileNames { get; set; }

        public bool IsLevelUpClicked { get; set; }

        public bool IsResourceesClicked { get; set; }

        public bool IsMoreFreeToolsClicked { get; set; }

        #endregion public properties
    }
}
