/*
 * Records analytics events as one info-level log line each, prefixed with [DataLog] so they can be
 * filtered. The class holds no state, so every call only formats its arguments and writes them.
 */
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 数据统计：每个事件记一行日志。
    /// </summary>
    public class DataLog
    {
        /// <summary>
        /// Created once when the class is first used; callers reach every method through this
        /// single instance.
        /// </summary>
        public static DataLog Instance { get; } = new DataLog();

        /// <summary>
        /// 页面开始。
        /// </summary>
        public void PageBegin(PageId pageId)
        {
            Log.Info("[DataLog] PageBegin {0}", pageId);
        }

        /// <summary>
        /// 页面结束。
        /// </summary>
        public void PageEnd(PageId pageId)
        {
            Log.Info("[DataLog] PageEnd {0}", pageId);
        }

        /// <summary>
        /// 开始关卡（-1 为无尽模式）。
        /// </summary>
        public void StartLevel(int level)
        {
            Log.Info("[DataLog] StartLevel {0}", level);
        }

        /// <summary>
        /// 结束关卡。
        /// </summary>
        public void OverLevel(int level, bool isWin)
        {
            // The outcome is written as the word win or lose rather than as a boolean, for example
            // OverLevel 3 win.
            Log.Info("[DataLog] OverLevel {0} {1}", level, isWin ? "win" : "lose");
        }

        /// <summary>
        /// 技能升级。
        /// </summary>
        public void SkillUnlock(int skillId, int level)
        {
            Log.Info("[DataLog] SkillUnlock {0} {1}", skillId, level);
        }

        /// <summary>
        /// 皮肤解锁。
        /// </summary>
        public void SkinUnlock(int avatarId)
        {
            Log.Info("[DataLog] SkinUnlock {0}", avatarId);
        }

        /// <summary>
        /// 测试事件。
        /// </summary>
        public void TestEvent(string eventName)
        {
            Log.Info("[DataLog] TestEvent {0}", eventName);
        }
    }
}
