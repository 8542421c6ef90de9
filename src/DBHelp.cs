/*
 * Keeps the AssistRun table of a SQLite file in step with the run state of one named assistant.
 * Rows are addressed by the assistant name together with a configuration ID. Most methods escape
 * their values, format them into a SQL template, and run the result through a new DBAccessSqlLite,
 * so each call opens and closes its own connection. InserRunData rebuilds the rows from a list of
 * configurations. The Update methods change the state, process ID, times or info of one row, and
 * SelectRunData reads the rows back into display objects. No exception leaves these methods:
 * InserRunData shows it in a message box, and the others swallow it or return what they have.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Collections.Generic;
using Common.Interface.Config;
using Common.Interface.Assist;
using Common.Interface.Default;
using Common.DBHelper;
using System.Windows.Forms;

namespace Common.DBHelper
{
    [Serializable]
    public class DBHelp
    {
        public String DbFile { get; set; }

        public String GameAssistName { get; set; }

        public DBHelp(String dbFile, String assistName)
        {
            DbFile = dbFile;
            GameAssistName = assistName;
        }

        /// <summary>
        /// 将值中的单引号转义，使其可安全放入SQL字符串常量中
        /// </summary>
        private static Object[] Escape(params Object[] values)
        {
            // Doubles every single quote so a value stays inside its '...' literal; for example,
            // it's becomes it''s. A null stays null, and String.Format renders it as empty. The
            // returned array becomes String.Format's argument array, so element i fills
            // placeholder {i}. A caller's String[] is passed as the params array itself through
            // array covariance, so each element is escaped, not the array as a whole.
            Object[] escaped = new Object[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                escaped[i] = values[i] == null ? null : values[i].ToString().Replace("'", "''");
            }
            return escaped;
        }

        /// <summary>
        /// 数据库运行表中会有一条该游戏助手运行ID数据列表
        /// 每一个ID代表一组连接器参数，连接不同的游戏账号
        /// </summary>
        public void InserRunData(List<IConfig> cfgs)
        {
            // The delete of this assistant's rows and one insert per configuration go through a
            // single ExeSQL(List) call. That makes the replacement one transaction: either all the
            // new rows appear or the old ones remain.
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);
            try
            {
                List<String> sqls = new List<String>();
                String sql = "DELETE FROM AssistRun WHERE GameAssistName='{0}'";
                sql = String.Format(sql, Escape(GameAssistName));
                sqls.Add(sql);

                foreach (var cfg in cfgs)
                {
                    // New rows start with an empty RoleName, State "停止中", ProcessID 0 and Runtime
                    // 0. cfg.Index becomes the row ID that every later update matches on.
                    sql = "INSERT INTO AssistRun(GameAssistName,ID,Name,FunctionVer,Account,UrlName,Server,RoleName,State,ProcessID,Runtime) VALUES('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}')";
                    sql = String.Format(sql, Escape(GameAssistName, cfg.Index, cfg.Name, cfg.FunctionVer, cfg.Account,
                        cfg.UrlName, cfg.Server, string.Empty, "停止中", 0, 0));
                    sqls.Add(sql);
                }

                dbAccess.ExeSQL(sqls);

            }
            catch (Exception e)
            {
                // Unlike the other methods here, a failure is shown to the user instead of being
                // swallowed.
                MessageBox.Show(e.ToString());
            }
        }

        public void UpdateStartRun(IConfig cfg, string RoleName)
        {
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);

            try
            {
                // {0} and {1} are the WHERE keys. The array below lists values in placeholder
                // order, so reordering it writes values into the wrong columns without any error.
                String sql = "Update AssistRun SET Name='{2}',FunctionVer='{3}',Account='{4}',UrlName='{5}',Server='{6}',RoleName='{7}',State='{8}',UpdateTime='{9}' WHERE GameAssistName='{0}' AND ID='{1}'";
                // UpdateTime is local time written as text in yyyy/MM/dd HH:mm:ss. In a custom
                // .NET format, '/' is replaced by the current culture's date separator.
                sql = String.Format(sql, Escape(
                    new String[] { GameAssistName, cfg.Index, cfg.Name, cfg.FunctionVer, cfg.Account, cfg.UrlName, cfg.Server, RoleName,
                        "运行中",DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")}));

                dbAccess.ExeSQL(sql);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears RoleName and ProcessID, resets Runtime to 0 and sets State to "停止中", the same
        /// values a freshly inserted row has.
        /// </summary>
        public void UpdateStop(String id)
        {
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);
            try
            {
                String sql = "Update AssistRun SET RoleName='',State='停止中',Runtime=0,ProcessID=0 WHERE GameAssistName='{0}' AND ID='{1}'";
                sql = String.Format(sql, Escape(GameAssistName, id));
                dbAccess.ExeSQL(sql);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlike UpdateStop, this sets State to "打开" and leaves Runtime as it is.
        /// </summary>
        public void UpdateAbort(String id)
        {
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);
            try
            {
                String sql = "Update AssistRun SET RoleName='',State='打开',ProcessID=0 WHERE GameAssistName='{0}' AND ID='{1}'";
                sql = String.Format(sql, Escape(GameAssistName, id));
                dbAccess.ExeSQL(sql);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 一个游戏进程只有一个role
        /// </summary>
        public void UpdateAbortByProcessID(Int32 processid)
        {
            // Matches on process ID instead of configuration ID, so every row of this assistant
            // holding that process ID is cleared. The integer is written without quotes.
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);
            try
            {
                String sql = "Update AssistRun SET RoleName='',State='打开',ProcessID=0 WHERE GameAssistName='{0}' AND ProcessID={1}";
                sql = String.Format(sql, Escape(GameAssistName, processid));
                dbAccess.ExeSQL(sql);
            }
            catch (Exception)
            {
            }
        }

        public void UpdateProcessID(String id, Int32 ProcessID)
        {
            // Sets State to "运行中" together with the process ID, leaving StartTime and UpdateTime
            // as they are.
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);
            try
            {
                String sql = "UPDATE AssistRun SET ProcessID='{2}',State='{3}' WHERE GameAssistName='{0}' AND ID='{1}'";
                sql = String.Format(sql, Escape(
                    new String[] { GameAssistName, id, ProcessID.ToString(),
                        "运行中"}));
                dbAccess.ExeSQL(sql);
            }
            catch (Exception)
            {
            }
        }

        public void UpdateStartTime(String id,int processId)
        {
            // Stamps StartTime with the current local time and resets Runtime. SelectRunData works
            // out the displayed run time from this StartTime.
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);
            try
            {
                String sql = "UPDATE AssistRun SET State='{2}',StartTime='{3}',Runtime=0, ProcessID='{4}' WHERE GameAssistName='{0}' AND ID='{1}'";
                sql = String.Format(sql, Escape(
                    new String[] { GameAssistName, id, 
                        "运行中",DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                        processId.ToString()}));
                dbAccess.ExeSQL(sql);
            }
            catch (Exception)
            {
            }
        }

        public void UpdateAssistInfo(String id, String info)
        {
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);
            try
            {
                String sql = "UPDATE AssistRun SET AssistInfo='{2}' WHERE GameAssistName='{0}' AND ID='{1}'";
                sql = String.Format(sql, Escape(GameAssistName, id, info));
                dbAccess.ExeSQL(sql);
            }
            catch (Exception)
            {
            }
        }

        public void UpdateSaveConfig(IConfig cfg)
        {
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);

            try
            {
                // Refreshes only the configuration columns; the state, process and time columns
                // stay as they are.
                String sql = "Update AssistRun SET Name='{2}',FunctionVer='{3}',Account='{4}',UrlName='{5}',Server='{6}' WHERE GameAssistName='{0}' AND ID='{1}'";
                sql = String.Format(sql, Escape(
                    new String[] { GameAssistName, cfg.Index, cfg.Name, cfg.FunctionVer, 
                        cfg.Account, cfg.UrlName, cfg.Server}));

                dbAccess.ExeSQL(sql);
            }
            catch (Exception)
            {
            }
        }

        public void UpdateTime(String id, Int32 ProcessID, String RoleName)
        {
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);

            try
            {
                // Each call refreshes UpdateTime and forces State to "运行中", even on a row that was
                // stopped before.
                String sql = "Update AssistRun SET UpdateTime='{2}',ProcessID='{3}',RoleName='{4}',State='运行中' WHERE GameAssistName='{0}' AND ID='{1}'";
                sql = String.Format(sql, Escape(new String[] { GameAssistName, id,
                    DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), ProcessID.ToString(), RoleName }));
                dbAccess.ExeSQL(sql);
            }
            catch (Exception)
            {
            }
        }

        public void UpdateTimeAndInfo(String id, Int32 ProcessID,
            String RoleName, String info)
        {
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);

            try
            {
                // Does the same as UpdateTime and also writes AssistInfo, all in one statement.
                String sql = "Update AssistRun SET UpdateTime='{2}',ProcessID='{3}',RoleName='{4}',AssistInfo='{5}',State='运行中' WHERE GameAssistName='{0}' AND ID='{1}'";
                sql = String.Format(sql, Escape(new String[] { GameAssistName, id,
                DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), ProcessID.ToString(), RoleName,info }));
                dbAccess.ExeSQL(sql);
            }
            catch (Exception)
            {
            }
        }


        public void UpdateIsMonitor(String id, Boolean isMonitor)
        {
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);
            try
            {
                // {2} has no quotes, so the column receives the number 1 or 0. SelectRunData reads
                // it back with Convert.ToBoolean.
                String sql = "Update AssistRun SET IsMonitor={2} WHERE GameAssistName='{0}' AND ID='{1}'";
                sql = String.Format(sql, Escape(GameAssistName, id, isMonitor ? "1" : "0"));
                dbAccess.ExeSQL(sql);
            }
            catch (Exception)
            {
            }

        }

        public void Delete()
        {
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);

            try
            {
                // Removes every row for this assistant name, whatever its state.
                String sql = "DELETE FROM AssistRun WHERE GameAssistName='{0}'";
                sql = String.Format(sql, Escape(GameAssistName));
                dbAccess.ExeSQL(sql);
            }
            catch (Exception)
            {
            }
        }

        public List<IAssistRunData> SelectRunData()
        {
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);
            List<IAssistRunData> runDataList = new List<IAssistRunData>();

            try
            {
                // Rows come sorted by UrlName descending, then by ID.
                String sql = "SELECT * FROM AssistRun WHERE GameAssistName='{0}' ORDER BY UrlName DESC,ID";
                sql = String.Format(sql, Escape(GameAssistName));
                DataTable dt = dbAccess.QueryData(sql).Tables[0];
                foreach (DataRow dr in dt.Rows)
                {
                    // A row with a process but no StartTime gets one stamped now through
                    // UpdateStartTime, which uses its own connection. The local row still has an
                    // empty StartTime, so RunTime is not computed for it until the next read.
                    if (Convert.ToInt32(dr["ProcessID"]) > 0 && String.IsNullOrEmpty(dr["StartTime"].ToString()))
                    {
                        UpdateStartTime(dr["ID"].ToString(), Convert.ToInt32(dr["ProcessID"]));
                        dr["Runtime"] = 0;
                    }

                    AssistRunData arData = new AssistRunData();
                    arData.Index = dr["ID"].ToString();
                    arData.Name = dr["Name"].ToString();
                    arData.Account = dr["Account"].ToString();
                    arData.Server = dr["Server"].ToString();
                    arData.UrlName = dr["UrlName"].ToString();
                    arData.FunctionVer = dr["FunctionVer"].ToString();
                    arData.RoleName = dr["RoleName"].ToString();
                    arData.State = dr["State"].ToString();
                    arData.ProcessID = Convert.ToInt32(dr["ProcessID"]);
                    arData.IsMonitor = Convert.ToBoolean(dr["IsMonitor"]);
                    if (arData.State == "运行中")
                    {

                        // RunTime is the whole number of seconds since StartTime. A start 90.7
                        // seconds ago gives 90, because the cast truncates.
                        if (!String.IsNullOrEmpty(dr["StartTime"].ToString()))
                        {
                            DateTime time =
                                Convert.ToDateTime(dr["StartTime"].ToString());
                            TimeSpan span = DateTime.Now.Subtract(time);
                            arData.RunTime = (int)span.TotalSeconds;
                        }

                        // Operate holds the action label for the row: "停止" for a running row and
                        // "打开" otherwise.
                        arData.Operate = "停止";
                    }
                    else
                    {
                        arData.Operate = "打开";
                    }
                    // Reading AssistInfo throws if the column is not in the result. That is
                    // ignored, and AssistInfo keeps its default.
                    try
                    {
                        arData.AssistInfo = dr["AssistInfo"].ToString();
                    }
                    catch { }
                    arData.SetupConfig = "设置";
                    runDataList.Add(arData);
                }

                return runDataList;
            }
            catch (Exception)
            {
                // Any failure, for example a DBNull in ProcessID, which Convert.ToInt32 rejects,
                // returns the rows collected so far, possibly none.
                return runDataList;
            }
        }

        public int GetProcessID(String configID)
        {
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);
            Int32 pid = 0;

            try
            {
                // Matches on ID alone, not on GameAssistName, and takes the first row. Returns 0
                // when there is no row or on error.
                String sql = "SELECT ProcessID FROM AssistRun WHERE ID='{0}'";
                sql = String.Format(sql, Escape(configID));
                DataTable dt = dbAccess.QueryData(sql).Tables[0];
                if (dt.Rows.Count > 0)
                {
                    pid = Convert.ToInt32(dt.Rows[0]["ProcessID"]);
                }

                return pid;
            }
            catch (Exception)
            {
                return pid;
            }
        }

        public List<Int32> GetAllProcessID()
        {
            DBAccessSqlLite dbAccess = new DBAccessSqlLite(DbFile);
            List<Int32> allpids = new List<int>();

            try
            {
                // Collects nonzero process IDs from the rows of every assistant, not only this
                // one. On error, the IDs read so far are returned.
                String sql = "SELECT ProcessID FROM AssistRun WHERE ProcessID<>0";
                DataTable dt = dbAccess.QueryData(sql).Tables[0];
                foreach (DataRow dr in dt.Rows)
                {
                    allpids.Add(Convert.ToInt32(dr["ProcessID"]));
                }

                return allpids;
            }
            catch (Exception)
            {
                return allpids;
            }
        }
    }
}
