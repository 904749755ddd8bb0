/*
 * Carries the columns to export and the output file type, which starts as CSV; DashboardModel
 * fills ColumnDetails and passes the model through OnDashboardExportReport.
 */
using DraroNex.Interfaces.Models;
using System.Collections.ObjectModel;

namespace DraroNex.Models
{
    public class ExportReportModel : IExportReportModel
    {
        #region Public properties

        public ExportReportFileType FileType { get; set; }

        public ObservableCollection<ColumnDetails> ColumnDetails { get; set; }

        #endregion Public properties

        #region C-Tor

        public ExportReportModel()
        {
            FileType = ExportReportFileType.CSV;
        }

        #endregion C-Tor
    }
}
