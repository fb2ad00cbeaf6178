// Stands in for Community.CsharpSqlite's SQLiteClient.SqliteConnection: hands on to Microsoft.Data.Sqlite,
// turning the "URI=file:<path>" connection string into that library's form.
using System;
using Microsoft.Data.Sqlite;

namespace Community.CsharpSqlite.SQLiteClient
{
    public class SqliteConnection : Microsoft.Data.Sqlite.SqliteConnection
    {
        private const string UriPrefix = "URI=file:";

        public SqliteConnection(string connectionString) : base(ToDataSource(connectionString))
        {
        }

        private static string ToDataSource(string connectionString)
        {
            if (!connectionString.StartsWith(UriPrefix, StringComparison.OrdinalIgnoreCase))
                return connectionString;
            // No pooling, so Close really closes the file as the original library does.
            return new SqliteConnectionStringBuilder { DataSource = connectionString.Substring(UriPrefix.Length), Pooling = false }.ToString();
        }
    }
}
