/*
 * Sets up a fresh SQLite database from the file named in db.config, records two assistant runs
 * through DBHelp, and then reads one of them back through DBAccess. The order of steps matters.
 * The connection string gives the file path. The file is deleted and rebuilt from AssistRun.sql
 * before DBHelp writes to it. DBAccess then reads with the same ConfigInfoDB, so it sees the rows
 * that DBHelp just wrote.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Common.DBHelper;
using Common.Interface.Assist;
using Common.Interface.Config;

namespace Example
{
    /// <summary>
    /// Records two assistant runs with DBHelp, then reads them back with DBAccess on Config\db.config.
    /// </summary>
    class Program
    {
        static void Main()
        {
            // Without a byte-order mark the console output stays plain UTF-8, so the Chinese run
            // names print as text.
            Console.OutputEncoding = new UTF8Encoding(false);
            ConfigInfoDB config;
            using (FileStream stream = File.OpenRead(ConfigInfoDB.ConfigFile))
            {
                config = (ConfigInfoDB)new XmlSerializer(typeof(ConfigInfoDB)).Deserialize(stream);
            }
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = config.DBConnectionString;
            // The indexer throws ArgumentException if the connection string has no Data Source
            // key; key lookup ignores case.
            String dbFile = (String)builder["Data Source"];

            // File.Delete does nothing when the file is absent, so each run starts from an empty
            // schema.
            File.Delete(dbFile);
            new DBAccessSqlLite(dbFile).ExeSQL(File.ReadAllText("AssistRun.sql"));

            DBHelp help = new DBHelp(dbFile, "Example");
            help.InserRunData(new List<IConfig> { new AssistConfig("1", "甲"), new AssistConfig("2", "乙") });
            // This gives run "1" the process ID 1234, which the parameterized query below filters
            // on.
            help.UpdateStartTime("1", 1234);
            foreach (IAssistRunData run in help.SelectRunData())
            {
                Console.WriteLine("AssistRun {0} {1}: {2}, {3}, ProcessID {4}", run.Index, run.Name, run.State,
                    run.Operate, run.ProcessID);
            }

            DBAccess db = new DBAccess();
            // DBAccess takes its driver and connection string from this config, so it opens the
            // same file as DBHelp.
            db.DBConfig = config;
            SqlStatement sql = new SqlStatement("SELECT ID, Name, State FROM AssistRun WHERE ProcessID=@pid");
            sql.Parameters.Add(new DataParameter("@pid", 1234));
            foreach (DataRow row in db.QueryData(sql).Rows)
            {
                Console.WriteLine("DBAccess row: {0} {1} {2}", row["ID"], row["Name"], row["State"]);
            }
            Console.WriteLine("GetDBSysDate: " + db.GetDBSysDate());
        }
    }

    class AssistConfig : IConfig
    {
        public AssistConfig(String index, String name)
        {
            Index = index;
            Name = name;
        }

        public String Index { get; private set; }

        public String Name { get; private set; }

        public String FunctionVer { get { return "1.0"; } }

        /// <summary>
        /// Account and Server follow Index, so for example "2" gives "account2" and "S2".
        /// </summary>
        public String Account { get { return "account" + Index; } }

        public String UrlName { get { return "server.example"; } }

        public String Server { get { return "S" + Index; } }
    }
}
