/*
 * Pairs SQL text with its parameters. The command type starts as Text, and the parameter list
 * starts empty and cannot be replaced, so callers add parameters to it.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Common.DBHelper
{
    /// <summary>
    /// 一条SQL语句及其参数
    /// </summary>
    public class SqlStatement
    {
        public SqlStatement()
        {
            CommandType = CommandType.Text;
            Parameters = new List<IDbDataParameter>();
        }

        public SqlStatement(String sql)
            : this()
        {
            SqlClause = sql;
        }

        public String SqlClause { get; set; }

        public CommandType CommandType { get; set; }

        public List<IDbDataParameter> Parameters { get; private set; }
    }
}
