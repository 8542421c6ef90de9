// Stand-in for SQL Server, which can't be had on these machines. A ConfigInfoDB names it in DBDriver as
// "SqlServerStandIn.SQLiteDBDriver, SqlServerStandIn"; DBAccess then runs on the SQLite file that
// DBConnectionString names ("Data Source=<file>"), with GETDATE() added as a SQLite function.
using System;
using System.Data.SQLite;
using Common.DBHelper;
using RendaVan.Common.DB;

namespace SqlServerStandIn
{
    /// <summary>
    /// 以 SQLite 文件代替 SQL Server 的驱动
    /// </summary>
    public class SQLiteDBDriver : IDBDriver
    {
        static SQLiteDBDriver()
        {
            SQLiteFunction.RegisterFunction("GETDATE", 0, FunctionType.Scalar, null,
                new SQLiteInvokeDelegate(delegate(String name, Object[] args) { return DateTime.Now; }), null);
        }

        public IConnection CreateConnection(String connectString)
        {
            return new AdoConnection(new SQLiteConnection(connectString));
        }
    }
}
