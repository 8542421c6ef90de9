/*
 * Holds the settings that DBAccess reads. DBConnectionString builds its connection, and DBDriver
 * is the type name it creates by reflection. IsWriteLog and LogFile decide whether, and where, log
 * text is appended. Logging is off by default.
 */
using System;

namespace Common.DBHelper
{
    [Serializable]
    public class ConfigInfoDB
    {
        public const string ConfigFile = "Config\\db.config";

        public String DBConnectionString { get; set; }
        public String DBConnectionStringDebug { get; set; }
        public String ThirdDBConnectionString { get; set; }

        private String dbDriver = "RendaVan.Common.DB.SqlDBDriver";

        public String DBDriver
        {
            get { return dbDriver; }
            set { dbDriver = value; }
        }

        private Boolean isWriteLog = false;

        public Boolean IsWriteLog
        {
            get { return isWriteLog; }
            set { isWriteLog = value; }
        }

        private String logFile = @"c:\temp\DataLog.txt";

        public String LogFile
        {
            get { return logFile; }
            set { logFile = value; }
        }
    }
}
