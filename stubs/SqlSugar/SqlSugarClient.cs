// Stands in for the SqlSugar ORM, which the package registry here does not serve: only the
// members that DBLibrary calls, handing the work to linq2db over MySqlConnector.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider.MySql;
using LinqToDB.Mapping;
using MySqlConnector;

namespace SqlSugar
{
    /// <summary>
    /// One client over one connection string. linq2db's DataContext opens a connection for each
    /// command and closes it afterwards, which is what IsAutoCloseConnection asks for.
    /// </summary>
    public class SqlSugarClient
    {
        /// <summary>Strings without a length would be varchar(4000), too wide for a MariaDB row.</summary>
        public const int DefaultStringLength = 255;

        internal readonly DataContext Context;
        public ConnectionConfig CurrentConnectionConfig { get; }
        public AdoProvider Ado { get; }
        public DbMaintenanceProvider DbMaintenance { get; }
        public CodeFirstProvider CodeFirst { get; }
        public ContextMethods Utilities { get; } = new ContextMethods();

        public SqlSugarClient(ConnectionConfig config)
        {
            // SqlSugar itself serves many database types. This stub accepts DbType.MySql only and
            // throws for every other one.
            if (config.DbType != DbType.MySql)
                throw new NotSupportedException("This SqlSugar stand-in only reaches MySQL, not " + config.DbType);
            CurrentConnectionConfig = config;
            var schema = new MappingSchema();
            schema.SetDataType(typeof(string), new LinqToDB.SqlQuery.SqlDataType(DataType.NVarChar, typeof(string), DefaultStringLength));
            // The SQL dialect is always MariaDB 10, whatever server the connection string reaches.
            // The config's IsAutoCloseConnection is never read, so setting it false does not keep
            // one connection open across commands as it does in SqlSugar.
            Context = new DataContext(new DataOptions()
                .UseMySql(config.ConnectionString, MySqlVersion.MariaDB10, MySqlProvider.MySqlConnector)
                .UseMappingSchema(schema));
            Ado = new AdoProvider(Context);
            DbMaintenance = new DbMaintenanceProvider(this);
            CodeFirst = new CodeFirstProvider(Context);
        }

        public SugarQueryable<T> Queryable<T>() where T : class
        {
            return new SugarQueryable<T>(Context.GetTable<T>());
        }

        public SugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, object[]>> joinExpression)
        {
            var join = Rows.Read(joinExpression);
            var rows = Table<T>().Join(Table<T2>(), join[0].Item1,
                Expression.Lambda<Func<T, T2, bool>>(join[0].Item2, joinExpression.Parameters),
                (a, b) => new JoinRow<T, T2> { A = a, B = b });
            return new SugarQueryable<T, T2>(rows);
        }

