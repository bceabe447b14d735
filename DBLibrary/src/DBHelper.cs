/*
 * Gives one entity type generic access to a SqlSugar-backed database: counting, summing, existence
 * checks, raw SQL, inserts, deletes, updates and filtered or paged queries. The constructor picks
 * SQLite or MySQL from the entity type's name, then GetInstance builds the client, creates the
 * database, initialises the fixed set of tables and, on MySQL only, creates two views. Every
 * public method reads the single `_db` client, which ResetDB replaces by running the same setup
 * again. Query and paging overloads share one pattern: up to nine optional filters, a projection,
 * an optional raw ORDER BY, then either a full list or one page wrapped in PageModel.
 */
using DBLibrary.Helper;
using DBLibrary.Model;
using SqlSugar;
using SqlSugar.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TraceInfo;
using DbType = SqlSugar.DbType;

namespace DBLibrary
{
    /// <summary>
    /// Generic over the entity class that SqlSugar maps to a table; `new()` is required by
    /// SqlSugar's mapping. The type parameter decides which database the helper talks to, even for
    /// the join overloads whose own type parameters are unrelated to it.
    /// </summary>
    public class DBHelper<TEntity> where TEntity : class, new()
    {
        /// <summary>
        /// The only connection state; set in the constructor and replaced by ResetDB, so a call
        /// already in progress keeps the client it read when it started.
        /// </summary>
        private SqlSugarClient _db;
        /// <summary>
        /// Holds "MySql" or "SqlLite" once the constructor has run; GetInstance switches on it to
        /// pick the provider and connection string.
        /// </summary>
        private string DbTypeStr = "MySql";


        /// <summary>
        /// Precondition: the entity type name must contain an underscore, or Split yields one
        /// element and indexing `[1]` throws IndexOutOfRangeException before any connection is
        /// made.
        /// </summary>
        public DBHelper()
        {
            // Only the segment after the first underscore counts: a name like `x_l_log` splits to
            // `x`, `l`, `log` and selects SQLite, while `t_staff` gives `staff` and selects MySQL.
            if (typeof(TEntity).Name.Split('_')[1] == "l")
            {
                DbTypeStr = "SqlLite";
            }
            else
            {
                DbTypeStr = "MySql";
            }

            // Every new helper builds its own client and reruns database creation, table
            // initialisation and, on MySQL, both view statements. Constructing one therefore costs a round of
            // schema work against the chosen database.
            _db = GetInstance();
        }

