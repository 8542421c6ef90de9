/*
 * Creates SQL Server connections. Each call returns a new connection, wrapped in AdoConnection,
 * that is not yet opened.
 */
using System;
using System.Data.SqlClient;
using Common.DBHelper;

namespace RendaVan.Common.DB
{
    /// <summary>
    /// SQL Server 驱动，ConfigInfoDB.DBDriver 的默认值
    /// </summary>
    public class SqlDBDriver : IDBDriver
    {
        public IConnection CreateConnection(String connectString)
        {
            return new AdoConnection(new SqlConnection(connectString));
        }
    }
}
