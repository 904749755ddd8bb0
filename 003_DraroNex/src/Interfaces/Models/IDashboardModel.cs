/*
 * Contract for dashboard data: listing databases and their tables, summarising chosen tables,
 * reading column details for a record identifier, exporting column details through an event, and
 * clearing a cache.
 */
using DraroNex.Models;
using System;
using System.Collections.Generic;

namespace DraroNex.Interfaces.Models
{
    public delegate void DashboardDataEventHandler(ExportReportModel exportReportModel);
    public interface IDashboardModel
    {
        List<string> PopulateDatabases();
        List<string> PopulateTables(string databaseName);
        /// <summary>
        /// Results arrive through the two callbacks rather than a return value: partial summaries
        /// go to executionInProgress and a final flag goes to executionCompleted.
        /// </summary>
        void PopulateDatabaseTableSummary(string databaseName, List<string> tableName, Action<List<DatabaseTableSummary>> executionInProgress, Action<bool> executionCompleted);
        List<ColumnDetails> PopulateColumnDetails(System.Guid recordIdentifier);

        bool CancelOperation { get; set; }

        event DashboardDataEventHandler OnDashboardExportReport;
        void DashboardExportReport(List<ColumnDetails> columnDetails);

        void ClearCache();
    }
}