        /// <summary>
        /// Builds a new client for the provider in DbTypeStr and runs all schema setup on it before
        /// handing it back; both the constructor and ResetDB depend on this.
        /// </summary>
        private SqlSugarClient GetInstance()
        {
            // Default provider and empty connection string, so the variables have values even when
            // the switch matches no case.
            var dbType = DbType.MySql;
            var connectionInfo = string.Empty;
            // Matches the exact strings the constructor assigns; the comparison is case-sensitive.
            switch (DbTypeStr)
            {
                case "MySql":
                    dbType = DbType.MySql;
                    // Reads the connection settings from the configuration section named "MySQL"
                    // through Appsettings and maps them to ContextModel.
                    ContextModel contextModels = Appsettings.Get<ContextModel>("MySQL");
                    // Allow User Variables=True lets statements use MySQL `@name` user variables
                    // without the driver treating them as undeclared parameters; SslMode=none
                    // connects without TLS.
                    connectionInfo = $"Data Source={contextModels.Server};Port={contextModels.Port};User ID={contextModels.Uid};Password={contextModels.Pwd};Database={contextModels.Database};Allow User Variables=True;Charset=utf8;SslMode=none";
                    break;
                case "SqlLite":
                    dbType = DbType.Sqlite;
                    // The SQLite file is named ServiceStation.sqlite and is resolved against the
                    // application base directory, so each deployment folder gets its own database
                    // file.
                    connectionInfo = $"DataSource={AppDomain.CurrentDomain.SetupInformation.ApplicationBase}ServiceStation.sqlite";
                    break;
                case "SQL":
                    dbType = DbType.SqlServer;
                    ContextModel contextModel = Appsettings.Get<ContextModel>("MySQL");
                    connectionInfo = $"server={contextModel.Server};uid={contextModel.Uid};pwd={contextModel.Pwd};database={contextModel.Database};";
                    break;
                default:
                    dbType = DbType.MySql;
                    break;
            }
            // Before logging, the regex replaces whatever follows `Password=` or `pwd=` up to the
            // next semicolon (either spelling, any letter case) with six asterisks, so the debug
            // trace shows server, port and database but no password.
            TraceDebugInfo.TraceOuPut(EN_WARN_LEVEL.EN_DEBUG, Regex.Replace(connectionInfo, @"(Password|pwd)=[^;]*", "$1=******", RegexOptions.IgnoreCase), true);
            // InitKeyType.Attribute makes SqlSugar take primary keys and identity columns from the
            // entities' attributes; Delete(entity), DeleteById, Update(entity) and the identity
            // return of Add all depend on those keys.
            var db = new SqlSugarClient(new ConnectionConfig()
            {
                //必填, 数据库连接字符串
                ConnectionString = connectionInfo,
                //必填, 数据库类型
                DbType = dbType,
                //自动释放连接：将自动释放连接到连接池中
                IsAutoCloseConnection = true,
                InitKeyType = InitKeyType.Attribute

            });

            //初始化数据库
            db.DbMaintenance.CreateDatabase();

            #region 创建表
            // Code-first setup for eight entity types, run for SQLite and MySQL alike; tables are
            // created or brought up to date with the classes, whichever TEntity this helper was
            // built for.
            db.CodeFirst.InitTables(
                typeof(t_authority),
                typeof(t_device),
                typeof(t_deviceRecord),
                typeof(t_picture),
                typeof(t_staff),
                typeof(t_pc),
                typeof(t_user),
                typeof(t_cardConvert));
            #endregion

            #region 人脸授权表视图
            // The view joins the authority table to the device table on DeviceId and to the staff
            // table on StaffId, so each row pairs one grant with device and staff details; inner
            // joins drop grants whose device or staff row is missing.
            var sql = @"CREATE OR REPLACE VIEW 492db_v_authority AS select 492db_t_authority.StaffId AS StaffId,492db_t_authority.Weights AS Weights,492db_t_authority.UpdateTime AS UpdateTime,492db_t_device.DeviceName AS DeviceName,492db_t_device.Site AS Site,492db_t_staff.StaffName AS StaffName,492db_t_staff.Class AS Class,492db_t_staff.Age AS Age,492db_t_staff.Sex AS Sex,492db_t_staff.DepartmentName AS DepartmentName,492db_t_staff.RoleName AS RoleName,492db_t_staff.IdentityNumber AS IdentityNumber,492db_t_staff.Enable AS Enable,492db_t_staff.StaffCardNumber AS StaffCardNumber,492db_t_staff.StaffNumber AS StaffNumber,492db_t_authority.DeviceId AS DeviceId,492db_t_authority.IdentityDetectionFunction AS IdentityDetectionFunction,492db_t_device.DeviceMode AS DeviceMode,492db_t_device.PCNumber AS PCNumber,492db_t_device.DeviceNumber AS DeviceNumber from ((492db_t_authority join 492db_t_device on((492db_t_authority.DeviceId = 492db_t_device.DeviceId))) join 492db_t_staff on((492db_t_authority.StaffId = 492db_t_staff.StaffId)));";
            // CREATE OR REPLACE lets this statement run again on every construction and every
            // ResetDB without failing because the view already exists. Both views are MySQL's:
            // SQLite takes neither CREATE OR REPLACE VIEW nor a name that starts with a digit.
            if (dbType == DbType.MySql) db.Ado.ExecuteCommand(sql);

            #endregion

            #region 人脸表视图
            // This second view joins staff to picture on StaffId, adding FacePicture to the staff
            // columns; staff with no picture row do not appear in it.
            var staffViewSql = @"CREATE OR REPLACE VIEW 492db_v_staff AS select 492db_t_staff.IdentityNumber AS IdentityNumber,492db_t_staff.UpdateTime AS UpdateTime,492db_t_staff.Enable AS Enable,492db_t_staff.StaffCardNumber AS StaffCardNumber,492db_t_staff.StaffNumber AS StaffNumber,492db_t_staff.Age AS Age,492db_t_staff.Sex AS Sex,492db_t_staff.StaffId AS StaffId,492db_t_picture.FacePicture AS FacePicture,492db_t_staff.StaffName AS StaffName,492db_t_staff.RoleName AS RoleName,492db_t_staff.DepartmentName AS DepartmentName from(492db_t_staff join 492db_t_picture on((492db_t_staff.StaffId = 492db_t_picture.StaffId)))";
            if (dbType == DbType.MySql) db.Ado.ExecuteCommand(staffViewSql);
            #endregion

            // The client returned here has already run its schema work, so callers can query at
            // once.
            return db;
        }


        /// <summary>
        /// 刷新connect
        /// </summary>
        public void ResetDB()
        {
            // Runs the whole of GetInstance again, including table initialisation and view
            // creation, then replaces the shared client.
            _db = GetInstance();
        }

        /// <summary>
        /// 获取所有表名
        /// </summary>
        /// <returns>List</returns>
        public List<string> GetTableInfoList()
        {
            // Returns only the table names the provider reports for the connected database; other
            // table details are discarded.
            return _db.DbMaintenance.GetTableInfoList().Select(x => x.Name).ToList();
        }


        /// <summary>
        /// 简单查询
        /// </summary>
        /// <returns></returns>
        public Task<List<TEntity>> Query_ToList()
        {
            // Loads every row of TEntity's table with no filter or limit, so the list grows with
            // the table.
            return _db.Queryable<TEntity>().ToListAsync();
        }
    


        /// <summary>
        /// 简单查询
        /// </summary>
        /// <returns></returns>
        public DataTable Query_ToDataTable()
        {
            // Same unfiltered read as Query_ToList but synchronous, returned as a DataTable whose
            // columns follow the database result.
            return _db.Queryable<TEntity>().ToDataTable();
        }

        /// <summary>
        /// 查询总数
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <returns>int</returns>
        public Task<int> Count(Expression<Func<TEntity, bool>> Condition)
        {
            // Counts rows matching the condition; SqlSugar translates the expression to a WHERE
            // clause, so it must use only translatable members.
            return _db.Queryable<TEntity>().CountAsync(Condition);
        }
        /// <summary>
        /// Counts all rows of TEntity's table with no filter.
        /// </summary>
        public Task<int> Count()
        {
            // Counts with no WHERE clause, so an empty table gives 0.
            return _db.Queryable<TEntity>().CountAsync();
        }

