/*
 * Runs SQL through a driver that can be swapped out. On first use, the driver type named in
 * DBConfig is created by reflection. That driver builds one connection from the configured
 * connection string, and this object reuses that connection for its whole life. Every public query
 * or execute call follows the same cycle: open, log the statement, delegate to the connection, log
 * and rethrow any error, then close, so no connection stays open between calls. The string and
 * list overloads only wrap their text into SqlStatement objects and pass them on. DBConfig must be
 * assigned before the first call, because the driver, the connection string and every log write
 * read it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.IO;
using System.Data.Common;

namespace Common.DBHelper
{
    public class DBAccess
    {
        public String pDBName;
        public Int32 cExeSucceedCount;
        /// <summary>
        /// Created once by the Connection getter and then kept; every operation opens and closes
        /// this same object.
        /// </summary>
        private IConnection connection;
        private ConfigInfoDB dbConfig;
        private IDBDriver dbDriver;

        /// <summary>
        /// Asks the driver for a connection the first time it is read. Later changes to
        /// DBConfig.DBConnectionString do not reach a connection that already exists.
        /// </summary>
        private IConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    connection = DBDriver.CreateConnection(ConnectString);
                }
                return connection;
            }
        }

        /// <summary>
        /// 连接到数据库的字符串
        /// </summary>
        private String ConnectString
        {
            get { return DBConfig.DBConnectionString; }

        }

        /// <summary>
        /// 数据库信息对象
        /// </summary>
        public ConfigInfoDB DBConfig
        {
            get { return dbConfig; }
            set { dbConfig = value; }
        }

        /// <summary>
        /// 数据库操作驱动
        /// </summary>
        private IDBDriver DBDriver
        {
            get
            {
                if (dbDriver == null)
                {
                    // Type.GetType only finds a bare type name in this assembly or the core
                    // library, so a driver elsewhere needs an assembly-qualified name. An
                    // unresolved name gives null, which makes CreateInstance throw. That failure,
                    // like a type that does not implement IDBDriver, is reported as a
                    // DataException naming the configured driver.
                    try
                    {
                        Type cType = Type.GetType(DBConfig.DBDriver);
                        dbDriver = (IDBDriver)Activator.CreateInstance(cType);
                    }
                    catch (Exception)
                    {
                        throw new DataException("Unknown DBDriver: " + DBConfig.DBDriver);
                    }
                }
                return dbDriver;
            }
        }

        public Boolean IsApp
        {
            get;
            set;
        }

        /// <summary>
        /// Leaves DBConfig null; set it through the DBConfig property before any database call.
        /// </summary>
        public DBAccess()
        {

        }

        public DBAccess(Boolean isApp)
        {
            IsApp = isApp;
        }

        /// <summary>
        /// 连接到数据库
        /// </summary>
        private void ConnectDB()
        {
            // Exceptions from opening are logged and rethrown.
            try
            {
                // Goes through the Connection getter, so the first call also creates the driver
                // and the connection.
                Connection.Open();
                OutputSQL("数据库连接成功！");
            }
            catch (Exception e)
            {
                OutputSQL(e);
                throw;
            }
        }

        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        private void CloseDB()
        {
            // Close failures are swallowed, so a failed close in a finally block never hides the
            // result or the exception of the operation itself.
            try
            {
                Connection.Close();
                OutputSQL("数据库正常关闭！");
            }
            catch
            {
            }
        }

        /// <summary>
        /// 查询表格数据
        /// </summary>
        /// <param name="sql">查询SQL</param>
        /// <returns>查询结果表格</returns>
        public DataTable QueryData(String sql)
        {
            SqlStatement cStatement = new SqlStatement();
            cStatement.SqlClause = sql;
            return QueryData(cStatement);
        }

        /// <summary>
        /// Runs each query in its own open and close cycle, each requested under the table name
        /// NewTable. DataSet.Merge combines tables that share a name, so results with that name
        /// build up in one table rather than one table per query. An empty list returns an empty
        /// set without connecting.
        /// </summary>
        public DataSet QueryData(List<String> sqls)
        {
            DataSet ds = new DataSet();

            foreach (String sql in sqls)
            {
                SqlStatement cStatement = new SqlStatement();
                cStatement.SqlClause = sql;
                ds.Merge(QueryData(cStatement));
            }

            return ds;
        }
        
        

        /// <summary>
        /// 查询表格数据
        /// </summary>
        /// <param name="sql">查询SQL</param>
        /// <param name="tableName">查询的结果表格名</param>
        /// <returns>查询结果表格</returns>
        public DataTable QueryData(String sql, String tableName)
        {
            SqlStatement cStatement = new SqlStatement();
            cStatement.SqlClause = sql;
            return QueryData(cStatement, tableName);
        }

        /// <summary>
        /// 查询表格数据
        /// </summary>
        /// <param name="sql">查询SQL</param>
        /// <param name="startRecord">开始填充的记录位置</param>
        /// <param name="maxRecords">最大记录条数</param>
        /// <returns>结果表格</returns>
        public DataTable QueryData(String sql, Int32 startRecord,
            Int32 maxRecords)
        {

            SqlStatement cStatement = new SqlStatement();
            cStatement.SqlClause = sql;
            return QueryData(cStatement, startRecord, maxRecords);
        }

        /// <summary>
        /// 查询表格数据
        /// </summary>
        /// <param name="sql">查询SQL</param>
        /// <returns>查询结果表格</returns>
        public DataTable QueryData(SqlStatement sql)
        {
            // Supplies NewTable as the default result table name.
            return QueryData(sql, "NewTable");
        }

        /// <summary>
        /// 查询表格数据
        /// </summary>
        /// <param name="sql">查询SQL</param>
        /// <param name="tableName">查询的结果表格名</param>
        /// <returns>查询结果表格</returns>
        public DataTable QueryData(SqlStatement sql, String tableName)
        {
            
            // ConnectDB sits before the try. An open failure is therefore logged once inside it,
            // and the finally below does not run. Every operation method in this class has this
            // shape.
            ConnectDB();

            try
            {
                // The statement is logged before it runs, so the log shows it even when execution
                // fails.
                OutputSQL(sql);
                return Connection.Query(sql, tableName);
            }
            catch (Exception e)
            {
                OutputSQL(e);
                throw;
            }
            finally
            {
                CloseDB();
            }
        }

        /// <summary>
        /// 查询首列首行的值
        /// </summary>
        /// <param name="sql">查询SQL</param>
        /// <returns>查询结果值</returns>
        public Object QueryScalar(SqlStatement sql)
        {
            ConnectDB();

            try
            {
                OutputSQL(sql);
                return Connection.QueryScalar(sql);
            }
            catch (Exception e)
            {
                OutputSQL(e);
                throw;
            }
            finally
            {
                CloseDB();
            }
        }

        /// <summary>
        /// 查询首列首行的值
        /// </summary>
        /// <param name="sql">查询SQL</param>
        /// <returns>查询结果值</returns>
        public Object QueryScalar(String sql)
        {
            ConnectDB();

            try
            {
                // Builds the statement with the constructor that takes the text, where the other
                // string overloads set SqlClause after construction.
                SqlStatement sqlStatement = new SqlStatement(sql);
                OutputSQL(sqlStatement);
                return Connection.QueryScalar(sqlStatement);
            }
            catch (Exception e)
            {
                OutputSQL(e);
                throw;
            }
            finally
            {
                CloseDB();
            }
        }

        /// <summary>
        /// 查询表格数据
        /// </summary>
        /// <param name="sql">查询SQL</param>
        /// <param name="startRecord">开始填充的记录位置</param>
        /// <param name="maxRecords">最大记录条数</param>
        /// <returns>查询结果表格</returns>
        public DataTable QueryData(SqlStatement sql, Int32 startRecord,
            Int32 maxRecords)
        {
            
            ConnectDB();

            try
            {
                OutputSQL(sql);
                // startRecord and maxRecords pass straight to the connection's paging Query
                // overload; no range check is made here.
                return Connection.Query(sql, startRecord, maxRecords);
            }
            catch (Exception e)
            {
                OutputSQL(e);
                throw;
            }
            finally
            {
                CloseDB();
            }
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="sql">要执行的SQL语句</param>
        public Int32 ExeSQL(String sql)
        {
            SqlStatement cStatement = new SqlStatement();
            cStatement.SqlClause = sql;
            return ExeSQL(cStatement);
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="sqls">要执行的SQL语句</param>
        public Boolean ExeSQL(List<String> sqls)
        {
            // Wraps every string, empty ones included, and sends the whole list through one
            // ExeSQL(List<SqlStatement>) call, so all statements run within a single open and
            // close.
            List<SqlStatement> sqllist = new List<SqlStatement>();
            foreach (String sql in sqls)
            {
                SqlStatement cStatement = new SqlStatement();
                cStatement.SqlClause = sql;
                sqllist.Add(cStatement);
            }
            return ExeSQL(sqllist);
        }


        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="sql">要执行的SQL语句</param>
        public Int32 ExeSQL(SqlStatement sql)
        {
            
            ConnectDB();

            try
            {
                OutputSQL(sql);
                return Connection.ExeSql(sql);
            }
            catch (Exception e)
            {
                OutputSQL(e);
                throw;
            }
            finally
            {
                CloseDB();
            }
        }

        /// <summary>
        /// 执行SQL语句（不使用事务）
        /// </summary>
        /// <param name="sqls">SQL语句集合</param>
        public Int32 ExeSQLNoTrans(List<String> sqls)
        {
            
            // Same wrapping as the list overload of ExeSQL, but the result goes to the
            // no-transaction path and its count is returned.
            List<SqlStatement> cSQLs = new List<SqlStatement>();
            foreach (String sql in sqls)
            {
                SqlStatement cStatement = new SqlStatement();
                cStatement.SqlClause = sql;
                cSQLs.Add(cStatement);
            }
            return ExeSQLNoTrans(cSQLs);

        }

        /// <summary>
        /// 执行SQL语句（不使用事务）
        /// </summary>
        /// <param name="sqls">SQL语句集合</param>
        public Int32 ExeSQLNoTrans(List<SqlStatement> sqls)
        {
            
            ConnectDB();

            try
            {
                // All statements are logged up front, before any of them runs, so the log lists
                // the whole batch even if an early one fails.
                sqls.ForEach(OutputSQL);
                return Connection.ExeSqlListNoTrans(sqls);
            }
            catch (Exception e)
            {
                OutputSQL(e);
                throw;
            }
            finally
            {
                CloseDB();
            }

        }

        /// <summary>
        /// 执行SQL语句事务
        /// </summary>
        /// <param name="sqls">SQL语句集合</param>
        public Boolean ExeSQL(List<SqlStatement> sqls)
        {
            
            ConnectDB();

            try
            {
                sqls.ForEach(OutputSQL);
                // The Boolean result comes from ExeSqlList itself; this method only adds the open,
                // log and close around it.
                return Connection.ExeSqlList(sqls);
            }
            catch (Exception e)
            {
                OutputSQL(e);
                throw;
            }
            finally
            {
                CloseDB();
            }

        }

        /// <summary>
        /// 输出错误日志
        /// </summary>
        public void OutputSQL(Exception ex)
        {
            // Each write opens the file in Append mode, which creates it when missing, and closes
            // it again, so no handle is held between calls. Any I/O failure is swallowed, so
            // logging never changes the outcome of a database call.
            if (DBConfig.IsWriteLog)
            {
                try
                {
                    String cszLogFile = DBConfig.LogFile;
                    FileStream fs = new FileStream(cszLogFile, FileMode.Append);
                    StreamWriter w = new StreamWriter(fs, Encoding.Default);
                    w.WriteLine(ex.Message);
                    w.WriteLine(ex.StackTrace);
                    // "=".PadLeft(100) gives a 100-character line of 99 spaces and then one equals
                    // sign, used to separate entries.
                    w.WriteLine("=".PadLeft(100));
                    w.WriteLine();
                    w.Close();
                    fs.Close();
                }
                catch (Exception)
                { }
            }
        }



        /// <summary>
        /// Same append and separator format as the exception overload, used for status text such as
        /// the connect and close messages.
        /// </summary>
        private void OutputSQL(String message)
        {
            if (DBConfig.IsWriteLog)
            {
                try
                {
                    String cszLogFile = DBConfig.LogFile;
                    FileStream fs = new FileStream(cszLogFile, FileMode.Append);
                    StreamWriter w = new StreamWriter(fs, Encoding.Default);
                    w.WriteLine(message);
                    w.WriteLine("=".PadLeft(100));
                    w.WriteLine();
                    w.Close();
                    fs.Close();
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// 输出SQL日志
        /// </summary>
        private void OutputSQL(SqlStatement sql)
        {
            if (DBConfig.IsWriteLog)
            {
                try
                {
                    String cszLogFile = DBConfig.LogFile;
                    FileStream fs = new FileStream(cszLogFile, FileMode.Append);
                    StreamWriter w = new StreamWriter(fs, Encoding.Default);
                    w.WriteLine(sql.SqlClause);
                    // Each parameter is cast to DataParameter. Its Value returns DBNull.Value for
                    // null, and that value's ToString is empty, so a null parameter logs as
                    // "name=".
                    foreach (DataParameter p in sql.Parameters)
                    {
                        w.WriteLine(p.ParameterName + "=" + p.Value.ToString());
                    }
                    w.WriteLine("=".PadLeft(100));
                    w.WriteLine();
                    w.Close();
                    fs.Close();
                }
                catch (Exception)
                { }
            }
        }

       /// <summary>
        /// 获得数据库的系统日期
        /// </summary>
        /// <returns>日期字符串</returns>
        public String GetDBSysDate()
        {
            ConnectDB();

            try
            {
                SqlStatement sql = new SqlStatement();
                // GETDATE() is evaluated by the database server, so the result reflects the server
                // clock, not this machine's.
                sql.SqlClause = "SELECT GETDATE() AS ShiJian";
                sql.CommandType = CommandType.Text;
                OutputSQL(sql);
                Object shijian = Connection.QueryScalar(sql);
                // {0:d} formats the value with the current culture's short date pattern, which
                // drops the time of day.
                return String.Format("{0:d}", Convert.ToDateTime(shijian));
            }
            catch (Exception e)
            {
                OutputSQL(e);
                throw;
            }
            finally
            {
                CloseDB();
            }
        }

        /// <summary>
        /// 获取数据库的系统时间
        /// </summary>
        public DateTime DbDateTime
        {
            // Each read of this property makes a full round trip with its own open and close, so
            // repeated reads each cost a query.
            get
            {
                ConnectDB();

                try
                {
                    SqlStatement sql = new SqlStatement();
                    sql.SqlClause = "SELECT GETDATE() AS ShiJian";
                    sql.CommandType = CommandType.Text;
                    OutputSQL(sql);
                    Object shiJian = Connection.QueryScalar(sql);
                    return Convert.ToDateTime(shiJian);
                }
                catch (Exception e)
                {
                    OutputSQL(e);
                    throw;
                }
                finally
                {
                    CloseDB();
                }
            }
        }
    }
}
