using System;
using System.Collections.Generic;
using System.Data;

namespace Common.DBHelper
{
    /// <summary>
    /// 数据库连接，DBAccess 在每次调用前后打开和关闭它
    /// </summary>
    public interface IConnection
    {
        void Open();

        void Close();

        /// <summary>
        /// 查询表格数据
        /// </summary>
        DataTable Query(SqlStatement sql, String tableName);

        /// <summary>
        /// 查询从 startRecord 开始的最多 maxRecords 条记录
        /// </summary>
        DataTable Query(SqlStatement sql, Int32 startRecord, Int32 maxRecords);

        /// <summary>
        /// 查询首列首行的值
        /// </summary>
        Object QueryScalar(SqlStatement sql);

        /// <summary>
        /// 执行SQL语句，返回影响的行数
        /// </summary>
        Int32 ExeSql(SqlStatement sql);

        /// <summary>
        /// 在一个事务中执行全部语句，失败时回滚并抛出异常
        /// </summary>
        Boolean ExeSqlList(List<SqlStatement> sqls);

        /// <summary>
        /// 逐条执行语句（不使用事务），返回影响的总行数
        /// </summary>
        Int32 ExeSqlListNoTrans(List<SqlStatement> sqls);
    }
}