        /// <summary>
        /// 查询总数
        /// </summary>
        /// <param name="tabName">临时表明</param>
        /// <param name="Condition">条件</param>
        /// <returns>int</returns>
        public Task<int> Count(string tabName, Expression<Func<TEntity, bool>> Condition)
        {
            // AS swaps the table name in the generated SQL while keeping TEntity's column mapping,
            // so tabName must hold a table whose columns match the entity.
            return _db.Queryable<TEntity>().AS(tabName).CountAsync(Condition);
        }

        /// <summary>
        /// 求和
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <param name="SumCondition">求和字段</param>
        /// <returns>int</returns>
        public Task<int> Sum(Expression<Func<TEntity, bool>> Condition, Expression<Func<TEntity, int>> SumCondition)
        {
            // WhereIF adds the filter only when Condition is non-null, so passing null sums the
            // column over the whole table; the summed member must be an int.
            return _db.Queryable<TEntity>().WhereIF(Condition != null, Condition).SumAsync(SumCondition);
        }

        /// <summary>
        /// 按表名求和
        /// </summary>
        /// <param name="tabName">临时表明</param>
        /// <param name="Condition">条件</param>
        /// <param name="SumCondition">求和字段</param>
        /// <returns>int</returns>
        public Task<int> Sum(string tabName, Expression<Func<TEntity, bool>> Condition, Expression<Func<TEntity, int>> SumCondition)
        {
            // Same as the Sum above but against the table named tabName; a null Condition again
            // sums every row of that table.
            return _db.Queryable<TEntity>().AS(tabName).WhereIF(Condition != null, Condition).SumAsync(SumCondition);
        }

