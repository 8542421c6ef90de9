/*
 * Gives a read-only view of one assistant run. In the tests, State and Operate change together as
 * a run is started, stopped or aborted.
 */
using System;

namespace Common.Interface.Assist
{
    /// <summary>
    /// AssistRun 表中的一条运行记录
    /// </summary>
    public interface IAssistRunData
    {
        String Index { get; }

        String Name { get; }

        String Account { get; }

        String Server { get; }

        String UrlName { get; }

        String FunctionVer { get; }

        String RoleName { get; }

        String State { get; }

        String Operate { get; }

        String AssistInfo { get; }

        String SetupConfig { get; }

        Int32 ProcessID { get; }

        Int32 RunTime { get; }

        Boolean IsMonitor { get; }
    }
}
