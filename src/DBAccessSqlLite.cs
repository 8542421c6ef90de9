/*
 * Runs plain SQL text against a SQLite file without keeping a connection between calls. Every
 * query or execute creates a fresh SQLiteConnection from the stored connection string, uses it,
 * and closes it in a finally block. A batch is made atomic by sending transaction statements as
 * ordinary SQL on that one connection, with a rollback attempt on any failure. The public
 * cConnection field holds a live connection only while a call is running.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace Common.DBHelper
{
    public class DBAccessSqlLite
    {
        public string pDBName;
        public Int32 cExeSucceedCount;
        public SQLiteConnection cConnection;
        public String cConnectString;

        public SQLiteTransaction transaction;
        public SQLiteCommand cExeCmd;

        public String DbFile { get; set; }

        #region ========
        public DBAccessSqlLite(string dbFile)
        {
            // Every ".mdb" in the path is removed, not only a trailing one, so "run.mdb" becomes
            // "run".
            dbFile = dbFile.Replace(".mdb", "");

            DbFile = dbFile;

            // The password part of the connection string is left empty.
            cConnectString = 
                string.Format("data source={0};password={1};",
                    dbFile, string.Empty);
        }



        #region ========
        public void ConnectDB()
        {
            ConnectDB(cConnectString);
        }
        #endregion

        #region ========
        /// <summary>
        /// Assigns a new connection to cConnection on every call. An open failure is passed to
        /// OutputSQL and rethrown.
        /// </summary>
        public void ConnectDB(String ConnectString)
        {
            try
            {
                //创建连接对象
                //打开连接
                cConnection = new SQLiteConnection(ConnectString);
                cConnection.Open();
            }
            catch (Exception e)
            {
                OutputSQL(e.ToString());
                throw;
            }
        }
        #endregion

        #region ========
        public void CloseDB()
        {
            // Closes only a connection that is open, so it does nothing after a failed open or a
            // second call.
            if (cConnection != null && cConnection.State == ConnectionState.Open)
                cConnection.Close();
        }
        #endregion

        #region ========
        public DataSet QueryData(String sql)
        {
            return QueryData(sql, "");
        }
        #endregion

        #region ========
        public DataSet QueryData(String sql, String TableName)
        {
            DataSet ds = null;

            try
            {
                ConnectDB();
                OutputSQL(sql);
                using (SQLiteDataAdapter da = new
                    SQLiteDataAdapter(sql, cConnection))
                {
                    ds = new DataSet();
                    //------填充数据集
                    da.Fill(ds);
                }
                // An empty TableName keeps the adapter's default name. Renaming reads Tables[0],
                // which exists only if the SQL returned a result set.
                if (TableName != "")
                    ds.Tables[0].TableName = TableName;

                return ds;
            }
            catch (Exception e)
            {
                OutputSQL(e.StackTrace);
                throw e;
            }
            finally
            {
                CloseDB();
            }
        }
        #endregion

        #region ========
        public DataSet QueryData(String sql, Int32 startRecord,
            Int32 maxRecords)
        {
            DataSet ds = null;
            try
            {

                ConnectDB();

                OutputSQL(sql);
                // This Fill overload skips the first startRecord rows, counting from zero, and
                // loads at most maxRecords into a table named NewTable. For example, 20 and 10
                // load rows 20 to 29, and maxRecords 0 loads all remaining rows.
                using (SQLiteDataAdapter da = new
                    SQLiteDataAdapter(sql, cConnection))
                {
                    ds = new DataSet();
                    //------填充数据集
                    da.Fill(ds, startRecord, maxRecords, "NewTable");
                }
                return ds;
            }
            catch (Exception e)
            {
                OutputSQL(e.StackTrace);
                throw e;
            }
            finally
            {
                CloseDB();
            }
        }
        #endregion

        #region ========
        public Int32 ExeSQL(String sql)
        {
            Int32 Result = 0;
            try
            {
                ConnectDB();
                OutputSQL(sql);
                using (SQLiteCommand Command = new SQLiteCommand(sql, cConnection))
                {
                    Result = Command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                OutputSQL(e.StackTrace);
                throw e;
            }
            finally
            {
                CloseDB();
            }

            return Result;
        }
        #endregion

        #region ========
        public Boolean ExeSQL(List<string> sqls)
        {
            try
            {
                ConnectDB();
                // index counts only non-empty statements, while the total shown is sqls.Count. For
                // ["A", "", "B"] the log shows 1 of 3 and then 2 of 3.
                int index = 1;
                // Begin, each statement and commit all run on the connection opened above, which
                // is what makes them one transaction.
                ExeTransactionSQL("Begin Transaction");
                foreach (string sql in sqls)
                {
                    if (sql != null && sql != "")
                    {
                        
                        OutputSQL("/* 第［" + index + " ／ " + sqls.Count + "］条 */");
                        ExeTransactionSQL(sql);
                        index++;
                    }
                }

                ExeTransactionSQL("Commit Transaction");
            }
            catch (Exception e)
            {
                // Rollback must run before CloseDB in finally, while the connection that holds the
                // transaction is still open. Where no transaction is active (the open failed, or
                // SQLite already rolled back) it fails too, and the original exception is rethrown.
                try
                {
                    ExeTransactionSQL("Rollback Transaction");
                }
                catch (Exception)
                {
                }
                OutputSQL(e.StackTrace);
                throw e;
            }
            finally
            {
                CloseDB();
            }

            // Returns true only after the commit succeeded; every failure surfaces as an
            // exception, never as false.
            return true;
        }

        /// <summary>
        /// Runs one statement on the current cConnection without opening or closing it, so
        /// ConnectDB must have been called first.
        /// </summary>
        private Int32 ExeTransactionSQL(String sql)
        {
            OutputSQL(sql);
            using (SQLiteCommand Command = new SQLiteCommand(sql, cConnection))
            {
                return Command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The body is empty, so every logging call in this class produces no output.
        /// </summary>
        public void OutputSQL(string strData)
        {         
        }
        #endregion
        #endregion
    }
}
