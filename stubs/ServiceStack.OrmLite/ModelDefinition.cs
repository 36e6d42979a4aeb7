// Stand-in for ServiceStack.OrmLite's model definitions (OrmLite is not served): reads a class's table name, columns,
// key and indexes from its public properties and the ServiceStack.DataAnnotations attributes, and converts values
// between .NET and SQLite (Guid and DateTime as text, bool and enums as integers, other classes as JSON text).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ServiceStack.DataAnnotations;
using ServiceStack.Text;

namespace ServiceStack.OrmLite
{
    public class FieldDefinition
    {
        public PropertyInfo Property { get; set; }
        public string Name => Property.Name;
        public string FieldName { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool AutoIncrement { get; set; }
        public bool IsIndexed { get; set; }
        public bool IsUnique { get; set; }
        public bool IsRequired { get; set; }

        public object GetValue(object instance) => OrmLiteUtils.ToDbValue(Property.GetValue(instance));

        public void SetValue(object instance, object dbValue) =>
            Property.SetValue(instance, OrmLiteUtils.FromDbValue(dbValue, Property.PropertyType));
    }

    public class ModelDefinition
    {
        private static readonly ConcurrentDictionary<Type, ModelDefinition> Cache = new ConcurrentDictionary<Type, ModelDefinition>();

        public string ModelName { get; private set; }
        public List<FieldDefinition> FieldDefinitions { get; private set; }
        public FieldDefinition PrimaryKey { get; private set; }

        public FieldDefinition GetField(string name) => FieldDefinitions.FirstOrDefault(f => f.Name == name);

        public static ModelDefinition For(Type type) => Cache.GetOrAdd(type, Create);

        private static ModelDefinition Create(Type type)
        {
            var fields = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 &&
                            !p.IsDefined(typeof(IgnoreAttribute), true))
                .Select(p => new FieldDefinition
                {
                    Property = p,
                    FieldName = p.GetCustomAttribute<AliasAttribute>()?.Name ?? p.Name,
                    IsPrimaryKey = p.IsDefined(typeof(PrimaryKeyAttribute), true),
                    AutoIncrement = p.IsDefined(typeof(AutoIncrementAttribute), true),
                    IsIndexed = p.IsDefined(typeof(IndexAttribute), true),
                    IsUnique = p.IsDefined(typeof(UniqueAttribute), true),
                    IsRequired = p.IsDefined(typeof(RequiredAttribute), true),
                }).ToList();
            // As in OrmLite: the [PrimaryKey] member, else the one named Id, else the first one.
            var pk = fields.FirstOrDefault(f => f.IsPrimaryKey) ?? fields.FirstOrDefault(f => f.Name == "Id") ?? fields.First();
            pk.IsPrimaryKey = true;
            return new ModelDefinition
            {
                ModelName = type.GetCustomAttribute<AliasAttribute>()?.Name ?? type.Name,
                FieldDefinitions = fields,
                PrimaryKey = pk,
            };
        }
    }

    internal static class OrmLiteUtils
    {
        public static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        private static bool IsScalar(Type type) =>
            type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid) ||
            type == typeof(DateTime) || type == typeof(byte[]);

        /// <summary>
        /// Ignores [StringLength], so every string column is plain TEXT, whereas OrmLite sizes such
        /// columns from the attribute.
        /// </summary>
        public static string ColumnType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(byte[])) return "BLOB";
            if (type == typeof(float) || type == typeof(double) || type == typeof(decimal)) return "REAL";
            if (type.IsEnum || type.IsPrimitive) return "INTEGER";
            return "TEXT";
        }

        public static object ToDbValue(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case Guid guid: return guid.ToString("D");
                case DateTime date: return date.ToString("o", CultureInfo.InvariantCulture);
                case bool flag: return flag ? 1L : 0L;
                // Enums are stored as integers here, whereas OrmLite by default stores an enum's
                // name as text unless the enum has [Flags] or [EnumAsInt].
                case Enum e: return Convert.ToInt64(e, CultureInfo.InvariantCulture);
            }
            return IsScalar(value.GetType()) ? value : JsonSerializer.SerializeToString(value, value.GetType());
        }

        public static object FromDbValue(object value, Type type)
        {
            if (value == null || value is DBNull)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value)) return value;
            if (target == typeof(Guid)) return Guid.Parse((string) value);
            if (target == typeof(DateTime)) return DateTime.Parse((string) value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (target.IsEnum) return Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (target == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (IsScalar(target)) return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            return JsonSerializer.DeserializeFromString((string) value, target);
        }
    }
}
