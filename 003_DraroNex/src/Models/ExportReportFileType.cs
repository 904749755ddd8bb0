/*
 * Export file types; CSV is the only member, so it is also the default value 0.
 */
namespace DraroNex.Models
{
    public enum ExportReportFileType
    {
        CSV
    }
}
