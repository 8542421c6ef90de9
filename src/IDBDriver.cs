using System;

namespace Common.DBHelper
{
    /// <summary>
    /// 数据库操作驱动，由 ConfigInfoDB.DBDriver 按类型名创建
    /// </summary>
    public interface IDBDriver
    {
        /// <summary>
        /// 创建数据库连接
        /// </summary>
        IConnection CreateConnection(String connectString);
    }
}