        public SugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, object[]>> joinExpression)
        {
            var join = Rows.Read(joinExpression);
            var p = joinExpression.Parameters;
            var first = Table<T>().Join(Table<T2>(), join[0].Item1,
                Expression.Lambda<Func<T, T2, bool>>(join[0].Item2, p[0], p[1]),
                (a, b) => new JoinRow<T, T2> { A = a, B = b });
            // The second condition names all three tables: a and b become members of the first join's row.
            var row = Expression.Parameter(typeof(JoinRow<T, T2>), "ab");
            var second = Rows.Replace(join[1].Item2, p, Expression.Property(row, "A"), Expression.Property(row, "B"), p[2]);
            var rows = first.Join(Table<T3>(), join[1].Item1,
                Expression.Lambda<Func<JoinRow<T, T2>, T3, bool>>(second, row, p[2]),
                (ab, c) => new JoinRow<T, T2, T3> { A = ab.A, B = ab.B, C = c });
            return new SugarQueryable<T, T2, T3>(rows);
        }

        /// <summary>The table of T, for join members that carry no class constraint.</summary>
        private IQueryable<T> Table<T>()
        {
            var getTable = typeof(DataExtensions).GetMethods().Single(m => m.Name == nameof(DataExtensions.GetTable) && m.GetParameters().Length == 1);
            return (IQueryable<T>)getTable.MakeGenericMethod(typeof(T)).Invoke(null, new object[] { Context });
        }

        public SugarInsertable<T> Insertable<T>(T entity) where T : class, new()
        {
            return new SugarInsertable<T>(Context, new[] { entity });
        }

        public SugarInsertable<T> Insertable<T>(T[] entities) where T : class, new()
        {
            return new SugarInsertable<T>(Context, entities);
        }

        public SugarDeleteable<T> Deleteable<T>() where T : class, new()
        {
            return new SugarDeleteable<T>(Context, null);
        }

        public SugarDeleteable<T> Deleteable<T>(T entity) where T : class, new()
        {
            return new SugarDeleteable<T>(Context, new List<T> { entity });
        }

        public SugarDeleteable<T> Deleteable<T>(List<T> entities) where T : class, new()
        {
            return new SugarDeleteable<T>(Context, entities);
        }

        /// <summary>Deletes the row whose primary key is primaryKeyValue.</summary>
        public SugarDeleteable<T> Deleteable<T>(object primaryKeyValue) where T : class, new()
        {
            return new SugarDeleteable<T>(Context, null).In(new[] { primaryKeyValue });
        }

        public SugarUpdateable<T> Updateable<T>() where T : class, new()
        {
            return new SugarUpdateable<T>(Context, null);
        }

        public SugarUpdateable<T> Updateable<T>(T entity) where T : class, new()
        {
            return new SugarUpdateable<T>(Context, entity);
        }

        /// <summary>The object's members name the columns to write; its primary key member picks the row.</summary>
        public SugarUpdateable<T> Updateable<T>(object columns) where T : class, new()
        {
            return new SugarUpdateable<T>(Context, columns);
        }
    }

    public class AdoProvider
    {
        private readonly DataContext _context;
        internal AdoProvider(DataContext context) { _context = context; }

        private static DataParameter[] ToDataParameters(SugarParameter[] parameters)
        {
            return (parameters ?? new SugarParameter[0]).Select(p => new DataParameter(p.ParameterName, p.Value)).ToArray();
        }

        public int ExecuteCommand(string sql, params SugarParameter[] parameters)
        {
            return _context.Execute(sql, ToDataParameters(parameters));
        }

        public Task<List<T>> SqlQueryAsync<T>(string sql, SugarParameter[] parameters)
        {
            return _context.QueryToListAsync<T>(sql, ToDataParameters(parameters));
        }

        public DataTable GetDataTable(string sql, params SugarParameter[] parameters)
        {
            var table = new DataTable();
            using (var reader = _context.ExecuteReader(sql, ToDataParameters(parameters)))
                table.Load(reader.Reader);
            return table;
        }
    }

    public class ContextMethods
    {
        /// <summary>One T a row; each column's value goes to the public property of its name.</summary>
        public List<T> DataTableToList<T>(DataTable table)
        {
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                var item = Activator.CreateInstance<T>();
                foreach (DataColumn column in table.Columns)
                {
                    var property = typeof(T).GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (property != null && row[column] != DBNull.Value)
                        property.SetValue(item, Convert.ChangeType(row[column], Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));
                }
                list.Add(item);
            }
            return list;
        }
    }

    public class DbMaintenanceProvider
    {
        private readonly SqlSugarClient _client;
        internal DbMaintenanceProvider(SqlSugarClient client) { _client = client; }

        /// <summary>Creates the connection string's database when it is missing.</summary>
        public bool CreateDatabase()
        {
            var builder = new MySqlConnectionStringBuilder(_client.CurrentConnectionConfig.ConnectionString);
            var database = builder.Database;
            builder.Database = "";
            using (var connection = new MySqlConnection(builder.ConnectionString))
            using (var command = new MySqlCommand("CREATE DATABASE IF NOT EXISTS `" + database.Replace("`", "``") + "`", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            return true;
        }

        /// <summary>The base tables of the current database (views left out).</summary>
        public List<DbTableInfo> GetTableInfoList()
        {
            return _client.Context.Query<DbTableInfo>(
                "SELECT TABLE_NAME AS Name FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'BASE TABLE'").ToList();
        }
    }

    public class CodeFirstProvider
    {
        private readonly DataContext _context;
        internal CodeFirstProvider(DataContext context) { _context = context; }

        /// <summary>Creates each entity's table when it does not exist yet.</summary>
        public void InitTables(params Type[] entityTypes)
        {
            var create = typeof(CodeFirstProvider).GetMethod(nameof(CreateTable), BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var type in entityTypes)
                create.MakeGenericMethod(type).Invoke(this, null);
        }

        private void CreateTable<T>() where T : class
        {
            // This only creates tables that are missing and leaves an existing table as it is.
            // SqlSugar's InitTables also adds entity columns that an existing table lacks, so a
            // new property here gets no column.
            _context.CreateTable<T>(tableOptions: TableOptions.CreateIfNotExists);
        }
    }
}
