/*
 * Tests DBAccessSqlLite against a SQLite file. xUnit builds a new instance per test, so each test
 * gets its own temp file seeded with rows 1 a, 2 b and 3 c.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;

namespace Common.DBHelper.Tests
{
    public class DBAccessSqlLiteTests
    {
        private readonly DBAccessSqlLite db = new DBAccessSqlLite(Path.GetTempFileName());

        public DBAccessSqlLiteTests()
        {
            db.ExeSQL(new List<String> { "CREATE TABLE T (ID INTEGER, Name TEXT)",
                "INSERT INTO T VALUES (1, 'a'), (2, 'b'), (3, 'c')" });
        }

        [Fact]
        public void QueryDataNamesItsTable()
        {
            // Without a name the table is called "Table"; the second argument renames it.
            Assert.Equal("Table", db.QueryData("SELECT * FROM T").Tables[0].TableName);
            Assert.Equal("Rows", db.QueryData("SELECT * FROM T", "Rows").Tables[0].TableName);
        }

        [Fact]
        public void PagedQueryDataFillsOnePage()
        {
            // Skipping 1 row and taking 2 over IDs 1, 2, 3 leaves 2 and 3. SQLite INTEGER values
            // come back as Int64.
            DataTable page = db.QueryData("SELECT ID FROM T ORDER BY ID", 1, 2).Tables["NewTable"];

            Assert.Equal(new Int64[] { 2, 3 }, page.Rows.Cast<DataRow>().Select(r => (Int64)r["ID"]));
        }

        [Fact]
        public void ExeSQLCountsTheRowsItChanges()
        {
            Assert.Equal(2, db.ExeSQL("UPDATE T SET Name='x' WHERE ID>1"));
        }

        [Fact]
        public void ExeSQLListRollsBackEveryStatementWhenOneFails()
        {
            // The failing insert must also undo the DELETE before it, so all 3 rows remain.
            Assert.ThrowsAny<Exception>(() => db.ExeSQL(new List<String> { "DELETE FROM T", "", "INSERT INTO Missing VALUES (1)" }));

            Assert.Equal(3, db.QueryData("SELECT * FROM T").Tables[0].Rows.Count);
        }

        [Fact]
        public void UnopenableFileFailsWithTheOpenError()
        {
            // The directory does not exist, so opening the file fails; both overloads surface the
            // provider's SQLiteException rather than a wrapper.
            DBAccessSqlLite missing = new DBAccessSqlLite(Path.Combine(Path.GetTempPath(), "no-such-dir", "run.db"));

            Assert.Throws<SQLiteException>(() => missing.ExeSQL("DELETE FROM T"));
            Assert.Throws<SQLiteException>(() => missing.ExeSQL(new List<String> { "DELETE FROM T" }));
        }
    }
}
