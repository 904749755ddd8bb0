namespace DraroNex.Models
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Helper;
    using Interfaces.Models;
    using TracerX;

    /// <summary>
    /// Class which implements Model for SelectExportFormat dialog
    /// </summary>
    public class SelectExportFormatModel : ISelectExportFormatModel
    {
        /// <summary>
        /// Field Logger
        /// </summary>
        private readonly TracerX.Logger _log;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectExportFormatModel"/> class.
        /// </summary>
        public SelectExportFormatModel()
        {
            _log = MelretroAppContainer.ResolveInstance(typeof(Logger)) as Logger;
        }

        /// <summary>
        /// Saves the file.
        /// </summary>
        /// <param name="exportReportInfo">The export report information.</param>
        /// <param name="fullFilePath">The full file path.</param>
        public void SaveFile(ExportReportModel exportReportInfo, string fullFilePath)
        {
            // Only CSV is handled; other FileType values write nothing.
            switch(exportReportInfo.FileType) 
            {
                case ExportReportFileType.CSV:
                    ExportToCSV(exportReportInfo, fullFilePath);
                    break;
            }
        }

        #region Private

        /// <summary>
        /// Export to CSV.
        /// </summary>
        /// <param name="exportReportInfo">The export report information.</param>
        /// <param name="fullFilePath">The full file path.</param>
        ///
        private void ExportToCSV(ExportReportModel exportReportInfo, string fullFilePath)
        {
            bool written = false;
            try
            {
                string delimiter = ",";

                // Building the Data rows.
                StringBuilder sb = new StringBuilder();

                // One header row; the loop writes every column's data row after it, so each column
                // appears once.
                string[][] rows = new string[][] { new string[] { "Database Name", "Schema.Table", "Columns Matched", "Column Type", "Max Length", "String Matched" } };

                int rowCount = rows.GetLength(0);
                string[] titles;
                for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
                {
                    sb.AppendLine(string.Join(delimiter, rows[rowIndex]));

                    foreach (ColumnDetails column in exportReportInfo.ColumnDetails)
                    {
                        titles = new string[6];

                        titles[0] = column.DatabaseName;
                        titles[1] = column.SchemaTableName;
                        titles[2] = column.MatchedColumns;
                        titles[3] = column.DataType;
                        titles[4] = Convert.ToString(column.MaxLength);
                        titles[5] = column.StringMatched;
                        
                        sb.AppendLine(string.Join(delimiter, titles.Select(QuoteField)));
                    }
                }
                // Overwrites any existing file. A write error reaches the caller; an error opening
                // the written file is only logged below.
                File.WriteAllText(fullFilePath, sb.ToString());
                written = true;
                this.OpenFile(fullFilePath);
            }

            catch (Exception exit)
            {
                this._log.Error(exit.Message, exit);
                if (!written)
                    throw;
            }
        }

        /// <summary>
        /// A field holding a comma, quote or line break is quoted, with its quotes doubled.
        /// </summary>
        private static string QuoteField(string field)
        {
            return field != null && field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + field.Replace("\"", "\"\"") + "\"" : field;
        }

        /// <summary>
        /// Opens the file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// 
        private void OpenFile(string filePath)
        {
            // The registered Excel ProgID decides the viewer. Without it, Notepad opens the file.
            Type officeType = Type.GetTypeFromProgID("Excel.Application");
            if (officeType == null)
            {
                Process.Start("notepad.exe", filePath);
            }
            else
            {
                // Opens through the shell's default association for the file's extension.
                Process.Start(filePath);
            }
        }

        #endregion Private
    }
}
