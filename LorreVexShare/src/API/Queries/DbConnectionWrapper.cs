using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace LorreVex.Share.API.Queries
{
    /// <summary>
    /// Hands a query an open connection: the caller's own when it passes one, which is left as the
    /// caller had it, or else a new one from <see cref="ConnectionString"/>, closed on Dispose.
    /// </summary>
    public class DbConnectionWrapper : IDisposable
    {
        /// <summary>
        /// Process-wide; the last writer wins.
        /// </summary>
        public static string ConnectionString { get; set; }

        private readonly bool _ownsConnection;
        private readonly bool _openedConnection;

        public DbConnection Connection { get; }

        public DbConnectionWrapper(DbConnection currentDbConnection)
        {
            if (currentDbConnection == null)
            {
                if (string.IsNullOrEmpty(ConnectionString))
                {
                    throw new InvalidOperationException("DbConnectionWrapper.ConnectionString is not set");
                }
                Connection = new SqliteConnection(ConnectionString);
                _ownsConnection = true;
            }
            else
            {
                Connection = currentDbConnection;
            }
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
                _openedConnection = true;
            }
        }

        public void Dispose()
        {
            if (_openedConnection)
            {
                Connection.Close();
            }
            if (_ownsConnection)
            {
                Connection.Dispose();
            }
        }
    }
}
