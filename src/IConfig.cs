/*
 * Gives read-only access to the settings DBHelp stores when it inserts or updates a run.
 */
using System;

namespace Common.Interface.Config
{
    /// <summary>
    /// 游戏助手的一组连接器参数，由调用方提供
    /// </summary>
    public interface IConfig
    {
        String Index { get; }

        String Name { get; }

        String FunctionVer { get; }

        String Account { get; }

        String UrlName { get; }

        String Server { get; }
    }
}
