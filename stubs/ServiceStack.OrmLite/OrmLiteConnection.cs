// Stand-in for ServiceStack.OrmLite's connection factory, connection and SQLite dialect (OrmLite is not served):
// opens a Microsoft.Data.Sqlite connection and remembers its open transaction, so every command OrmLite runs on it
// joins that transaction.
using System;
using System.Data;
using Microsoft.Data.Sqlite;

namespace ServiceStack.OrmLite
{
    public interface IOrmLiteDialectProvider
    {
        IDbConnection CreateConnection(string connectionString);
    }

    public class SqliteOrmLiteDialectProvider : IOrmLiteDialectProvider
    {
        private static readonly object Sync = new object();
        private static bool _initialized;

        public IDbConnection CreateConnection(string connectionString)
        {
            lock (Sync)
            {
                if (!_initialized)
                {
                    // The system SQLite library ("sqlite3"; libsqlite3.so.0 under Mono).
                    SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3());
                    _initialized = true;
                }
            }
            return new SqliteConnection(connectionString);
        }
    }

    public static class SqliteDialect
    {
        public static IOrmLiteDialectProvider Provider { get; } = new SqliteOrmLiteDialectProvider();
    }

    public class OrmLiteConnectionFactory
    {
        private readonly string _connectionString;
        private readonly IOrmLiteDialectProvider _dialectProvider;

        public OrmLiteConnectionFactory(string connectionString, IOrmLiteDialectProvider dialectProvider)
        {
            _connectionString = connectionString;
            _dialectProvider = dialectProvider;
        }

        public IDbConnection OpenDbConnection()
        {
            var connection = new OrmLiteConnection(_dialectProvider.CreateConnection(_connectionString));
            connection.Open();
            return connection;
        }
    }

    public class OrmLiteConnection : IDbConnection
    {
        public OrmLiteConnection(IDbConnection connection)
        {
            DbConnection = connection;
        }

        public IDbConnection DbConnection { get; }

        public IDbTransaction Transaction { get; internal set; }

        public string ConnectionString
        {
            get => DbConnection.ConnectionString;
            set => DbConnection.ConnectionString = value;
        }

        public int ConnectionTimeout => DbConnection.ConnectionTimeout;
        public string Database => DbConnection.Database;
        public ConnectionState State => DbConnection.State;

        public IDbTransaction BeginTransaction() => BeginTransaction(IsolationLevel.Unspecified);

        public IDbTransaction BeginTransaction(IsolationLevel il) =>
            Transaction = new OrmLiteTransaction(this, DbConnection.BeginTransaction(il));

        public void ChangeDatabase(string databaseName) => DbConnection.ChangeDatabase(databaseName);
        public void Close() => DbConnection.Close();
        public void Open() => DbConnection.Open();

        public IDbCommand CreateCommand()
        {
            var command = DbConnection.CreateCommand();
            command.Transaction = (Transaction as OrmLiteTransaction)?.Inner;
            return command;
        }

        public void Dispose()
        {
            Transaction?.Dispose();
            DbConnection.Dispose();
        }
    }

    public class OrmLiteTransaction : IDbTransaction
    {
        private readonly OrmLiteConnection _connection;

        public OrmLiteTransaction(OrmLiteConnection connection, IDbTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        public IDbTransaction Inner { get; }
        public IDbConnection Connection => _connection;
        public IsolationLevel IsolationLevel => Inner.IsolationLevel;

        public void Commit()
        {
            Inner.Commit();
            Dispose();
        }

        public void Rollback()
        {
            Inner.Rollback();
            Dispose();
        }

        public void Dispose()
        {
            Inner.Dispose();
            if (_connection.Transaction == this) _connection.Transaction = null;
        }
    }
}
