// Stand-in for ServiceStack.OrmLite (not served by the package registry here), written on MySqlConnector.
// How a class maps to a table: table = class [Alias] or class name; columns = public read/write properties
// (property [Alias] or name), [Ignore] ones left out; the key is the property named Id.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite.MySql;

namespace ServiceStack.OrmLite
{
    internal sealed class FieldDefinition
    {
        public PropertyInfo Property;
        public string Column;
        public string QuotedColumn;

        public object GetParamValue(object row)
        {
            return ToParamValue(Property.GetValue(row));
        }

        public void SetFromDb(object row, object dbValue)
        {
            if (dbValue == null || dbValue is DBNull)
            {
                return; // the property keeps its default
            }

            Property.SetValue(row, ConvertTo(dbValue, Property.PropertyType));
        }

        internal static object ToParamValue(object value)
        {
            return value ?? DBNull.Value;
        }

        internal static object ConvertTo(object value, Type type)
        {
            // TINYINT(1) arrives as bool, TINYINT as sbyte, LAST_INSERT_ID() as ulong: the rest is a plain conversion.
            return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    internal sealed class ModelDefinition
    {
        private static readonly ConcurrentDictionary<Type, ModelDefinition> Cache = new ConcurrentDictionary<Type, ModelDefinition>();

        private ModelDefinition(Type type)
        {
            Table = Quote(type.GetCustomAttribute<AliasAttribute>()?.Name ?? type.Name);
            Fields = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                .Where(p => p.GetCustomAttribute<IgnoreAttribute>() == null)
                .Select(p =>
                {
                    var column = p.GetCustomAttribute<AliasAttribute>()?.Name ?? p.Name;
                    return new FieldDefinition { Property = p, Column = column, QuotedColumn = Quote(column) };
                })
                .ToList();
            // Only a property named exactly Id becomes the key in this stub. ServiceStack's
            // OrmLite also takes a property marked [PrimaryKey], so a class keyed that way has no
            // key here and RequireId throws.
            Id = Fields.FirstOrDefault(f => f.Property.Name == "Id");
            ColumnList = string.Join(", ", Fields.Select(f => f.QuotedColumn));
        }

        public string Table { get; }

        public List<FieldDefinition> Fields { get; }

        public FieldDefinition Id { get; }

        public string ColumnList { get; }

        public static ModelDefinition For(Type type)
        {
            return Cache.GetOrAdd(type, t => new ModelDefinition(t));
        }

        public static string Quote(string name)
        {
            return MySqlDialectProvider.Instance.GetQuotedName(name);
        }

        public FieldDefinition ByProperty(string propertyName)
        {
            return Fields.FirstOrDefault(f => f.Property.Name == propertyName);
        }

        public FieldDefinition ByColumn(string column)
        {
            return Fields.FirstOrDefault(f => string.Equals(f.Column, column, StringComparison.OrdinalIgnoreCase));
        }

        public FieldDefinition RequireId()
        {
            if (Id == null)
            {
                throw new InvalidOperationException(Table + " has no Id property");
            }

            return Id;
        }
    }
}
