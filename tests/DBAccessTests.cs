/*
 * Tests DBAccess through its ConfigInfoDB. Each instance points DBDriver at the SQLite driver by
 * type name and gives it a fresh temp file seeded with rows 1 a, 2 b and 3 c. The tests cover
 * parameterized, merged and paged queries, and transactional and non-transactional batches. They
 * also cover the database date, failures from unknown or default drivers, and logging of a failed
 * query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Xunit;

namespace Common.DBHelper.Tests
{
    public class DBAccessTests
    {
        private readonly DBAccess db = new DBAccess();

        public DBAccessTests()
        {
            db.DBConfig = new ConfigInfoDB();
            // The driver is named as "Namespace.Type, Assembly"; DBAccess resolves it only when a
            // call needs a connection.
            db.DBConfig.DBDriver = "SqlServerStandIn.SQLiteDBDriver, SqlServerStandIn";
            db.DBConfig.DBConnectionString = "Data Source=" + Path.GetTempFileName();
            db.ExeSQL(new List<String> { "CREATE TABLE T (ID INTEGER, Name TEXT)",
                "INSERT INTO T VALUES (1, 'a'), (2, 'b'), (3, 'c')" });
        }

        private static SqlStatement ByID(String table, Int32 id)
        {
            SqlStatement sql = new SqlStatement("SELECT Name FROM " + table + " WHERE ID=@id");
            sql.Parameters.Add(new DataParameter("@id", id));
            return sql;
        }

        private Int64 Count()
        {
            // SQLite returns COUNT(*) as Int64, hence the cast and the long literals in the
            // asserts.
            return (Int64)db.QueryScalar("SELECT COUNT(*) FROM T");
        }

        [Fact]
        public void QueryDataTakesParameters()
        {
            DataTable table = db.QueryData(ByID("T", 2));

            Assert.Equal("NewTable", table.TableName);
            Assert.Equal("b", Assert.Single(table.Rows.Cast<DataRow>())["Name"]);
        }

        [Fact]
        public void QueryDataListMergesTheResults()
        {
            // Both result sets land in the single "NewTable", one row each, giving 2.
            DataSet ds = db.QueryData(new List<String> { "SELECT Name FROM T WHERE ID=1", "SELECT Name FROM T WHERE ID=3" });

            Assert.Equal(2, ds.Tables["NewTable"].Rows.Count);
        }

        [Fact]
        public void PagedQueryDataFillsOnePage()
        {
            // Start 1, max 1 over a, b, c in ID order keeps only "b".
            DataTable page = db.QueryData("SELECT Name FROM T ORDER BY ID", 1, 1);

            Assert.Equal("b", Assert.Single(page.Rows.Cast<DataRow>())["Name"]);
        }

        [Fact]
        public void QueryScalarAndExeSQLCountRows()
        {
            // IDs 2 and 3 match, so 2 rows change and only ID 1 is left.
            Assert.Equal(2, db.ExeSQL("DELETE FROM T WHERE ID>1"));
            Assert.Equal(1L, Count());
        }

        [Fact]
        public void ExeSQLListRollsBackEveryStatementWhenOneFails()
        {
            Assert.ThrowsAny<Exception>(() => db.ExeSQL(new List<String> { "DELETE FROM T", "INSERT INTO Missing VALUES (1)" }));

            Assert.Equal(3L, Count());
        }

        [Fact]
        public void ExeSQLNoTransKeepsTheStatementsBeforeAFailure()
        {
            Assert.ThrowsAny<Exception>(() => db.ExeSQLNoTrans(new List<String> { "DELETE FROM T", "INSERT INTO Missing VALUES (1)" }));

            // Without a transaction the DELETE stays applied even though the insert failed, so the
            // count drops to 0.
            Assert.Equal(0L, Count());
        }

        [Fact]
        public void DatabaseDateIsToday()
        {
            // GetDBSysDate is compared with today's date as formatted by the current culture's "d"
            // pattern.
            Assert.Equal(DateTime.Today.ToString("d"), db.GetDBSysDate());
            Assert.Equal(DateTime.Today, db.DbDateTime.Date);
        }

        [Fact]
        public void UnknownDriverFailsWithItsName()
        {
            DBAccess unknown = new DBAccess();
            unknown.DBConfig = new ConfigInfoDB();
            unknown.DBConfig.DBDriver = "No.Such.Driver";

            // Setting the bad name does not throw; the first call does, with a DataException that
            // quotes the name.
            DataException e = Assert.Throws<DataException>(() => unknown.QueryData("SELECT 1"));
            Assert.Equal("Unknown DBDriver: No.Such.Driver", e.Message);
        }

        [Fact]
        public void DefaultDriverIsSqlServer()
        {
            DBAccess sqlServer = new DBAccess();
            sqlServer.DBConfig = new ConfigInfoDB();
            // With DBDriver left unset, the SQL Server driver is used. Port 1 and a 1-second
            // timeout make the connection fail quickly with SqlException.
            sqlServer.DBConfig.DBConnectionString = "Server=localhost,1;Connect Timeout=1";

            Assert.Throws<SqlException>(() => sqlServer.QueryData("SELECT 1"));
        }

        [Fact]
        public void FailingQueryIsLoggedAndStillThrows()
        {
            // A fresh temp file as the log lets the test read back exactly what this failure
            // wrote.
            db.DBConfig.IsWriteLog = true;
            db.DBConfig.LogFile = Path.GetTempFileName();

            Exception e = Assert.ThrowsAny<Exception>(() => db.QueryData(ByID("Missing", 2)));

            String log = File.ReadAllText(db.DBConfig.LogFile);
            // The log must hold the SQL text, each parameter as name=value, and the exception
            // message, and the exception must still reach the caller.
            Assert.Contains("SELECT Name FROM Missing WHERE ID=@id", log);
            Assert.Contains("@id=2", log);
            Assert.Contains(e.Message, log);
        }
    }
}
