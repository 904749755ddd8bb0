namespace DraroNex.Interfaces.Models
{
    /// <summary>
    /// Marks the model behind the ExportReport job; the job has no model members of its own.
    /// </summary>
    public interface IExportReportModel
    {
    }
}
