/*
 * Carries out each IConnection call on one ADO.NET connection. Each call turns a SqlStatement into
 * a command for that connection's own provider. Queries fill a DataTable through a data adapter
 * from the provider's factory. Writes run single commands, or run a list either inside one
 * transaction or one after another. The caller opens and closes the connection around the calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Common.DBHelper;

namespace RendaVan.Common.DB
{
    /// <summary>
    /// IConnection over any ADO.NET connection. DBAccess opens and closes it around every call.
    /// </summary>
    public class AdoConnection : IConnection
    {
        private DbConnection connection;

        public AdoConnection(DbConnection connection)
        {
            this.connection = connection;
        }

        public void Open()
        {
            connection.Open();
        }

        public void Close()
        {
            connection.Close();
        }

        public DataTable Query(SqlStatement sql, String tableName)
        {
            DataTable table = new DataTable(tableName);
            // Disposing an adapter does not dispose its SelectCommand, so the second using
            // releases the command.
            using (DbDataAdapter adapter = CreateAdapter(sql))
            using (adapter.SelectCommand)
            {
                adapter.Fill(table);
            }
            return table;
        }

        public DataTable Query(SqlStatement sql, Int32 startRecord, Int32 maxRecords)
        {
            DataTable table = new DataTable("NewTable");
            using (DbDataAdapter adapter = CreateAdapter(sql))
            using (adapter.SelectCommand)
            {
                // The adapter skips startRecord rows and keeps up to maxRecords. For example, 1
                // and 2 over IDs 1, 2, 3 gives 2 and 3. The table is always named "NewTable".
                adapter.Fill(startRecord, maxRecords, table);
            }
            return table;
        }

        public Object QueryScalar(SqlStatement sql)
        {
            using (DbCommand command = CreateCommand(sql))
            {
                return command.ExecuteScalar();
            }
        }

        public Int32 ExeSql(SqlStatement sql)
        {
            using (DbCommand command = CreateCommand(sql))
            {
                return command.ExecuteNonQuery();
            }
        }

        public Boolean ExeSqlList(List<SqlStatement> sqls)
        {
            // BeginTransaction needs the connection already open.
            DbTransaction transaction = connection.BeginTransaction();
            try
            {
                foreach (SqlStatement sql in sqls)
                {
                    using (DbCommand command = CreateCommand(sql))
                    {
                        // Every command in the batch must join the transaction, or the provider
                        // may reject it or run it outside the rollback.
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
                // Success always returns true; a failure surfaces as the rethrown exception, never
                // as false.
                return true;
            }
            catch
            {
                transaction.Rollback();
                throw;
            }
        }

        /// <summary>
        /// There is no transaction here, so statements that ran before a failing one stay applied,
        /// and the running count is lost when the exception propagates.
        /// </summary>
        public Int32 ExeSqlListNoTrans(List<SqlStatement> sqls)
        {
            Int32 count = 0;
            foreach (SqlStatement sql in sqls)
            {
                count += ExeSql(sql);
            }
            return count;
        }

        /// <summary>
        /// 创建带参数的命令
        /// </summary>
        private DbCommand CreateCommand(SqlStatement sql)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql.SqlClause;
            command.CommandType = sql.CommandType;
            // Each parameter is copied into one created by this command, because a provider's
            // parameter collection takes only its own parameter type.
            foreach (IDbDataParameter p in sql.Parameters)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = p.ParameterName;
                parameter.Value = p.Value;
                parameter.DbType = p.DbType;
                parameter.Direction = p.Direction;
                parameter.Size = p.Size;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        /// <summary>
        /// 创建该连接所属驱动的数据适配器
        /// </summary>
        private DbDataAdapter CreateAdapter(SqlStatement sql)
        {
            // The factory is chosen from the connection itself, so the same code serves
            // SqlConnection and SQLiteConnection.
            DbDataAdapter adapter = DbProviderFactories.GetFactory(connection).CreateDataAdapter();
            adapter.SelectCommand = CreateCommand(sql);
            return adapter;
        }
    }
}
