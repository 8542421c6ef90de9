/*
 * Holds one AssistRun record in settable properties, so DBHelp.SelectRunData can fill it and hand
 * it out as the read-only IAssistRunData. The tests expect ProcessID 0 for a run that is not
 * started and the default false for IsMonitor.
 */
using System;
using Common.Interface.Assist;

namespace Common.Interface.Default
{
    /// <summary>
    /// DBHelp.SelectRunData 填充的运行记录
    /// </summary>
    public class AssistRunData : IAssistRunData
    {
        public String Index { get; set; }

        public String Name { get; set; }

        public String Account { get; set; }

        public String Server { get; set; }

        public String UrlName { get; set; }

        public String FunctionVer { get; set; }

        public String RoleName { get; set; }

        public String State { get; set; }

        public String Operate { get; set; }

        public String AssistInfo { get; set; }

        public String SetupConfig { get; set; }

        public Int32 ProcessID { get; set; }

        public Int32 RunTime { get; set; }

        public Boolean IsMonitor { get; set; }
    }
}
