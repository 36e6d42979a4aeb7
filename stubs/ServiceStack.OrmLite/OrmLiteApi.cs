// Stand-in for ServiceStack.OrmLite's read and write API on IDbConnection (OrmLite is not served): builds SQL for the
// model's table with every value passed as a parameter, runs it on the connection and maps the rows back to objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace ServiceStack.OrmLite
{
    public static class OrmLiteApi
    {
        public static SqlExpression<T> From<T>(this IDbConnection db) => new SqlExpression<T>();

        /// <summary>
        /// Only begins the transaction: commands built later here are not given it, whereas OrmLite
        /// attaches its open transaction to each command it runs.
        /// </summary>
        public static IDbTransaction OpenTransaction(this IDbConnection db) => db.BeginTransaction();

        public static List<T> Select<T>(this IDbConnection db, Expression<Func<T, bool>> predicate) =>
            db.Select(db.From<T>().Where(predicate));

        public static List<T> Select<T>(this IDbConnection db, SqlExpression<T> expression)
        {
            return Read(db, expression, reader =>
            {
                var result = new List<T>();
                while (reader.Read())
                {
                    var row = Activator.CreateInstance<T>();
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        // Every column must match a field name or First throws, whereas OrmLite
                        // skips columns it cannot map.
                        expression.ModelDef.FieldDefinitions.First(f => f.FieldName == reader.GetName(i))
                            .SetValue(row, reader.GetValue(i));
                    }
                    result.Add(row);
                }
                return result;
            });
        }

        /// <summary>As Select: the models used here have no [Reference] members to load.</summary>
        public static List<T> LoadSelect<T>(this IDbConnection db, Expression<Func<T, bool>> predicate = null) =>
            db.Select(db.From<T>().Where(predicate));

        /// <summary>
        /// Reads every matching row and keeps the first, whereas OrmLite limits the query to one
        /// row.
        /// </summary>
        public static T Single<T>(this IDbConnection db, Expression<Func<T, bool>> predicate) =>
            db.Select(predicate).FirstOrDefault();

        public static List<T> Column<T>(this IDbConnection db, ISqlExpression expression)
        {
            return Read(db, expression, reader =>
            {
                var result = new List<T>();
                while (reader.Read())
                {
                    result.Add((T) OrmLiteUtils.FromDbValue(reader.GetValue(0), typeof(T)));
                }
                return result;
            });
        }

        /// <summary>Groups the values of the second column by the first one.</summary>
        public static Dictionary<TKey, List<TValue>> Lookup<TKey, TValue>(this IDbConnection db, ISqlExpression expression)
        {
            return Read(db, expression, reader =>
            {
                var result = new Dictionary<TKey, List<TValue>>();
                while (reader.Read())
                {
                    var key = (TKey) OrmLiteUtils.FromDbValue(reader.GetValue(0), typeof(TKey));
                    if (!result.TryGetValue(key, out var values))
                    {
                        result[key] = values = new List<TValue>();
                    }
                    values.Add((TValue) OrmLiteUtils.FromDbValue(reader.GetValue(1), typeof(TValue)));
                }
                return result;
            });
        }

        /// <summary>Inserts a row whose key is new (an auto-increment key of 0 is set from the database), else
        /// updates it. Returns true when inserted.</summary>
        public static bool Save<T>(this IDbConnection db, T obj)
        {
            var model = ModelDefinition.For(typeof(T));
            var pk = model.PrimaryKey;
            var table = OrmLiteUtils.Quote(model.ModelName);
            var key = pk.GetValue(obj);
            var isNew = pk.AutoIncrement
                ? Convert.ToInt64(key) == 0
                : Convert.ToInt64(Scalar(db, "SELECT COUNT(*) FROM " + table + " WHERE " + OrmLiteUtils.Quote(pk.FieldName) + " = @p0",
                    new Dictionary<string, object> { ["@p0"] = key })) == 0;
            var fields = model.FieldDefinitions.Where(f => !(f.IsPrimaryKey && pk.AutoIncrement)).ToList();
            var parameters = fields.Select((f, i) => new { Name = "@p" + i, Value = f.GetValue(obj) })
                .ToDictionary(p => p.Name, p => p.Value);
            if (isNew)
            {
                Execute(db, "INSERT INTO " + table + " (" + string.Join(", ", fields.Select(f => OrmLiteUtils.Quote(f.FieldName))) +
                            ") VALUES (" + string.Join(", ", parameters.Keys) + ")", parameters);
                if (pk.AutoIncrement)
                {
                    pk.SetValue(obj, Scalar(db, "SELECT last_insert_rowid()", new Dictionary<string, object>()));
                }
                return true;
            }

            var updated = fields.Where(f => !f.IsPrimaryKey).ToList();
            parameters = updated.Select((f, i) => new { Name = "@p" + i, Value = f.GetValue(obj) })
                .ToDictionary(p => p.Name, p => p.Value);
            parameters["@pk"] = key;
            Execute(db, "UPDATE " + table + " SET " +
                        string.Join(", ", updated.Select((f, i) => OrmLiteUtils.Quote(f.FieldName) + " = @p" + i)) +
                        " WHERE " + OrmLiteUtils.Quote(pk.FieldName) + " = @pk", parameters);
            return false;
        }

        /// <summary>Saves each row; returns the number of rows inserted.</summary>
        public static int SaveAll<T>(this IDbConnection db, IEnumerable<T> objs) => objs.Count(o => db.Save(o));

        public static int DeleteByIds<T>(this IDbConnection db, IEnumerable idValues)
        {
            var model = ModelDefinition.For(typeof(T));
            var parameters = idValues.Cast<object>().Select((v, i) => new { Name = "@p" + i, Value = OrmLiteUtils.ToDbValue(v) })
                .ToDictionary(p => p.Name, p => p.Value);
            if (parameters.Count == 0) return 0;
            return Execute(db, "DELETE FROM " + OrmLiteUtils.Quote(model.ModelName) + " WHERE " +
                               OrmLiteUtils.Quote(model.PrimaryKey.FieldName) + " IN (" + string.Join(", ", parameters.Keys) + ")",
                parameters);
        }

        public static bool CreateTableIfNotExists<T>(this IDbConnection db)
        {
            var model = ModelDefinition.For(typeof(T));
            var table = OrmLiteUtils.Quote(model.ModelName);
            if (Convert.ToInt64(Scalar(db, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @p0",
                    new Dictionary<string, object> { ["@p0"] = model.ModelName })) > 0)
            {
                return false;
            }

            var columns = model.FieldDefinitions.Select(f => OrmLiteUtils.Quote(f.FieldName) + " " +
                (f.IsPrimaryKey && f.AutoIncrement ? "INTEGER PRIMARY KEY AUTOINCREMENT" :
                    OrmLiteUtils.ColumnType(f.Property.PropertyType) + (f.IsPrimaryKey ? " PRIMARY KEY" : "") +
                    (f.IsRequired ? " NOT NULL" : "") + (f.IsUnique ? " UNIQUE" : "")));
            Execute(db, "CREATE TABLE " + table + " (" + string.Join(", ", columns) + ")", new Dictionary<string, object>());
            foreach (var field in model.FieldDefinitions.Where(f => f.IsIndexed))
            {
                Execute(db, "CREATE INDEX " + OrmLiteUtils.Quote("idx_" + model.ModelName + "_" + field.FieldName) + " ON " + table +
                            " (" + OrmLiteUtils.Quote(field.FieldName) + ")", new Dictionary<string, object>());
            }
            return true;
        }

        public static T Scalar<T>(this IDbConnection db, string sql) =>
            (T) OrmLiteUtils.FromDbValue(Scalar(db, sql, new Dictionary<string, object>()), typeof(T));

        public static int ExecuteSql(this IDbConnection db, string sql) => Execute(db, sql, new Dictionary<string, object>());

        private static IDbCommand Command(IDbConnection db, string sql, IDictionary<string, object> parameters)
        {
            var command = db.CreateCommand();
            command.CommandText = sql;
            foreach (var p in parameters)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = p.Key;
                parameter.Value = p.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        private static TResult Read<TResult>(IDbConnection db, ISqlExpression expression, Func<IDataReader, TResult> read)
        {
            using (var command = Command(db, expression.ToSelectStatement(), expression.Params))
            using (var reader = command.ExecuteReader())
            {
                return read(reader);
            }
        }

        private static object Scalar(IDbConnection db, string sql, IDictionary<string, object> parameters)
        {
            using (var command = Command(db, sql, parameters)) return command.ExecuteScalar();
        }

        private static int Execute(IDbConnection db, string sql, IDictionary<string, object> parameters)
        {
            using (var command = Command(db, sql, parameters)) return command.ExecuteNonQuery();
        }
    }
}
