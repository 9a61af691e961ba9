// Stand-in for ServiceStack.OrmLite (not served by the package registry here), written on MySqlConnector.
// The reads and writes on an open connection.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace ServiceStack.OrmLite
{
    public static class OrmLiteExtensions
    {
        public static SqlExpression<T> From<T>(this IDbConnection db)
        {
            return new SqlExpression<T>();
        }

        /// <summary>All rows.</summary>
        public static List<T> Select<T>(this IDbConnection db)
        {
            return db.Select(db.From<T>());
        }

        public static List<T> Select<T>(this IDbConnection db, Expression<Func<T, bool>> predicate)
        {
            return db.Select(db.From<T>().And(predicate));
        }

        /// <summary>The rows the query finds (all rows when it has no predicate).</summary>
        public static List<T> Select<T>(this IDbConnection db, SqlExpression<T> query)
        {
            var result = new List<T>();
            using (var command = Command(db, query.ToSelectStatement(), query.Params))
            using (var reader = command.ExecuteReader())
            {
                var fields = Enumerable.Range(0, reader.FieldCount).Select(i => query.Model.ByColumn(reader.GetName(i))).ToArray();
                while (reader.Read())
                {
                    var row = Activator.CreateInstance<T>();
                    for (var i = 0; i < fields.Length; i++)
                    {
                        fields[i]?.SetFromDb(row, reader.GetValue(i));
                    }

                    result.Add(row);
                }
            }

            return result;
        }

        public static long Count<T>(this IDbConnection db)
        {
            return Count(db, db.From<T>());
        }

        public static long Count<T>(this IDbConnection db, Expression<Func<T, bool>> predicate)
        {
            return Count(db, db.From<T>().And(predicate));
        }

        /// <summary>Deletes the rows the query's predicate finds (every row when it has none); returns how many.</summary>
        public static int Delete<T>(this IDbConnection db, SqlExpression<T> query)
        {
            using (var command = Command(db, "DELETE FROM " + query.Model.Table + query.WhereClause, query.Params))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>Writes every mapped column but Id to the row with the same Id; returns the rows matched.</summary>
        public static int Update<T>(this IDbConnection db, T row)
        {
            var model = ModelDefinition.For(row.GetType());
            var id = model.RequireId();
            var fields = model.Fields.Where(f => f != id).ToList();
            var values = fields.Select(f => f.GetParamValue(row)).ToList();
            values.Add(id.GetParamValue(row));
            var sql = "UPDATE " + model.Table + " SET "
                      + string.Join(", ", fields.Select((f, i) => f.QuotedColumn + " = @p" + i))
                      + " WHERE " + id.QuotedColumn + " = @p" + fields.Count;
            using (var command = Command(db, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>Id 0: inserts the row and sets its Id from LAST_INSERT_ID(), returns true. Else updates it by Id, returns false.</summary>
        public static bool Save<T>(this IDbConnection db, T row)
        {
            var model = ModelDefinition.For(row.GetType());
            var id = model.RequireId();
            // The Id value alone decides between insert and update. A non-zero Id whose row is
            // missing gets an UPDATE that matches nothing and no insert. ServiceStack's Save
            // instead looks the row up by Id first and inserts when it is absent.
            if (Convert.ToInt64(id.Property.GetValue(row)) != 0)
            {
                db.Update(row);
                return false;
            }

            // The Id column is always left out of the INSERT here, so the table must generate it.
            // ServiceStack's OrmLite leaves it out only for an [AutoIncrement] key and otherwise
            // writes the given Id.
            var fields = model.Fields.Where(f => f != id).ToList();
            var sql = "INSERT INTO " + model.Table + " (" + string.Join(", ", fields.Select(f => f.QuotedColumn))
                      + ") VALUES (" + string.Join(", ", fields.Select((f, i) => "@p" + i)) + ")";
            using (var command = Command(db, sql, fields.Select(f => f.GetParamValue(row)).ToList()))
            {
                command.ExecuteNonQuery();
            }

            using (var command = Command(db, "SELECT LAST_INSERT_ID()", new object[0]))
            {
                id.SetFromDb(row, command.ExecuteScalar());
            }

            return true;
        }

        private static long Count<T>(IDbConnection db, SqlExpression<T> query)
        {
            using (var command = Command(db, "SELECT COUNT(*) FROM " + query.Model.Table + query.WhereClause, query.Params))
            {
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        private static IDbCommand Command(IDbConnection db, string sql, IReadOnlyList<object> values)
        {
            var command = db.CreateCommand();
            command.CommandText = sql;
            for (var i = 0; i < values.Count; i++)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i];
                command.Parameters.Add(parameter);
            }

            return command;
        }
    }
}
