using System.Collections.Generic;

namespace SQLAccess
{
    /// <summary>
    /// The rows a SQL.GetData query returned. Each row holds the values of the columns the
    /// caller named, in the order named. successfulConnection is false when the server could not
    /// be reached or the query failed; the rows are then empty.
    /// </summary>
    public class SQLResults
    {
        public bool successfulConnection { get; set; } = false;

        public List<string[]> connectionResults { get; set; } = new List<string[]>();
    }
}
