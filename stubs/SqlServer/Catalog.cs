// Stand-in for SQL Server (an engine, not rebuilt): the catalog of databases, tables and columns it
// serves, and the answers to the program's queries, computed from the catalog and the parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SqlServerStandIn
{
    public enum ColumnKind { Text, Int, Float }

    /// <summary>
    /// A statement's rows under named, typed columns.
    /// </summary>
    public sealed class Result
    {
        public readonly List<KeyValuePair<string, ColumnKind>> Columns = new List<KeyValuePair<string, ColumnKind>>();
        public readonly List<object[]> Rows = new List<object[]>();

        public Result(params object[] nameKindPairs)
        {
            for (int i = 0; i < nameKindPairs.Length; i += 2)
                Columns.Add(new KeyValuePair<string, ColumnKind>((string)nameKindPairs[i], (ColumnKind)nameKindPairs[i + 1]));
        }
    }

    /// <summary>
    /// An error the server reports with its number, severity and text.
    /// </summary>
    public sealed class SqlError : Exception
    {
        public readonly int Number;
        public readonly byte Class;

        public SqlError(int number, byte errorClass, string message) : base(message)
        {
            Number = number;
            Class = errorClass;
        }
    }

    public sealed class Column
    {
        public string Name, Type;
        public int MaxLength;
    }

    public sealed class Table
    {
        public string Schema, Name;
        public int UsedPages, RowCount;
        public List<Column> Columns;
        public string SchemaTable => Schema + "." + Name;
    }

    public sealed class Catalog
    {
        static readonly string[] SystemDatabases = { "master", "tempdb", "model", "msdb" };
        static readonly Regex UseStatement = new Regex(@"^\s*USE\s+\[((?:[^\]]|\]\])*)\]\s*;", RegexOptions.IgnoreCase);
        static readonly Regex LikeParameter = new Regex(@"c\.name\s+LIKE\s+(@\w+)", RegexOptions.IgnoreCase);

        public string User, Password;
        readonly Dictionary<string, List<Table>> _databases = new Dictionary<string, List<Table>>(StringComparer.OrdinalIgnoreCase);
        // sys.types: each type's own max length, which a column of it may declare shorter.
        readonly Dictionary<string, int> _typeMaxLengths = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public static Catalog Load(string path)
        {
            XElement root = XDocument.Load(path).Root;
            var catalog = new Catalog { User = (string)root.Attribute("user"), Password = (string)root.Attribute("password") };
            foreach (XElement type in root.Elements("type"))
                catalog._typeMaxLengths[(string)type.Attribute("name")] = (int)type.Attribute("maxLength");
            foreach (XElement database in root.Elements("database"))
            {
                catalog._databases[(string)database.Attribute("name")] = database.Elements("table").Select(t => new Table
                {
                    Schema = (string)t.Attribute("schema"),
                    Name = (string)t.Attribute("name"),
                    UsedPages = (int)t.Attribute("usedPages"),
                    RowCount = (int)t.Attribute("rows"),
                    Columns = t.Elements("column").Select(c => new Column { Name = (string)c.Attribute("name"), Type = (string)c.Attribute("type"), MaxLength = (int)c.Attribute("maxLength") }).ToList()
                }).ToList();
            }
            return catalog;
        }

        /// <summary>
        /// Answers one of the program's statements, run in the database the session is in unless the
        /// statement begins with USE [db]; any other statement is an error.
        /// </summary>
        public Result Execute(string sql, string database, IDictionary<string, string> parameters)
        {
            Match use = UseStatement.Match(sql);
            if (use.Success)
            {
                database = use.Groups[1].Value.Replace("]]", "]");
                if (!_databases.ContainsKey(database) && !SystemDatabases.Contains(database, StringComparer.OrdinalIgnoreCase))
                    throw new SqlError(911, 16, string.Format("Database '{0}' does not exist. Make sure that the name is entered correctly.", database));
                sql = sql.Substring(use.Length);
            }
            List<Table> tables;
            _databases.TryGetValue(database, out tables);
            tables = tables ?? new List<Table>();
            string text = Regex.Replace(sql, @"\s+", " ");

            if (Contains(text, "FROM master.dbo.sysdatabases"))
            {
                var result = new Result("name", ColumnKind.Text);
                result.Rows.AddRange(SystemDatabases.Concat(_databases.Keys).Select(name => new object[] { name }));
                return result;
            }
            if (Contains(text, "FROM sys.objects where type = 'U'"))
            {
                var result = new Result("", ColumnKind.Text);
                result.Rows.AddRange(tables.Select(t => new object[] { t.SchemaTable }));
                return result;
            }
            if (Contains(text, "FROM sys.dm_db_partition_stats"))
            {
                Table table = Find(tables, Parameter(parameters, "@schematable"));
                var result = new Result("", ColumnKind.Int);
                result.Rows.Add(new object[] { table?.RowCount });
                return result;
            }
            if (Contains(text, "UsedDataSpaceMB"))
            {
                var result = new Result("DatabaseName", ColumnKind.Text, "SchemaTable", ColumnKind.Text, "UsedDataSpaceMB", ColumnKind.Float, "MatchedColumns", ColumnKind.Int);
                Table table = Find(tables, Parameter(parameters, "@tableName"));
                int matched = table == null ? 0 : Matching(table, Patterns(text, parameters)).Select(c => c.Name.ToLowerInvariant()).Distinct().Count();
                // The query sums the used pages over its join with the matched columns, so each
                // matched column adds the table's pages once more, as it does on a real server,
                // unless the sum is divided by the matched column count.
                int repeats = Contains(text, "/ COUNT(DISTINCT c.Name)") ? 1 : matched;
                if (matched > 0)
                    result.Rows.Add(new object[] { database, table.SchemaTable, table.UsedPages * repeats * 8.0 / 1024.0, matched });
                return result;
            }
            if (Contains(text, "INNER JOIN sys.types"))
            {
                var result = new Result("DatabaseName", ColumnKind.Text, "SchemaTable", ColumnKind.Text, "MatchedColumns", ColumnKind.Text, "DataType", ColumnKind.Text, "Length", ColumnKind.Int);
                Table table = Find(tables, Parameter(parameters, "@tableName"));
                // c.max_length is the column's own, dt.max_length its type's.
                bool columnLength = Contains(text, "c.max_length");
                if (table != null)
                    result.Rows.AddRange(Matching(table, Patterns(text, parameters)).Select(c => new object[] { database, table.SchemaTable, c.Name, c.Type, columnLength ? c.MaxLength : _typeMaxLengths[c.Type] }));
                return result;
            }
            throw new SqlError(50000, 16, "The SQL Server stand-in does not know this statement: " + text);
        }

        static bool Contains(string text, string part)
        {
            return text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        static Table Find(List<Table> tables, string schemaTable)
        {
            return tables.FirstOrDefault(t => string.Equals(t.SchemaTable, schemaTable, StringComparison.OrdinalIgnoreCase));
        }

        static string Parameter(IDictionary<string, string> parameters, string name)
        {
            string value;
            if (!parameters.TryGetValue(name, out value))
                throw new SqlError(137, 15, string.Format("Must declare the scalar variable \"{0}\".", name));
            return value;
        }

        /// <summary>
        /// The LIKE patterns of the statement's "c.name LIKE @p" terms; with none, the statement's
        /// WHERE clause is missing and its text does not parse, unless it is "WHERE (1 = 0", which
        /// nothing matches.
        /// </summary>
        static List<string> Patterns(string text, IDictionary<string, string> parameters)
        {
            List<string> patterns = LikeParameter.Matches(text).Cast<Match>().Select(m => Parameter(parameters, m.Groups[1].Value)).ToList();
            if (patterns.Count == 0 && !Contains(text, "WHERE (1 = 0"))
                throw new SqlError(102, 15, "Incorrect syntax near ')'.");
            return patterns;
        }

        /// <summary>
        /// The columns whose names match any pattern, case-insensitively: % is any run of
        /// characters and _ any one character.
        /// </summary>
        static IEnumerable<Column> Matching(Table table, List<string> patterns)
        {
            List<Regex> regexes = patterns.Select(p => new Regex("^" + string.Concat(p.Select(ch => ch == '%' ? ".*" : ch == '_' ? "." : Regex.Escape(ch.ToString()))) + "$",
                RegexOptions.IgnoreCase | RegexOptions.Singleline)).ToList();
            return table.Columns.Where(c => regexes.Any(r => r.IsMatch(c.Name)));
        }
    }
}