        /// <summary>
        /// 判断是否存在
        /// </summary>
        /// <param name="tabName">临时表明</param>
        /// <param name="Condition">条件</param>
        /// <returns>bool</returns>
        public bool Any(string tabName, Expression<Func<TEntity, bool>> Condition)
        {
            // Synchronous existence check on the named table; true as soon as one row matches the
            // condition.
            return _db.Queryable<TEntity>().AS(tabName).Any(Condition);
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="strSql">语句</param>
        /// <returns>List</returns>
        public async Task<List<TEntity>> QuerySql(string strSql, SugarParameter[] parameters = null)
        {
            // Runs the caller's SQL as written and maps result columns to TEntity properties by
            // name; parameters may be left null for statements without placeholders.
            return await _db.Ado.SqlQueryAsync<TEntity>(strSql, parameters);
        }

        /// <summary>
        /// 执行语句
        /// </summary>
        /// <param name="strSql">语句</param>
        /// <returns>List</returns>
        public Task<List<TEntity>> ExecuteSql(string strSql, SugarParameter[] parameters = null)
        {
            // Runs synchronously on the calling thread: the whole result is read into a DataTable
            // before this method returns.
            var dataTable = _db.Ado.GetDataTable(strSql, parameters);
            // The rows are converted to TEntity by column name and wrapped in an already-completed
            // task, so awaiting it never yields.
            return Task.FromResult(_db.Utilities.DataTableToList<TEntity>(dataTable));
        }

        /// <summary>
        /// 判断是否存在
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <returns>bool</returns>
        public bool Any(Expression<Func<TEntity, bool>> Condition)
        {
            // Same existence check as the named-table overload, against TEntity's mapped table.
            return _db.Queryable<TEntity>().Any(Condition);
        }

        /// <summary>
        /// 写入实体数据
        /// </summary>
        /// <param name="entity">实体类</param>
        /// <returns></returns>
        public async Task<int> Add(TEntity entity)
        {
            // Returns the identity value the database generated for the new row, so TEntity needs
            // an auto-increment key for the result to mean anything.
            return await _db.Insertable(entity).ExecuteReturnIdentityAsync();
        }

        /// <summary>
        /// 批量插入实体(速度快)
        /// </summary>
        /// <param name="listEntity">实体集合</param>
        /// <returns>影响行数</returns>
        public async Task<int> Add(List<TEntity> listEntity)
        {
            // Inserts all entities in one command and returns the affected row count rather than
            // any generated keys.
            return await _db.Insertable(listEntity.ToArray()).ExecuteCommandAsync();
        }

        /// <summary>
        /// 根据实体删除一条数据
        /// </summary>
        /// <param name="entity">实体类</param>
        /// <returns></returns>
        public async Task<bool> Delete(TEntity entity)
        {
            // Deletes by the entity's primary key as read from its attributes; true when at least
            // one row changed.
            return await _db.Deleteable<TEntity>(entity).ExecuteCommandHasChangeAsync();
        }

        /// <summary>
        /// 根据实体删除数据
        /// </summary>
        /// <param name="entity">实体列表</param>
        /// <returns></returns>
        public async Task<bool> Delete(List<TEntity> entity)
        {
            // Deletes every listed entity by primary key in one statement; true when any row was
            // removed.
            return await _db.Deleteable(entity).ExecuteCommandHasChangeAsync();
        }

        /// <summary>
        /// 按条件删除数据
        /// </summary>
        /// <param name="whereExpression">条件</param>
        /// <returns></returns>
        public async Task<bool> Delete(Expression<Func<TEntity, bool>> whereExpression)
        {
            // Deletes all rows matching the expression; a condition that matches every row clears
            // the table.
            return await _db.Deleteable<TEntity>().Where(whereExpression).ExecuteCommandHasChangeAsync();
        }

        /// <summary>
        /// 删除指定ID的数据
        /// </summary>
        /// <param name="id">主键ID</param>
        /// <returns></returns>
        public async Task<bool> DeleteById(object id)
        {
            // The id is compared with the primary key column; true only when a row with that key
            // existed.
            return await _db.Deleteable<TEntity>(id).ExecuteCommandHasChangeAsync();
        }

        /// <summary>
        /// 删除指定ID集合的数据(批量删除)
        /// </summary>
        /// <param name="ids">ID集合</param>
        /// <returns></returns>
        public async Task<bool> DeleteByIds(long[] ids)
        {
            // Builds an IN list over the primary key from the given ids; true when any of them was
            // deleted.
            return await _db.Deleteable<TEntity>().In(ids).ExecuteCommandHasChangeAsync();
        }

        /// <summary>
        /// 按表名更新数据
        /// </summary>
        /// <param name="entity">实体类</param>
        /// <returns></returns>
        public async Task<bool> Update(string tabName, TEntity entity)
        {
            // Writes all columns of the entity to the table named tabName, matching on the primary
            // key.
            return await _db.Updateable<TEntity>(entity).AS(tabName).ExecuteCommandHasChangeAsync();
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="entity">实体类</param>
        /// <returns></returns>
        public async Task<bool> Update(TEntity entity)
        {
            // Writes every mapped column of the entity, matched by primary key; properties left
            // unset are written too.
            return await _db.Updateable(entity).ExecuteCommandHasChangeAsync();
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <param name="value">更新的字段</param>
        /// <returns></returns>
        public async Task<bool> Update(Expression<Func<TEntity, bool>> Condition, Expression<Func<TEntity, TEntity>> value)
        {
            // SetColumns takes a member-init expression such as `x => new TEntity { Enable = false
            // }`, so only the listed columns are written, to every row the condition matches.
            return await _db.Updateable<TEntity>().SetColumns(value).Where(Condition).ExecuteCommandHasChangeAsync();
        }

        /// <summary>
        /// 按照指定表明更新数据
        /// </summary>
        /// <param name="tabName">表明</param>
        /// <param name="Condition">条件</param>
        /// <param name="value">更新的字段</param>
        /// <returns></returns>
        public async Task<bool> Update(string tabName, Expression<Func<TEntity, bool>> Condition, Expression<Func<TEntity, TEntity>> value)
        {
            // Same targeted column update as above, but on the table named tabName with TEntity's
            // column mapping.
            return await _db.Updateable<TEntity>().AS(tabName).SetColumns(value).Where(Condition).ExecuteCommandHasChangeAsync();
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="entity">实体类</param>
        /// <returns></returns>
        public async Task<bool> Update(TEntity entity, string strWhere)
        {
            // The caller's raw SQL string becomes the WHERE clause, while all mapped columns of
            // entity are written to every matching row.
            return await _db.Updateable(entity).Where(strWhere).ExecuteCommandHasChangeAsync();
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="entity">实体类</param>
        /// <returns></returns>
        public async Task<bool> Update(TEntity entity, Expression<Func<TEntity, bool>> Condition)
        {
            // Writes all of entity's columns to every row matching the expression rather than to
            // the row with its primary key.
            return await _db.Updateable(entity).Where(Condition).ExecuteCommandHasChangeAsync();
        }


        /// <summary>
        /// Accepts an anonymous object whose properties name the columns to write and carry the
        /// key; SqlSugar maps those property names onto TEntity's table.
        /// </summary>
        public async Task<bool> Update(object operateAnonymousObjects)
        {
            // Comparing the affected count with zero gives the same true/false meaning as the
            // other Update overloads.
            return await _db.Updateable<TEntity>(operateAnonymousObjects).ExecuteCommandAsync() > 0;
        }


        /// <summary>
        /// 同张数据表查询重载
        /// </summary>
        /// <typeparam name="TResult">需要返回的类型</typeparam>
        /// <param name="selectExpression">查询的字段</param>
        /// <param name="firstCondition">第一个条件</param>
        /// <param name="secondCondition">第二个条件</param>
        /// <param name="thirdCondition">第三个条件</param>
        /// <param name="fourthCondition">第四个条件</param>
        /// <param name="fifthCondition">第五个条件</param>
        /// <param name="sixthCondition">第六个条件</param>
        /// <param name="seventhCondition">第七个条件</param>
        /// <param name="ninthCondition">第九个条件</param>
        /// <param name="tenthCondition">第十个条件</param>
        /// <param name="strOrderByFileds">排序条件</param>
        /// <returns></returns>
        public async Task<List<TResult>> Query<TResult>(
            Expression<Func<TEntity, TResult>> selectExpression,
            Expression<Func<TEntity, bool>> firstCondition,
            Expression<Func<TEntity, bool>> secondCondition = null,
            Expression<Func<TEntity, bool>> thirdCondition = null,
            Expression<Func<TEntity, bool>> fourthCondition = null,
            Expression<Func<TEntity, bool>> fifthCondition = null,
            Expression<Func<TEntity, bool>> sixthCondition = null,
            Expression<Func<TEntity, bool>> seventhCondition = null,
            Expression<Func<TEntity, bool>> ninthCondition = null,
            Expression<Func<TEntity, bool>> tenthCondition = null,
            string strOrderByFileds = null)
        {
            // Each non-null condition adds one more WHERE clause, all joined with AND; nulls are
            // skipped, so passing only firstCondition filters once and passing null there too
            // reads the whole table. The order string is raw SQL and is applied only when
            // non-empty.
            return await _db.Queryable<TEntity>().WhereIF(firstCondition != null, firstCondition)
                                .WhereIF(secondCondition != null, secondCondition)
                                .WhereIF(thirdCondition != null, thirdCondition)
                                .WhereIF(fourthCondition != null, fourthCondition)
                                .WhereIF(fifthCondition != null, fifthCondition)
                                .WhereIF(sixthCondition != null, sixthCondition)
                                .WhereIF(seventhCondition != null, seventhCondition)
                                .WhereIF(ninthCondition != null, ninthCondition)
                                .WhereIF(tenthCondition != null, tenthCondition)
                                .Select(selectExpression)
                                .OrderByIF(!String.IsNullOrEmpty(strOrderByFileds), strOrderByFileds)
                                .ToListAsync();
        }
        /// <summary>
        /// 按表名查询
        /// </summary>
        /// <typeparam name="TResult">需要返回的类型</typeparam>
        /// <param name="tabName">表明</param>
        /// <param name="selectExpression">查询的字段</param>
        /// <param name="firstCondition">第一个条件</param>
        /// <param name="secondCondition">第二个条件</param>
        /// <param name="thirdCondition">第三个条件</param>
        /// <param name="fourthCondition">第四个条件</param>
        /// <param name="fifthCondition">第五个条件</param>
        /// <param name="sixthCondition">第六个条件</param>
        /// <param name="seventhCondition">第七个条件</param>
        /// <param name="ninthCondition">第九个条件</param>
        /// <param name="tenthCondition">第十个条件</param>
        /// <param name="strOrderByFileds">排序条件</param>
        /// <returns></returns>
        public async Task<List<TResult>> Query<TResult>(string tabName, 
            Expression<Func<TEntity, TResult>> selectExpression,
            Expression<Func<TEntity, bool>> firstCondition,
            Expression<Func<TEntity, bool>> secondCondition = null,
            Expression<Func<TEntity, bool>> thirdCondition = null,
            Expression<Func<TEntity, bool>> fourthCondition = null,
            Expression<Func<TEntity, bool>> fifthCondition = null,
            Expression<Func<TEntity, bool>> sixthCondition = null,
            Expression<Func<TEntity, bool>> seventhCondition = null,
            Expression<Func<TEntity, bool>> ninthCondition = null,
            Expression<Func<TEntity, bool>> tenthCondition = null,
            string strOrderByFileds = null)
        {
            // Same filter chain and ordering as the overload above, but AS points the query at the
            // table named tabName.
            return await _db.Queryable<TEntity>().AS(tabName).WhereIF(firstCondition != null, firstCondition)
                                .WhereIF(secondCondition != null, secondCondition)
                                .WhereIF(thirdCondition != null, thirdCondition)
                                .WhereIF(fourthCondition != null, fourthCondition)
                                .WhereIF(fifthCondition != null, fifthCondition)
                                .WhereIF(sixthCondition != null, sixthCondition)
                                .WhereIF(seventhCondition != null, seventhCondition)
                                .WhereIF(ninthCondition != null, ninthCondition)
                                .WhereIF(tenthCondition != null, tenthCondition)
                                .Select(selectExpression)
                                .OrderByIF(!String.IsNullOrEmpty(strOrderByFileds), strOrderByFileds)
                                .ToListAsync();
        }


        /// <summary>
        /// 俩张数据表联合查询 主表+从表
        /// </summary>
        /// <typeparam name="T2">关系表</typeparam>
        /// <typeparam name="TResult">返回类型</typeparam>
        /// <param name="joinExpression">连接条件</param>
        /// <param name="selectExpression">查询的字段</param>
        /// <param name="firstCondition">第一个条件</param>
        /// <param name="secondCondition">第二个条件</param>
        /// <param name="thirdCondition">第三个条件</param>
        /// <param name="fourthCondition">第四个条件</param>
        /// <param name="fifthCondition">第五个条件</param>
        /// <param name="sixthCondition">第六个条件</param>
        /// <param name="seventhCondition">第七个条件</param>
        /// <param name="ninthCondition">第九个条件</param>
        /// <param name="tenthCondition">第十个条件</param>
        /// <param name="intPageIndex">索引</param>
        /// <param name="intPageSize">页面数量</param>
        /// <param name="strOrderByFileds">排序条件</param>
        /// <returns></returns>
        public async Task<List<TResult>> Query<T2,TResult>(
            Expression<Func<TEntity, T2, object[]>> joinExpression,
            Expression<Func<TEntity, T2, TResult>> selectExpression,
            Expression<Func<TEntity,T2, bool>> firstCondition,
            Expression<Func<TEntity,T2, bool>> secondCondition = null,
            Expression<Func<TEntity,T2, bool>> thirdCondition = null,
            Expression<Func<TEntity,T2, bool>> fourthCondition = null,
            Expression<Func<TEntity,T2, bool>> fifthCondition = null,
            Expression<Func<TEntity,T2, bool>> sixthCondition = null,
            Expression<Func<TEntity,T2, bool>> seventhCondition = null,
            Expression<Func<TEntity,T2, bool>> ninthCondition = null,
            Expression<Func<TEntity,T2, bool>> tenthCondition = null,
            int intPageIndex = 1, int intPageSize = 20, string strOrderByFileds = null)
        {
            // Joins TEntity with T2 through joinExpression, which returns the join type and ON
            // condition as an object array, then applies the same optional filters, projection and
            // ordering; the result is a full list, not a page.
            return await _db.Queryable<TEntity, T2>(joinExpression).WhereIF(firstCondition != null, firstCondition)
                                .WhereIF(secondCondition != null, secondCondition)
                                .WhereIF(thirdCondition != null, thirdCondition)
                                .WhereIF(fourthCondition != null, fourthCondition)
                                .WhereIF(fifthCondition != null, fifthCondition)
                                .WhereIF(sixthCondition != null, sixthCondition)
                                .WhereIF(seventhCondition != null, seventhCondition)
                                .WhereIF(ninthCondition != null, ninthCondition)
                                .WhereIF(tenthCondition != null, tenthCondition)
                                .Select(selectExpression)
                                .OrderByIF(!String.IsNullOrEmpty(strOrderByFileds), strOrderByFileds)
                                .ToListAsync();
        }

        /// <summary>
        /// 三张数据表联合查询 主表+从表 分页查询
        /// </summary>
        /// <typeparam name="T2">从表实体</typeparam>
        /// <typeparam name="T3">从表实体</typeparam>
        /// <typeparam name="TResult">返回类型</typeparam>
        /// <param name="joinExpression">连接条件</param>
        /// <param name="selectExpression">查询的字段</param>
        /// <param name="firstCondition">第一个条件</param>
        /// <param name="secondCondition">第二个条件</param>
        /// <param name="thirdCondition">第三个条件</param>
        /// <param name="fourthCondition">第四个条件</param>
        /// <param name="fifthCondition">第五个条件</param>
        /// <param name="sixthCondition">第六个条件</param>
        /// <param name="seventhCondition">第七个条件</param>
        /// <param name="ninthCondition">第九个条件</param>
        /// <param name="tenthCondition">第十个条件</param>
        /// <param name="intPageIndex">索引</param>
        /// <param name="intPageSize">页面数量</param>
        /// <param name="strOrderByFileds">排序条件</param>
        /// <returns></returns>
        public async Task<PageModel<TResult>> Query<T2,T3, TResult>(
            Expression<Func<TEntity, T2, T3, object[]>> joinExpression,
            Expression<Func<TEntity, T2, T3, TResult>> selectExpression,
            Expression<Func<TEntity, T2, T3, bool>> firstCondition,
            Expression<Func<TEntity, T2, T3, bool>> secondCondition = null,
            Expression<Func<TEntity, T2, T3, bool>> thirdCondition = null,
            Expression<Func<TEntity, T2, T3, bool>> fourthCondition = null,
            Expression<Func<TEntity, T2, T3, bool>> fifthCondition = null,
            Expression<Func<TEntity, T2, T3, bool>> sixthCondition = null,
            Expression<Func<TEntity, T2, T3, bool>> seventhCondition = null,
            Expression<Func<TEntity, T2, T3, bool>> ninthCondition = null,
            Expression<Func<TEntity, T2, T3, bool>> tenthCondition = null,
            int intPageIndex = 1, int intPageSize = 20, string strOrderByFileds = null)
        {
            // RefAsync lets the async paging call write the total row count back here, since async
            // methods cannot take ref or out parameters.
            RefAsync<int> totalCount = 0;
            // ToPageListAsync returns only page intPageIndex of size intPageSize and fills
            // totalCount with the number of rows that match before paging; page numbers start at
            // 1, the default.
            var result = await _db.Queryable<TEntity, T2, T3>(joinExpression).WhereIF(firstCondition != null, firstCondition)
                                .WhereIF(secondCondition != null, secondCondition)
                                .WhereIF(thirdCondition != null, thirdCondition)
                                .WhereIF(fourthCondition != null, fourthCondition)
                                .WhereIF(fifthCondition != null, fifthCondition)
                                .WhereIF(sixthCondition != null, sixthCondition)
                                .WhereIF(seventhCondition != null, seventhCondition)
                                .WhereIF(ninthCondition != null, ninthCondition)
                                .WhereIF(tenthCondition != null, tenthCondition)
                                .Select(selectExpression)
                                .OrderByIF(!String.IsNullOrEmpty(strOrderByFileds), strOrderByFileds)
                                .ToPageListAsync(intPageIndex, intPageSize, totalCount);
            // Page count is rounded up: 45 matching rows at 20 per page gives 2.25, then 3.
            // intPageSize must be non-zero, since zero divides by zero; no rows give 0 pages.
            int pageCount = Math.Ceiling(totalCount.ObjToDecimal() / intPageSize.ObjToDecimal()).ObjToInt();

            // dataCount takes the total matching rows, not the length of data, so data may hold
            // fewer entries than dataCount.
            return new PageModel<TResult>()
            {
                dataCount = totalCount,
                pageCount = pageCount,
                page = intPageIndex,
                PageSize = intPageSize,
                data = result
            };
        }
        /// <summary>
        /// 分页查询
        /// </summary>
        /// <typeparam name="TResult">需要返回的类型</typeparam>
        /// <param name="selectExpression">查询的字段</param>
        /// <param name="firstCondition">第一个条件</param>
        /// <param name="secondCondition">第二个条件</param>
        /// <param name="thirdCondition">第三个条件</param>
        /// <param name="fourthCondition">第四个条件</param>
        /// <param name="fifthCondition">第五个条件</param>
        /// <param name="sixthCondition">第六个条件</param>
        /// <param name="seventhCondition">第七个条件</param>
        /// <param name="ninthCondition">第九个条件</param>
        /// <param name="tenthCondition">第十个条件</param>
        /// <param name="intPageIndex">索引</param>
        /// <param name="intPageSize">页面数量</param>
        /// <param name="strOrderByFileds">排序条件</param>
        /// <returns></returns>
        public async Task<PageModel<TResult>> QueryTabsPage<TResult>(
            Expression<Func<TEntity, TResult>> selectExpression,
            Expression<Func<TEntity, bool>> firstCondition,            
            Expression<Func<TEntity, bool>> secondCondition = null,
            Expression<Func<TEntity, bool>> thirdCondition = null,
            Expression<Func<TEntity, bool>> fourthCondition = null,
            Expression<Func<TEntity, bool>> fifthCondition = null,
            Expression<Func<TEntity, bool>> sixthCondition = null,
            Expression<Func<TEntity, bool>> seventhCondition = null,
            Expression<Func<TEntity, bool>> ninthCondition = null,
            Expression<Func<TEntity, bool>> tenthCondition = null,
            int intPageIndex = 1, int intPageSize = 20, string strOrderByFileds = null)
        {

            // Single-table version of the paging pattern: filters, projection and ordering as in
            // Query, then one page plus the total count.
            RefAsync<int> totalCount = 0;
            var result = await _db.Queryable<TEntity>().WhereIF(firstCondition != null, firstCondition)
                                .WhereIF(secondCondition != null, secondCondition)
                                .WhereIF(thirdCondition != null, thirdCondition)
                                .WhereIF(fourthCondition != null, fourthCondition)
                                .WhereIF(fifthCondition != null, fifthCondition)
                                .WhereIF(sixthCondition != null, sixthCondition)
                                .WhereIF(seventhCondition != null, seventhCondition)
                                .WhereIF(ninthCondition != null, ninthCondition)
                                .WhereIF(tenthCondition != null, tenthCondition)
                                .Select(selectExpression)
                                .OrderByIF(!String.IsNullOrEmpty(strOrderByFileds), strOrderByFileds)
                                .ToPageListAsync(intPageIndex, intPageSize, totalCount);
            // Same rounded-up page count: 40 rows at 20 per page gives exactly 2, while 41 gives
            // 3.
            int pageCount = Math.Ceiling(totalCount.ObjToDecimal() / intPageSize.ObjToDecimal()).ObjToInt();
            return new PageModel<TResult>()
            {
                dataCount = totalCount,
                pageCount = pageCount,
                page = intPageIndex,
                PageSize = intPageSize,
                data = result
            };
        }
        /// <summary>
        /// 俩张数据表联合查询 主表+从表 分页查询
        /// </summary>
        /// <typeparam name="T">主表实体</typeparam>
        /// <typeparam name="T2">从表实体</typeparam>
        /// <typeparam name="TResult">返回类型</typeparam>
        /// <param name="joinExpression">连接条件</param>
        /// <param name="selectExpression">查询的字段</param>
        /// <param name="firstCondition">第一个条件</param>
        /// <param name="secondCondition">第二个条件</param>
        /// <param name="thirdCondition">第三个条件</param>
        /// <param name="fourthCondition">第四个条件</param>
        /// <param name="fifthCondition">第五个条件</param>
        /// <param name="sixthCondition">第六个条件</param>
        /// <param name="seventhCondition">第七个条件</param>
        /// <param name="ninthCondition">第九个条件</param>
        /// <param name="tenthCondition">第十个条件</param>
        /// <param name="intPageIndex">索引</param>
        /// <param name="intPageSize">页面数量</param>
        /// <param name="strOrderByFileds">排序条件</param>
        /// <returns></returns>
        public async Task<PageModel<TResult>> QueryTabsPage<T,T2, TResult>(
            Expression<Func<T,T2, object[]>> joinExpression,
            Expression<Func<T,T2, TResult>> selectExpression,
            Expression<Func<T,T2, bool>> firstCondition,
            Expression<Func<T,T2, bool>> secondCondition = null,
            Expression<Func<T,T2, bool>> thirdCondition = null,
            Expression<Func<T,T2, bool>> fourthCondition = null,
            Expression<Func<T,T2, bool>> fifthCondition = null,
            Expression<Func<T,T2, bool>> sixthCondition = null,
            Expression<Func<T,T2, bool>> seventhCondition = null,
            Expression<Func<T,T2, bool>> ninthCondition = null,
            Expression<Func<T,T2, bool>> tenthCondition = null,
            int intPageIndex = 1, int intPageSize = 20, string strOrderByFileds = null)
        {
            // T and T2 are independent of TEntity, so this can join any two mapped types; TEntity
            // here only decides which database the helper reached at construction.
            RefAsync<int> totalCount = 0;
            var result = await _db.Queryable<T, T2>(joinExpression).WhereIF(firstCondition != null, firstCondition)
                                .WhereIF(secondCondition != null, secondCondition)
                                .WhereIF(thirdCondition != null, thirdCondition)
                                .WhereIF(fourthCondition != null, fourthCondition)
                                .WhereIF(fifthCondition != null, fifthCondition)
                                .WhereIF(sixthCondition != null, sixthCondition)
                                .WhereIF(seventhCondition != null, seventhCondition)
                                .WhereIF(ninthCondition != null, ninthCondition)
                                .WhereIF(tenthCondition != null, tenthCondition)
                                .Select(selectExpression)
                                .OrderByIF(!String.IsNullOrEmpty(strOrderByFileds), strOrderByFileds)
                                .ToPageListAsync(intPageIndex, intPageSize, totalCount);
            // Ceiling of total rows over page size, as in the other paging methods; a page size of
            // zero fails at this division.
            int pageCount = Math.Ceiling(totalCount.ObjToDecimal()/intPageSize.ObjToDecimal()).ObjToInt();
            return new PageModel<TResult>()
            {
                dataCount = totalCount,
                pageCount = pageCount,
                page = intPageIndex,
                PageSize = intPageSize,
                data = result
            };
        }
        
        /// <summary>
        /// 三张数据表联合查询 主表+从表 分页查询
        /// </summary>
        /// <typeparam name="T">主表实体</typeparam>
        /// <typeparam name="T2">从表实体</typeparam>
        /// <typeparam name="T3">从表实体</typeparam>
        /// <typeparam name="TResult">返回类型</typeparam>
        /// <param name="joinExpression">连接条件</param>
        /// <param name="selectExpression">查询的字段</param>
        /// <param name="firstCondition">第一个条件</param>
        /// <param name="secondCondition">第二个条件</param>
        /// <param name="thirdCondition">第三个条件</param>
        /// <param name="fourthCondition">第四个条件</param>
        /// <param name="fifthCondition">第五个条件</param>
        /// <param name="sixthCondition">第六个条件</param>
        /// <param name="seventhCondition">第七个条件</param>
        /// <param name="ninthCondition">第九个条件</param>
        /// <param name="tenthCondition">第十个条件</param>
        /// <param name="intPageIndex">索引</param>
        /// <param name="intPageSize">页面数量</param>
        /// <param name="strOrderByFileds">排序条件</param>
        /// <returns></returns>
        public async Task<PageModel<TResult>> QueryTabsPage<T,T2,T3, TResult>(
            Expression<Func<T,T2,T3, object[]>> joinExpression,
            Expression<Func<T,T2,T3, TResult>> selectExpression,
            Expression<Func<T,T2,T3, bool>> firstCondition,
            Expression<Func<T,T2,T3, bool>> secondCondition = null,
            Expression<Func<T,T2,T3, bool>> thirdCondition = null,
            Expression<Func<T,T2,T3, bool>> fourthCondition = null,
            Expression<Func<T,T2,T3, bool>> fifthCondition = null,
            Expression<Func<T,T2,T3, bool>> sixthCondition = null,
            Expression<Func<T,T2,T3, bool>> seventhCondition = null,
            Expression<Func<T,T2,T3, bool>> ninthCondition = null,
            Expression<Func<T,T2,T3, bool>> tenthCondition = null,
            int intPageIndex = 1, int intPageSize = 20, string strOrderByFileds = null)
        {
            // Three-way join of arbitrary types, paged the same way; joinExpression lists the join
            // type and ON condition for each added table in order.
            RefAsync<int> totalCount = 0;
            var result = await _db.Queryable<T, T2, T3>(joinExpression).WhereIF(firstCondition != null, firstCondition)
                                .WhereIF(secondCondition != null, secondCondition)
                                .WhereIF(thirdCondition != null, thirdCondition)
                                .WhereIF(fourthCondition != null, fourthCondition)
                                .WhereIF(fifthCondition != null, fifthCondition)
                                .WhereIF(sixthCondition != null, sixthCondition)
                                .WhereIF(seventhCondition != null, seventhCondition)
                                .WhereIF(ninthCondition != null, ninthCondition)
                                .WhereIF(tenthCondition != null, tenthCondition)
                                .Select(selectExpression)
                                .OrderByIF(!String.IsNullOrEmpty(strOrderByFileds), strOrderByFileds)
                                .ToPageListAsync(intPageIndex, intPageSize, totalCount);
            // With 7 matching rows and a page size of 5 this gives 1.4, rounded up to 2 pages; the
            // second page then holds 2 rows.
            int pageCount = Math.Ceiling(totalCount.ObjToDecimal() / intPageSize.ObjToDecimal()).ObjToInt();
            return new PageModel<TResult>()
            {
                dataCount = totalCount,
                pageCount = pageCount,
                page = intPageIndex,
                PageSize = intPageSize,
                data = result
            };
        }
    }
}
