/*
 * One table's row in the dashboard search result; RecordIdentifier links it to its cached column
 * details.
 */
using System;

namespace DraroNex.Models
{
    public class DatabaseTableSummary
    {
        public string DatabaseName { get; set; }

        public string SchemaTableName { get; set; }

        public double Size { get; set; }

        /// <summary>
        /// Two decimal places, e.g. 2 gives "2.00".
        /// </summary>
        public string SizeString => string.Format("{0:0.00}", Size);

        public int RowCount { get; set; }

        public int ColumnsIdentified { get; set; }

        public Guid RecordIdentifier { get; set; }
    }
}
