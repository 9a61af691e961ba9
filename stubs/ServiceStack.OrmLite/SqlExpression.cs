// Stand-in for ServiceStack.OrmLite (not served by the package registry here), written on MySqlConnector.
// A query on one table: a WHERE built from predicates (values always as parameters @p0, @p1, ...),
// an ORDER BY, LIMIT/OFFSET.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace ServiceStack.OrmLite
{
    public class SqlExpression<T>
    {
        private readonly List<object> _params = new List<object>();
        private string _where;
        private string _lastOp;
        private string _orderBy;
        private int? _skip;
        private int? _take;

        internal ModelDefinition Model { get; } = ModelDefinition.For(typeof(T));

        internal IReadOnlyList<object> Params => _params;

        /// <summary>(what was there) AND (predicate); just (predicate) when nothing was there.</summary>
        public SqlExpression<T> And(Expression<Func<T, bool>> predicate)
        {
            return Append("AND", predicate);
        }

        /// <summary>(what was there) OR (predicate); just (predicate) when nothing was there.</summary>
        public SqlExpression<T> Or(Expression<Func<T, bool>> predicate)
        {
            return Append("OR", predicate);
        }

        public SqlExpression<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            _orderBy = Column(StripConvert(keySelector.Body)) + " DESC";
            return this;
        }

        public SqlExpression<T> Skip(int rows)
        {
            _skip = rows;
            return this;
        }

        public SqlExpression<T> Take(int rows)
        {
            _take = rows;
            return this;
        }

        internal string WhereClause => _where == null ? "" : " WHERE " + _where;

        internal string ToSelectStatement()
        {
            var sql = "SELECT " + Model.ColumnList + " FROM " + Model.Table + WhereClause;
            if (_orderBy != null)
            {
                sql += " ORDER BY " + _orderBy;
            }

            if (_take != null || _skip != null)
            {
                sql += " LIMIT " + (_take.HasValue ? _take.Value.ToString() : "18446744073709551615");
                if (_skip != null)
                {
                    sql += " OFFSET " + _skip.Value;
                }
            }

            return sql;
        }

        private SqlExpression<T> Append(string op, Expression<Func<T, bool>> predicate)
        {
            var condition = "(" + new PredicateWriter(this, predicate.Parameters[0]).Write(predicate.Body) + ")";
            if (_where == null)
            {
                _where = condition;
            }
            else
            {
                // (a OR b) OR c is a OR b OR c: only a change of operator needs the old part wrapped,
                // which keeps long id lists flat.
                _where = (_lastOp == null || _lastOp == op ? _where : "(" + _where + ")") + " " + op + " " + condition;
                _lastOp = op;
            }

            return this;
        }

        private string AddParam(object value)
        {
            _params.Add(FieldDefinition.ToParamValue(value));
            return "@p" + (_params.Count - 1);
        }

        private string Column(Expression e)
        {
            var member = e as MemberExpression;
            var field = member != null && member.Expression is ParameterExpression ? Model.ByProperty(member.Member.Name) : null;
            if (field == null)
            {
                throw new NotSupportedException("Not a mapped column of " + typeof(T).Name + ": " + e);
            }

            return field.QuotedColumn;
        }

        private static Expression StripConvert(Expression e)
        {
            while (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked)
            {
                e = ((UnaryExpression)e).Operand;
            }

            return e;
        }

        /// <summary>Turns a predicate into SQL; every part that does not use the row is evaluated and sent as a parameter.</summary>
        private sealed class PredicateWriter : ExpressionVisitor
        {
            private readonly SqlExpression<T> _query;
            private readonly ParameterExpression _row;
            private bool _usesRow;

            public PredicateWriter(SqlExpression<T> query, ParameterExpression row)
            {
                _query = query;
                _row = row;
            }

            public string Write(Expression e)
            {
                if (!UsesRow(e))
                {
                    return _query.AddParam(Evaluate(e));
                }

                switch (e.NodeType)
                {
                    case ExpressionType.AndAlso:
                        return Binary((BinaryExpression)e, "AND");
                    case ExpressionType.OrElse:
                        return Binary((BinaryExpression)e, "OR");
                    case ExpressionType.Equal:
                        return Comparison((BinaryExpression)e, "=", "IS NULL");
                    case ExpressionType.NotEqual:
                        return Comparison((BinaryExpression)e, "<>", "IS NOT NULL");
                    case ExpressionType.LessThan:
                        return Binary((BinaryExpression)e, "<");
                    case ExpressionType.LessThanOrEqual:
                        return Binary((BinaryExpression)e, "<=");
                    case ExpressionType.GreaterThan:
                        return Binary((BinaryExpression)e, ">");
                    case ExpressionType.GreaterThanOrEqual:
                        return Binary((BinaryExpression)e, ">=");
                    case ExpressionType.Not:
                        return "NOT (" + Write(((UnaryExpression)e).Operand) + ")";
                    case ExpressionType.Convert:
                    case ExpressionType.ConvertChecked:
                        return Write(((UnaryExpression)e).Operand);
                    case ExpressionType.MemberAccess:
                        return _query.Column(e); // a bare bool column reads as true when non-zero
                    case ExpressionType.Call:
                        return Call((MethodCallExpression)e);
                }

                throw new NotSupportedException("Not supported in a predicate: " + e);
            }

            private string Binary(BinaryExpression e, string op)
            {
                return "(" + Write(e.Left) + " " + op + " " + Write(e.Right) + ")";
            }

            private string Comparison(BinaryExpression e, string op, string nullTest)
            {
                // The side that does not use the row is evaluated once; null means IS NULL / IS NOT NULL.
                var valueOnLeft = !UsesRow(e.Left);
                if (!valueOnLeft && UsesRow(e.Right))
                {
                    return Binary(e, op);
                }

                var value = Evaluate(valueOnLeft ? e.Left : e.Right);
                var column = Write(valueOnLeft ? e.Right : e.Left);
                return value == null
                    ? "(" + column + " " + nullTest + ")"
                    : "(" + column + " " + op + " " + _query.AddParam(value) + ")";
            }

            private string Call(MethodCallExpression e)
            {
                if (e.Method.DeclaringType == typeof(string) && e.Method.Name == "Contains" && e.Arguments.Count == 1
                    && e.Object != null && !UsesRow(e.Arguments[0]))
                {
                    var value = (string)Evaluate(e.Arguments[0]);
                    var pattern = value == null ? null : "%" + value.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%";
                    return "(" + Write(e.Object) + " LIKE " + _query.AddParam(pattern) + ")";
                }

                // Only string.Contains with an argument that does not use the row becomes SQL in
                // this stub. ServiceStack's OrmLite also translates calls such as StartsWith,
                // EndsWith and a collection's Contains (as IN), which throw here.
                throw new NotSupportedException("Not supported in a predicate: " + e);
            }

            private bool UsesRow(Expression e)
            {
                _usesRow = false;
                Visit(e);
                return _usesRow;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                _usesRow |= node == _row;
                return node;
            }

            private static object Evaluate(Expression e)
            {
                var constant = e as ConstantExpression;
                if (constant != null)
                {
                    return constant.Value;
                }

                // Captured locals and their members (closure.id, closure.trip.UserId) without compiling.
                var member = e as MemberExpression;
                if (member != null)
                {
                    var owner = member.Expression == null ? null : Evaluate(member.Expression);
                    var field = member.Member as FieldInfo;
                    if (field != null)
                    {
                        return field.GetValue(owner);
                    }

                    var property = member.Member as PropertyInfo;
                    if (property != null)
                    {
                        return property.GetValue(owner);
                    }
                }

                return Expression.Lambda(e).Compile().DynamicInvoke();
            }
        }
    }
}
