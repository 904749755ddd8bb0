/*
 * Contract for writing an export report to a file at a full path.
 */
using DraroNex.Helper;
using DraroNex.Models;

namespace DraroNex.Interfaces.Models
{
    public interface ISelectExportFormatModel
    {
        void SaveFile(ExportReportModel exportReportInfo, string FullFilePath);

    }
}
