/*
 * Serializable record of one column that matched a search, with its database, table, type, length
 * and matched text.
 */
using System;

namespace DraroNex.Models
{
    [Serializable]
   public class ColumnDetails
    {
        public string DatabaseName { get; set; }
        public string SchemaTableName { get; set; }
        public string MatchedColumns { get; set; }      
        public string DataType { get; set; }
        public int MaxLength { get; set; }
        public string StringMatched { get; set; }
    }
}
