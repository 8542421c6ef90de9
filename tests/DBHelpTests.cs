/*
 * Tests DBHelp on a temp SQLite file built from AssistRun.sql before each test. Insert opens a
 * DBHelp for one assistant name and stores the given configs through it. Several assistants can
 * share the file, which shows that their updates, deletes and empty inserts touch only their own
 * rows. It also shows that GetAllProcessID reads across all of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Interface.Assist;
using Common.Interface.Config;
using Xunit;

namespace Common.DBHelper.Tests
{
    public class DBHelpTests
    {
        private readonly String dbFile = Path.GetTempFileName();

        public DBHelpTests()
        {
            // The script is located from the test output directory, not from the working
            // directory.
            new DBAccessSqlLite(dbFile).ExeSQL(File.ReadAllText(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AssistRun.sql")));
        }

        private DBHelp Insert(String assistName, params IConfig[] cfgs)
        {
            DBHelp help = new DBHelp(dbFile, assistName);
            help.InserRunData(cfgs.ToList());
            return help;
        }

        [Fact]
        public void InserRunDataIsReadBackBySelectRunData()
        {
            // A name with an apostrophe checks that the quote survives the write and the read.
            DBHelp help = Insert("assist", new TestConfig("2", "b", "a"), new TestConfig("1", "O'Brien", "a"),
                new TestConfig("3", "c", "z"));

            List<IAssistRunData> rows = help.SelectRunData();

            // The expected read-back order is 3, 1, 2, which is neither insertion order nor Index
            // order.
            Assert.Equal(new[] { "3", "1", "2" }, rows.Select(r => r.Index));
            IAssistRunData row = rows[1];
            // A new run takes FunctionVer, Account and Server from the config, has an empty
            // RoleName, and shows the stopped State and Operate texts.
            Assert.Equal(new[] { "O'Brien", "ver1", "account1", "a", "server1", "", "停止中", "打开", "设置" },
                new[] { row.Name, row.FunctionVer, row.Account, row.UrlName, row.Server, row.RoleName, row.State,
                    row.Operate, row.SetupConfig });
            Assert.Equal(0, row.ProcessID);
            Assert.False(row.IsMonitor);
        }

        [Fact]
        public void StartedRunShowsRunningUntilStoppedOrAborted()
        {
            DBHelp help = Insert("assist", new TestConfig("1", "a", "u"));

            help.UpdateStartTime("1", 4321);
            IAssistRunData row = help.SelectRunData()[0];
            Assert.Equal(new[] { "运行中", "停止" }, new[] { row.State, row.Operate });
            Assert.Equal(4321, row.ProcessID);

            // Stopping restores the stopped texts and resets ProcessID to 0.
            help.UpdateStop("1");
            row = help.SelectRunData()[0];
            Assert.Equal(new[] { "停止中", "打开" }, new[] { row.State, row.Operate });
            Assert.Equal(0, row.ProcessID);

            help.UpdateStartRun(new TestConfig("1", "renamed", "url"), "role");
            // The numeric argument ends up as ProcessID, which the asserts below check as 55.
            help.UpdateTimeAndInfo("1", 55, "role", "info");
            row = help.SelectRunData()[0];
            Assert.Equal(new[] { "运行中", "renamed", "role", "info" }, new[] { row.State, row.Name, row.RoleName, row.AssistInfo });
            Assert.Equal(55, row.ProcessID);

            help.UpdateAbortByProcessID(55);
            row = help.SelectRunData()[0];
            // An abort finds the row by process 55, clears RoleName, and resets ProcessID to 0.
            Assert.Equal(new[] { "打开", "" }, new[] { row.State, row.RoleName });
            Assert.Equal(0, row.ProcessID);
        }

        [Fact]
        public void SavedConfigInfoAndMonitorFlagAreReadBack()
        {
            DBHelp help = Insert("assist", new TestConfig("1", "a", "u"));

            // Saving a config changes Name and UrlName but leaves the run stopped.
            help.UpdateSaveConfig(new TestConfig("1", "renamed", "url"));
            help.UpdateAssistInfo("1", "info");
            help.UpdateIsMonitor("1", true);

            IAssistRunData row = help.SelectRunData()[0];
            Assert.Equal(new[] { "renamed", "url", "停止中", "info" }, new[] { row.Name, row.UrlName, row.State, row.AssistInfo });
            Assert.True(row.IsMonitor);
        }

        [Fact]
        public void ProcessIDsAreFoundByConfigAndAcrossAssistants()
        {
            DBHelp first = Insert("first", new TestConfig("1", "a", "u"), new TestConfig("2", "b", "u"));
            DBHelp second = Insert("second", new TestConfig("3", "c", "u"));
            first.UpdateProcessID("2", 200);
            second.UpdateProcessID("3", 300);

            Assert.Equal(200, first.GetProcessID("2"));
            Assert.Equal(0, first.GetProcessID("1"));
            // Run "1" has ProcessID 0 and is left out, so only 200 and 300 appear. They are sorted
            // because the returned order is not fixed.
            Assert.Equal(new[] { 200, 300 }, first.GetAllProcessID().OrderBy(p => p));
        }

        [Fact]
        public void EmptyInsertAndDeleteRemoveOnlyThisAssistantsRows()
        {
            DBHelp first = Insert("first", new TestConfig("1", "a", "u"));
            DBHelp second = Insert("second", new TestConfig("2", "b", "u"));
            DBHelp third = Insert("third", new TestConfig("3", "c", "u"));

            // Inserting an empty list clears this assistant's rows, just as Delete does for the
            // second one, while the third keeps its row.
            first.InserRunData(new List<IConfig>());
            second.Delete();

            Assert.Empty(first.SelectRunData());
            Assert.Empty(second.SelectRunData());
            Assert.Single(third.SelectRunData());
        }
    }
}
