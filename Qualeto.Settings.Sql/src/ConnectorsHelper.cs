using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Qualeto.CSCommon;
using Qualeto.Settings.Interfaces;
using ServiceStack.OrmLite;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Opens the connector settings database (a SQLite file in the configuration folder, or a shared
    /// in-memory database), creates its tables and wraps each use in a transaction.
    /// </summary>
    public static class ConnectorsHelper
    {
        private const string DatabaseFileName = "QualetoConnections.db";
        private const string InMemoryName = "QualetoConnections";
        private const long DbVersion = 1;

        private static OrmLiteConnectionFactory _factory;

        /// <summary>
        /// Keeps the in-memory database alive between the uses.
        /// </summary>
        private static IDbConnection _inMemoryConnection;

        /// <summary>
        /// Gets or sets the folder of the settings database; by default the product's configuration folder.
        /// </summary>
        public static string SettingsFolder { get; set; }

        /// <summary>
        /// Opens the settings database and creates what it lacks.
        /// </summary>
        /// <param name="inMemory"><c>True</c> to keep the settings in memory.</param>
        public static void Initialize(bool inMemory)
        {
            if (inMemory)
            {
                _factory = new OrmLiteConnectionFactory(
                    "Data Source=" + InMemoryName + ";Mode=Memory;Cache=Shared", SqliteDialect.Provider);
                _inMemoryConnection = _inMemoryConnection ?? _factory.OpenDbConnection();
            }
            else
            {
                var folder = SettingsFolder ?? QualetoConstants.QualetoConfigDirectory;
                Directory.CreateDirectory(folder);
                _factory = new OrmLiteConnectionFactory(
                    "Data Source=" + Path.Combine(folder, DatabaseFileName), SqliteDialect.Provider);
            }

            using (var db = GetSettingsDb())
            {
                db.Connection.CreateTableIfNotExists<SqlConnectorConnection>();
                db.Connection.CreateTableIfNotExists<SqlConnectionProperty>();
                if (db.Connection.Scalar<long>("PRAGMA user_version") == 0)
                {
                    db.Connection.ExecuteSql("PRAGMA user_version = " + DbVersion);
                }
                db.CommitTransaction();
            }
        }

        /// <summary>
        /// Makes an SQL connection of another connection.
        /// </summary>
        public static object Initialize(IConnectorConnection connection)
        {
            var result = SqlConnectorConnection.Create(connection) as SqlConnectorConnection;
            if (result != null)
            {
                result.Status = connection.Status;
            }
            return result;
        }

        /// <summary>
        /// Opens the settings database with a transaction; what is not committed is rolled back on dispose.
        /// </summary>
        public static SettingsDb GetSettingsDb()
        {
            if (_factory == null)
            {
                throw new InvalidOperationException(nameof(Initialize));
            }
            return new SettingsDb(_factory.OpenDbConnection());
        }

        /// <summary>
        /// An open settings database and its transaction.
        /// </summary>
        public sealed class SettingsDb : IDisposable
        {
            private IDbTransaction _transaction;

            internal SettingsDb(IDbConnection connection)
            {
                Connection = connection;
                _transaction = connection.OpenTransaction();
            }

            public IDbConnection Connection { get; }

            public string GetDbVersion()
            {
                return Connection.Scalar<long>("PRAGMA user_version").ToString();
            }

            public void CommitTransaction()
            {
                _transaction?.Commit();
                _transaction = null;
            }

            public void RollbackTransaction()
            {
                _transaction?.Rollback();
                _transaction = null;
            }

            public int DeleteByIds<T>(IEnumerable<long> ids)
            {
                return Connection.DeleteByIds<T>(ids.ToList());
            }

            public void Dispose()
            {
                RollbackTransaction();
                Connection.Dispose();
            }
        }
    }
}
