/*
 * Runs the connect, browse, dashboard and export models against an in-process TDS server that
 * answers from catalog.xml on a port picked at start. The constructor starts the server, adds
 * Completed as a listener on the connect model's OnConnectionComplete, and loads the master
 * profile, whose search strings decide which columns match. Dispose stops the server before the
 * base cleanup. Most tests call Connect first, because the dashboard calls use the parameters the
 * connect model stored in the shared HostInformation. Search wraps a table-summary search and
 * collects each batch it reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DraroNex.Exceptions;
using DraroNex.Helper;
using DraroNex.Interfaces.Models;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Models;
using SqlServerStandIn;
using Xunit;

namespace DraroNex.Tests
{
    /// <summary>
    /// The connect, search, details and export models, as the container joins them, against the
    /// SQL Server stand-in on a free loopback port.
    /// </summary>
    public class SqlServerTests : ProgramTest
    {
        /// <summary>
        /// The catalog supplies the login, the databases and the columns the server answers with.
        /// </summary>
        protected readonly Catalog Catalog = Catalog.Load("catalog.xml");
        protected readonly TdsServer Server;
        /// <summary>
        /// Host,port is the SQL Server form for an explicit TCP port.
        /// </summary>
        protected string HostName => "127.0.0.1," + Server.Port;
        // The model updates the shared HostInformation only while someone listens, as the dashboard does.
        protected readonly List<HostInformation> Completed = new List<HostInformation>();

        public SqlServerTests()
        {
            // Port 0 lets the operating system pick a free port, which is read back through
            // Server.Port.
            Server = new TdsServer(Catalog, 0);
            Server.Start();
            // The listener is attached before any connect, so every completion, whether it
            // succeeded or failed, lands in Completed.
            Resolve<IConnectToServerModel>().OnConnectionComplete += Completed.Add;
            MelretroProfileOperations.LoadMasterProfile();
        }

        public override void Dispose()
        {
            Server.Dispose();
            base.Dispose();
        }

        bool Connect(string password)
        {
            return Resolve<IConnectToServerModel>().Connect(Catalog.User, password, HostName, AuthenticationType.SQLServer);
        }

        [Fact]
        public void ConnectsWithSqlServerAuthentication()
        {
            Assert.True(Connect(Catalog.Password));

            HostInformation host = Assert.Single(Completed);
            Assert.Same(Resolve<HostInformation>(), host);
            Assert.Equal(ConnectionStatus.Connected, host.Status);
            Assert.Equal(HostName, host.ConnectionParameters.ServerName);
            Assert.Equal(Catalog.User, host.ConnectionParameters.UserName);
            Assert.Equal(Catalog.Password, host.ConnectionParameters.Password.ConvertToUnsecureString());
        }

        [Fact]
        public void WrongPasswordFailsAndEmptyPasswordIsNotTried()
        {
            // A wrong password throws with the host name at the start of the message and leaves
            // the shared status at Failed.
            Exception error = Assert.ThrowsAny<Exception>(() => Connect("wrong"));
            Assert.StartsWith("Failed to Connect. HostName:" + HostName, error.Message);
            Assert.Equal(ConnectionStatus.Failed, Resolve<HostInformation>().Status);

            // The server is stopped first, so a real attempt would throw; getting false instead
            // shows the empty password is turned away before connecting, though completion is
            // still raised, which makes two.
            Server.Dispose();
            Assert.False(Connect(""));
            Assert.Equal(2, Completed.Count);
        }

        [Fact]
        public void ReconnectsWithTheRememberedLoginAtTheNextStart()
        {
            // Fills the shared parameters as a remembered login, and the restart makes the next
            // start read them back from settings.
            ConnectionInfo connection = Resolve<HostInformation>().ConnectionParameters;
            connection.ServerName = HostName;
            connection.AuthType = AuthenticationType.SQLServer;
            connection.UserName = Catalog.User;
            connection.RememberMe = true;
            connection.Password = ExtensionClass.ConvertToSecureString(Catalog.Password);
            MelretroAppContainer.Stop();
            MelretroAppContainer.Start();
            // The listener is attached again after the restart.
            Resolve<IConnectToServerModel>().OnConnectionComplete += Completed.Add;

            Resolve<IConnectToServerViewModel>().ReConnect();

            // ReConnect uses the reloaded login, and the view model shows the decrypted password.
            Assert.Equal(Catalog.Password, Resolve<IConnectToServerViewModel>().Password);
            HostInformation host = Assert.Single(Completed);
            Assert.Same(Resolve<HostInformation>(), host);
            Assert.Equal(ConnectionStatus.Connected, host.Status);
            Assert.Equal(HostName, host.ConnectionParameters.ServerName);
        }

        [Fact]
        public void BrowsingForServersEndsEvenWhenTheNetworkCannotBeSearched()
        {
            bool completed = false;
            // The names callback is not checked; the test needs only the completion callback to
            // run when no servers can be found.
            new BrowseServersModel(names => { }, () => completed = true).GetServerMachinesInfo();
            Assert.True(completed);
        }

        [Fact]
        public void ListsUserDatabasesAndTheirTables()
        {
            Connect(Catalog.Password);
            var dashboard = Resolve<IDashboardModel>();

            // Only user databases come back, in name order.
            Assert.Equal(new[] { "Archive", "HumanResources", "Sales" }, dashboard.PopulateDatabases());
            // Table names are schema-qualified and sorted by that full name.
            Assert.Equal(new[] { "billing.Payment", "dbo.Customer", "dbo.Product" }, dashboard.PopulateTables("Sales"));

            // Changing the stored password shows that each dashboard call connects with the
            // current parameters; a failure comes back as DatabaseException.
            Resolve<HostInformation>().ConnectionParameters.Password = ExtensionClass.ConvertToSecureString("wrong");
            Assert.StartsWith("Failed to get database list.", Assert.Throws<DatabaseException>(() => dashboard.PopulateDatabases()).Message);
        }

        /// <summary>
        /// Searches every table of the database, copies each batch as it arrives and passes it on,
        /// then asserts the value the done callback reported, which is false for a cancelled
        /// search.
        /// </summary>
        protected List<List<DatabaseTableSummary>> Search(string database, Action<List<DatabaseTableSummary>> onBatch = null, bool completes = true)
        {
            var dashboard = Resolve<IDashboardModel>();
            var batches = new List<List<DatabaseTableSummary>>();
            bool completed = false;
            dashboard.PopulateDatabaseTableSummary(database, dashboard.PopulateTables(database), batch =>
            {
                batches.Add(batch.ToList());
                onBatch?.Invoke(batch);
            }, done => completed = done);
            Assert.Equal(completes, completed);
            return batches;
        }

        [Fact]
        public void SummarisesEachMatchingTableInBatchesOfTen()
        {
            Connect(Catalog.Password);
            // Connections are already open after Connect, so the search is checked only for
            // leaving extra ones open.
            int pooled = Server.OpenConnections;

            // Only tables with a column that matches a search string appear, and all of Sales fits
            // in one batch.
            List<DatabaseTableSummary> sales = Assert.Single(Search("Sales"));
            Assert.Equal(new[] { "billing.Payment", "dbo.Customer" }, sales.Select(x => x.SchemaTableName));
            Assert.All(sales, x => Assert.Equal("Sales", x.DatabaseName));
            // One matched card column in Payment; four name, email and phone columns in Customer.
            Assert.Equal(new[] { 1, 4 }, sales.Select(x => x.ColumnsIdentified));
            Assert.Equal(new[] { 900, 2500 }, sales.Select(x => x.RowCount));
            // Used pages x 8 KB, once per table however many of its columns match: 512 x 8 KB.
            Assert.Equal(new[] { "1.00", "4.00" }, sales.Select(x => x.SizeString));

            // Archive has twelve matching tables, reported as a batch of ten and then a batch of
            // two.
            Assert.Equal(new[] { 10, 2 }, Search("Archive").Select(x => x.Count));
            // Pooled connections may close late, so the count is polled for up to five seconds.
            Assert.True(SpinWait.SpinUntil(() => Server.OpenConnections == pooled, 5000), Server.OpenConnections - pooled + " connections left open");

            // A database gone since its tables were listed fails the search.
            Assert.ThrowsAny<Exception>(() => Resolve<IDashboardModel>().PopulateDatabaseTableSummary("Dropped", new List<string> { "dbo.Customer" }, batch => { }, done => { }));
        }

        [Fact]
        public void CancelStopsTheSearchBetweenTables()
        {
            Connect(Catalog.Password);
            var dashboard = Resolve<IDashboardModel>();

            // The handler sets CancelOperation once a full batch arrives, so the next batch comes
            // back empty and done reports false.
            var batches = Search("Archive", batch => dashboard.CancelOperation = batch.Count == 10, false);

            Assert.Equal(new[] { 10, 0 }, batches.Select(x => x.Count));
            // The flag is cleared when the search stops, so the next search is not cancelled at
            // once.
            Assert.False(dashboard.CancelOperation);
        }

        [Fact]
        public void DetailsListATablesMatchedColumnsAndExportToCsv()
        {
            Connect(Catalog.Password);
            var dashboard = Resolve<IDashboardModel>();
            List<DatabaseTableSummary> summaries = Search("Sales").Single();

            // A summary's RecordIdentifier selects that table's matched columns, one row per
            // column with the pattern it matched.
            List<ColumnDetails> customer = dashboard.PopulateColumnDetails(summaries[1].RecordIdentifier);
            Assert.Equal(new[] { "EmailAddress:%email%", "FirstName:%first%name%", "LastName:%last%name%", "Phone_Number:%phone%" },
                customer.Select(x => x.MatchedColumns + ":" + x.StringMatched));
            Assert.All(customer, x => Assert.Equal("dbo.Customer", x.SchemaTableName));
            ColumnDetails card = Assert.Single(dashboard.PopulateColumnDetails(summaries[0].RecordIdentifier));
            Assert.Equal("Sales billing.Payment CreditCardNumber varchar 19 %card%num%",
                string.Join(" ", card.DatabaseName, card.SchemaTableName, card.MatchedColumns, card.DataType, card.MaxLength, card.StringMatched));

            string csv = Path.Combine(DataFolder, "export.csv");
            // The dashboard raises the export event, and the handler writes the report to a fixed
            // path through the export model.
            dashboard.OnDashboardExportReport += report => Resolve<ISelectExportFormatModel>().SaveFile(report, csv);
            // A quote and a comma in one value test CSV escaping: the quotes are doubled and the
            // field is wrapped in quotes.
            card.MatchedColumns = "Card \"Number\", Old";
            dashboard.DashboardExportReport(customer.Concat(new[] { card }).ToList());

            string[] lines = File.ReadAllLines(csv);
            Assert.Equal("Database Name,Schema.Table,Columns Matched,Column Type,Max Length,String Matched", lines[0]);
            // One header line, four Customer rows and the card row.
            Assert.Equal(6, lines.Length);
            Assert.Equal("Sales,billing.Payment,\"Card \"\"Number\"\", Old\",varchar,19,%card%num%", lines[5]);
        }
    }
}
