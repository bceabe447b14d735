// Stands in for the SqlSugar ORM, which the package registry here does not serve: only the
// members that DBLibrary calls, handing the work to linq2db over MySqlConnector.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;

namespace SqlSugar
{
    public class SugarInsertable<T> where T : class, new()
    {
        private readonly DataContext _context;
        private readonly T[] _entities;
        internal SugarInsertable(DataContext context, T[] entities) { _context = context; _entities = entities; }

        /// <summary>Inserts the entity and returns the identity the database gave it.</summary>
        public Task<int> ExecuteReturnIdentityAsync()
        {
            return _context.InsertWithInt32IdentityAsync(_entities[0]);
        }

        /// <summary>Inserts every entity in one multi-row INSERT and returns the row count.</summary>
        public async Task<int> ExecuteCommandAsync()
        {
            var copied = await _context.BulkCopyAsync(new BulkCopyOptions { BulkCopyType = BulkCopyType.MultipleRows }, _entities);
            return (int)copied.RowsCopied;
        }
    }

    public class SugarDeleteable<T> where T : class, new()
    {
        private readonly DataContext _context;
        private readonly List<T> _entities;
        private IQueryable<T> _query;

        internal SugarDeleteable(DataContext context, List<T> entities)
        {
            _context = context;
            _entities = entities;
            _query = context.GetTable<T>();
        }

        public SugarDeleteable<T> Where(Expression<Func<T, bool>> expression)
        {
            _query = _query.Where(expression);
            return this;
        }

        /// <summary>Keeps the rows whose primary key is one of ids.</summary>
        public SugarDeleteable<T> In<TKey>(TKey[] ids)
        {
            var key = _context.MappingSchema.GetEntityDescriptor(typeof(T)).Columns.Single(c => c.IsPrimaryKey);
            var keys = Array.CreateInstance(key.MemberType, ids.Length);
            for (int i = 0; i < ids.Length; i++)
                keys.SetValue(Convert.ChangeType(ids[i], key.MemberType), i);
            var x = Expression.Parameter(typeof(T), "x");
            var contains = Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), new[] { key.MemberType },
                Expression.Constant(keys), Expression.PropertyOrField(x, key.MemberName));
            return Where(Expression.Lambda<Func<T, bool>>(contains, x));
        }

        /// <summary>True when at least one row was deleted.</summary>
        public async Task<bool> ExecuteCommandHasChangeAsync()
        {
            int count = 0;
            if (_entities == null)
                count = await _query.DeleteAsync();
            else
                foreach (var entity in _entities)
                    count += await _context.DeleteAsync(entity);
            return count > 0;
        }
    }

    /// <summary>
    /// An UPDATE built from an entity (every column), an object whose members name the columns,
    /// or SetColumns; rows are picked by Where when given, else by the primary key.
    /// </summary>
    public class SugarUpdateable<T> where T : class, new()
    {
        private readonly DataContext _context;
        private readonly object _source;
        private string _tableName;
        private Expression<Func<T, T>> _setColumns;
        private Expression<Func<T, bool>> _where;

        internal SugarUpdateable(DataContext context, object source) { _context = context; _source = source; }

        public SugarUpdateable<T> AS(string tableName)
        {
            _tableName = tableName;
            return this;
        }

        public SugarUpdateable<T> SetColumns(Expression<Func<T, T>> columns)
        {
            _setColumns = columns;
            return this;
        }

        public SugarUpdateable<T> Where(Expression<Func<T, bool>> expression)
        {
            _where = expression;
            return this;
        }

        /// <summary>whereSql is raw SQL condition text over the table's own column names.</summary>
        public SugarUpdateable<T> Where(string whereSql)
        {
            _where = x => Sql.Expr<bool>(whereSql);
            return this;
        }

        public async Task<bool> ExecuteCommandHasChangeAsync()
        {
            return await ExecuteCommandAsync() > 0;
        }

        public Task<int> ExecuteCommandAsync()
        {
            ITable<T> table = _context.GetTable<T>();
            if (_tableName != null) table = table.TableName(_tableName);
            var columns = _context.MappingSchema.GetEntityDescriptor(typeof(T)).Columns;
            var x = Expression.Parameter(typeof(T), "x");
            var setColumns = _setColumns;
            var where = _where;
            if (setColumns == null)
            {
                // Every non-key column that the source carries is written with the source's value.
                var values = columns.Where(c => !c.IsPrimaryKey && !c.IsIdentity)
                    .Select(c => new { c, value = SourceValue(c) }).Where(v => v.value != null).ToList();
                setColumns = Expression.Lambda<Func<T, T>>(Expression.MemberInit(Expression.New(typeof(T)),
                    values.Select(v => Expression.Bind(v.c.MemberInfo, Value(v.value.Item1, v.c.MemberType)))), x);
            }
            if (where == null)
            {
                var keys = columns.Where(c => c.IsPrimaryKey).Select(c =>
                    Expression.Equal(Expression.MakeMemberAccess(x, c.MemberInfo), Value(SourceValue(c).Item1, c.MemberType)));
                where = Expression.Lambda<Func<T, bool>>(keys.Aggregate(Expression.AndAlso), x);
            }
            return table.Where(where).UpdateAsync(setColumns);
        }

        /// <summary>The source's value for a column, or null when the source has no such member.</summary>
        private Tuple<object> SourceValue(ColumnDescriptor column)
        {
            if (_source is T entity) return Tuple.Create(column.MemberAccessor.GetValue(entity));
            var property = _source.GetType().GetProperty(column.MemberName);
            return property == null ? null : Tuple.Create(property.GetValue(_source));
        }

        /// <summary>A value read through a closure, so that linq2db sends it as a parameter.</summary>
        private static Expression Value(object value, Type type)
        {
            return Expression.Convert(Expression.Property(Expression.Constant(Tuple.Create(value)), "Item1"), type);
        }
    }
}
