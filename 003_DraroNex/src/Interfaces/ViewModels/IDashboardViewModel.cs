/*
 * Declares what a dashboard view model exposes to its view. It offers commands to connect,
 * configure a search, navigate, search, export, refresh and cancel. It holds bindable collections
 * of databases, tables, table summaries and column details, each with its current selection, plus
 * flags for which steps are running. It also has a settable SynchronizationContext and two
 * parameterless events for the start and end of a process.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DraroNex.Models;
using System.Threading;

namespace DraroNex.Interfaces.ViewModels
{
	/// <summary>
	/// A void signature with no parameters, shared by OnBeginProcess and OnEndProcess, so their
	/// handlers get no data about the process.
	/// </summary>
	public delegate void ProcessInformer();

    public interface IDashboardViewModel
    {
        ICommand LaunchConnectToServerCommand { get; }
        ICommand LaunchConfigureSearchCommand { get; }
        ICommand RequestToNavigate { get; }
       
        string ServerConnectionStatus { get; set; }

        event ProcessInformer OnBeginProcess;
        event ProcessInformer OnEndProcess;
        string ConnectContent { get; set; }
		ObservableCollection<string> Databases { get; set; }
		string DatabaseSelected { get; set; }
		ObservableCollection<string> Tables { get; set; }
		string TableSelected { get; set; }
		ICommand SelectExportFormatCommand{ get; }
		ICommand PerformSearchCommand { get; }
		ICommand RefreshDatabasesCommand { get; }
		ICommand RefreshTablesCommand { get; }		
		ICommand CancelSearchCommand { get; }
		ICommand CancelExportCommand { get; }
		ObservableCollection<DatabaseTableSummary> DatabaseTableSummaryInfo { get; set; }
		DatabaseTableSummary DatabaseTableSummarySelected { get; set; }
		ObservableCollection<ColumnDetails> ColumnDetailsInfo { get; set; }
		int ColumnIdentifiedCount { get; set; }
		SynchronizationContext ViewContext { get; set; }
		bool IsSearchInProgress { get; set; }
		bool IsExportInProgress { get; set; }
		bool IsDatabaseSelected { get; set; }
		bool IsTableListPopulated{get;set;}
		string ActiveProfileName { get; set; }
		bool IsDatabaseAndTableSummaryInfoEmpty { get; set; }
		bool IsGetColumnDetailsInProgress { get; set; }
    }
}
