/*
 * Builds an IConfig for DBHelp tests from an index, name and URL name. The other values come from
 * the index, so "1" gives "ver1", "account1" and "server1", which the read-back test expects.
 */
using System;
using Common.Interface.Config;

namespace Common.DBHelper.Tests
{
    /// <summary>
    /// The IConfig that a caller of DBHelp hands in.
    /// </summary>
    public class TestConfig : IConfig
    {
        public TestConfig(String index, String name, String urlName)
        {
            Index = index;
            Name = name;
            UrlName = urlName;
            FunctionVer = "ver" + index;
            Account = "account" + index;
            Server = "server" + index;
        }

        public String Index { get; private set; }

        public String Name { get; private set; }

        public String FunctionVer { get; private set; }

        public String Account { get; private set; }

        public String UrlName { get; private set; }

        public String Server { get; private set; }
    }
}
