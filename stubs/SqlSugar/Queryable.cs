// Stands in for the SqlSugar ORM, which the package registry here does not serve: only the
// members that DBLibrary calls, handing the work to linq2db over MySqlConnector.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using LinqToDB;
using LinqToDB.Mapping;

namespace SqlSugar
{
    /// <summary>A query over one entity (or one projection); nothing runs until a To.../Count/Sum/Any call.</summary>
    public class SugarQueryable<T>
    {
        private IQueryable<T> _query;
        /// <summary>After Select: the rows ordered by the given text, then projected.</summary>
        private readonly Func<string, IQueryable<T>> _projected;
        private string _orderBy;

        internal SugarQueryable(IQueryable<T> query) { _query = query; }
        internal SugarQueryable(Func<string, IQueryable<T>> projected) { _projected = projected; }

        /// <summary>Reads from tableName instead of the entity's mapped table.</summary>
        public SugarQueryable<T> AS(string tableName)
        {
            _query = ((ITable<T>)_query).TableName(tableName);
            return this;
        }

        public SugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression)
        {
            if (isWhere) _query = _query.Where(expression);
            return this;
        }

        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression)
        {
            var rows = _query;
            return new SugarQueryable<TResult>(orderBy => Rows.Order(rows, orderBy).Select(expression));
        }

        /// <summary>orderByFields is SQL order text over the table's columns, such as "UpdateTime desc, StaffId".</summary>
        public SugarQueryable<T> OrderByIF(bool isOrderBy, string orderByFields)
        {
            if (isOrderBy) _orderBy = orderByFields;
            return this;
        }

        private IQueryable<T> Ordered(string orderBy)
        {
            return _projected != null ? _projected(orderBy) : Rows.Order(_query, orderBy);
        }

        public Task<List<T>> ToListAsync()
        {
            return LinqToDB.Async.AsyncExtensions.ToListAsync(Ordered(_orderBy));
        }

        /// <summary>pageIndex counts from 1; totalNumber receives the count of all matching rows.</summary>
        public async Task<List<T>> ToPageListAsync(int pageIndex, int pageSize, RefAsync<int> totalNumber)
        {
            totalNumber.Value = await CountAsync();
            return await LinqToDB.Async.AsyncExtensions.ToListAsync(Ordered(_orderBy).Skip((pageIndex - 1) * pageSize).Take(pageSize));
        }

        /// <summary>One DataTable column for each mapped column.</summary>
        public DataTable ToDataTable()
        {
            var columns = MappingSchema.Default.GetEntityDescriptor(typeof(T)).Columns;
            var table = new DataTable(typeof(T).Name);
            foreach (var column in columns)
                table.Columns.Add(column.ColumnName, Nullable.GetUnderlyingType(column.MemberType) ?? column.MemberType);
            foreach (var row in Ordered(_orderBy).ToList())
                table.Rows.Add(columns.Select(c => c.MemberAccessor.GetValue(row) ?? DBNull.Value).ToArray());
            return table;
        }

        public Task<int> CountAsync()
        {
            return LinqToDB.Async.AsyncExtensions.CountAsync(Ordered(null));
        }

        public Task<int> CountAsync(Expression<Func<T, bool>> expression)
        {
            return LinqToDB.Async.AsyncExtensions.CountAsync(Ordered(null), expression);
        }

        public async Task<int> SumAsync(Expression<Func<T, int>> expression)
        {
            return await LinqToDB.Async.AsyncExtensions.SumAsync(Ordered(null).Select(expression).Select(x => (int?)x)) ?? 0;
        }

        public bool Any(Expression<Func<T, bool>> expression)
        {
            return Ordered(null).Any(expression);
        }
    }

    /// <summary>Two joined tables; conditions and the projection name both.</summary>
    public class SugarQueryable<T, T2>
    {
        private IQueryable<JoinRow<T, T2>> _rows;
        internal SugarQueryable(IQueryable<JoinRow<T, T2>> rows) { _rows = rows; }

        public SugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression)
        {
            if (isWhere) _rows = _rows.Where(Rows.OverRow<JoinRow<T, T2>, bool>(expression));
            return this;
        }

        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression)
        {
            var rows = _rows;
            return new SugarQueryable<TResult>(orderBy => Rows.Order(rows, orderBy).Select(Rows.OverRow<JoinRow<T, T2>, TResult>(expression)));
        }
    }

    /// <summary>Three joined tables; conditions and the projection name all three.</summary>
    public class SugarQueryable<T, T2, T3>
    {
        private IQueryable<JoinRow<T, T2, T3>> _rows;
        internal SugarQueryable(IQueryable<JoinRow<T, T2, T3>> rows) { _rows = rows; }

        public SugarQueryable<T, T2, T3> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression)
        {
            if (isWhere) _rows = _rows.Where(Rows.OverRow<JoinRow<T, T2, T3>, bool>(expression));
            return this;
        }

        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression)
        {
            var rows = _rows;
            return new SugarQueryable<TResult>(orderBy => Rows.Order(rows, orderBy).Select(Rows.OverRow<JoinRow<T, T2, T3>, TResult>(expression)));
        }
    }

    public class JoinRow<T, T2>
    {
        public T A { get; set; }
        public T2 B { get; set; }
    }

    public class JoinRow<T, T2, T3>
    {
        public T A { get; set; }
        public T2 B { get; set; }
        public T3 C { get; set; }
    }

    internal static class Rows
    {
        /// <summary>
        /// Orders rows by SQL order text: comma-separated column names, each optionally followed by
        /// asc or desc. Over joined rows a name is looked up in the first table, then the second...
        /// </summary>
        public static IQueryable<TRow> Order<TRow>(IQueryable<TRow> query, string orderBy)
        {
            // This stub parses the order text instead of sending it as SQL. It understands only
            // comma-separated property names, each with an optional asc or desc. It drops any
            // prefix before the last dot and any backticks, ignores further words, and throws
            // ArgumentException for a name that matches no property. SqlSugar instead places the
            // text into the SQL ORDER BY clause as given.
            var parts = (orderBy ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                var words = parts[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var name = words[0].Split('.').Last().Trim('`');
                var x = Expression.Parameter(typeof(TRow), "x");
                var definition = typeof(TRow).IsGenericType ? typeof(TRow).GetGenericTypeDefinition() : null;
                var tables = definition == typeof(JoinRow<,>) || definition == typeof(JoinRow<,,>) ? typeof(TRow).GetProperties().Select(p => (Expression)Expression.Property(x, p)) : new[] { (Expression)x };
                var member = tables.FirstOrDefault(t => t.Type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) != null)
                    ?? throw new ArgumentException("No column " + name + " to order by", nameof(orderBy));
                var key = Expression.Lambda(Expression.PropertyOrField(member, name), x);
                var method = (i == 0 ? "OrderBy" : "ThenBy") + (words.Length > 1 && words[1].Equals("desc", StringComparison.OrdinalIgnoreCase) ? "Descending" : "");
                query = query.Provider.CreateQuery<TRow>(Expression.Call(typeof(Queryable), method, new[] { typeof(TRow), key.ReturnType }, query.Expression, Expression.Quote(key)));
            }
            return query;
        }

        /// <summary>Reads `new object[] { JoinType.Inner, a.Id == b.Id, ... }` into (join type, condition) pairs.</summary>
        public static List<Tuple<SqlJoinType, Expression>> Read(LambdaExpression joinExpression)
        {
            var items = ((NewArrayExpression)joinExpression.Body).Expressions.Select(Unbox).ToList();
            var pairs = new List<Tuple<SqlJoinType, Expression>>();
            for (int i = 0; i + 1 < items.Count; i += 2)
            {
                var joinType = (JoinType)((ConstantExpression)items[i]).Value;
                pairs.Add(Tuple.Create(joinType == JoinType.Left ? SqlJoinType.Left : joinType == JoinType.Right ? SqlJoinType.Right : SqlJoinType.Inner, items[i + 1]));
            }
            return pairs;
        }

        private static Expression Unbox(Expression e)
        {
            return e.NodeType == ExpressionType.Convert ? ((UnaryExpression)e).Operand : e;
        }

        /// <summary>Rewrites a lambda over (a, b[, c]) into one over a join row whose members A, B, C hold them.</summary>
        public static Expression<Func<TRow, TResult>> OverRow<TRow, TResult>(LambdaExpression expression)
        {
            var row = Expression.Parameter(typeof(TRow), "row");
            var members = expression.Parameters.Select((p, i) => (Expression)Expression.Property(row, "ABC"[i].ToString())).ToArray();
            return Expression.Lambda<Func<TRow, TResult>>(Replace(expression.Body, expression.Parameters, members), row);
        }

        public static Expression Replace(Expression body, ReadOnlyCollection<ParameterExpression> parameters, params Expression[] with)
        {
            return new Replacer(parameters, with).Visit(body);
        }

        private class Replacer : ExpressionVisitor
        {
            private readonly ReadOnlyCollection<ParameterExpression> _from;
            private readonly Expression[] _to;
            public Replacer(ReadOnlyCollection<ParameterExpression> from, Expression[] to) { _from = from; _to = to; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                int i = _from.IndexOf(node);
                return i >= 0 ? _to[i] : node;
            }
        }
    }
}
