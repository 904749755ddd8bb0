/*
 * Defines the export-format dialog's view model: separate CSV yes and no flags, a read-only
 * FileName, a settable default report file name, export and exit commands, and InitData.
 */
using System;
using System.Windows.Input;

namespace DraroNex.Interfaces.ViewModels
{
    public interface ISelectExportFormatViewModel
    {
        ICommand ExitSelectExportFormatWindowCommand
        {
            get;
        }
        ICommand ExportToFileCommand
        {
            get;
        }
        Boolean IsCsvYesChecked
        {
            get;
            set;
        }
        Boolean IsCsvNoChecked
        {
            get;
            set;
        }
        String FileName
        {
            get;
        }

        string ExportReportDefaultFileName { get; set; }
        void InitData();
    }
}
