// Stands in for the SqlSugar ORM, which the package registry here does not serve: only the
// members that DBLibrary calls, handing the work to linq2db over MySqlConnector.
using System;
using LinqToDB.Mapping;

namespace SqlSugar
{
    /// <summary>Maps a class to a table; every public property is a column unless ignored.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class SugarTable : TableAttribute
    {
        public SugarTable(string tableName) : base(tableName)
        {
            IsColumnAttributeRequired = false;
        }
    }

    /// <summary>Column options, read by linq2db through its own ColumnAttribute.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class SugarColumn : ColumnAttribute
    {
        public bool IsNullable { get => CanBeNull; set => CanBeNull = value; }
        public bool IsIgnore { get => !IsColumn; set => IsColumn = !value; }
        /// <summary>The column's type in CREATE TABLE, e.g. "longblob".</summary>
        public string ColumnDataType { get => DbType; set => DbType = value; }
    }

    public enum DbType { MySql, SqlServer, Sqlite }

    public enum InitKeyType { Attribute }

    public enum JoinType { Inner, Left, Right }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }
        public DbType DbType { get; set; }
        public bool IsAutoCloseConnection { get; set; }
        public InitKeyType InitKeyType { get; set; }
    }

    public class SugarParameter
    {
        public SugarParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class DbTableInfo
    {
        public string Name { get; set; }
    }

    /// <summary>Lets an async method hand back a value, as an out parameter would.</summary>
    public class RefAsync<T>
    {
        public T Value { get; set; }
        public static implicit operator RefAsync<T>(T value) => new RefAsync<T> { Value = value };
        public static implicit operator T(RefAsync<T> r) => r.Value;
        public override string ToString() => Value?.ToString();
    }
}

namespace SqlSugar.Extensions
{
    public static class UtilExtensions
    {
        public static decimal ObjToDecimal(this object thisValue)
        {
            return thisValue != null && decimal.TryParse(thisValue.ToString(), out var result) ? result : 0;
        }

        public static int ObjToInt(this object thisValue)
        {
            return (int)thisValue.ObjToDecimal();
        }
    }
}
