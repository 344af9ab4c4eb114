/*
 * Hands out entity serial ids from one shared counter that counts down from zero.
 */
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 实体组件扩展。
    /// </summary>
    public static class EntityExtension
    {
        // 自动生成的实体编号为负数，与配置的正编号不冲突。
        private static int s_SerialId = 0;

        /// <summary>
        /// 生成实体序列编号。
        /// </summary>
        public static int GenerateSerialId(this EntityComponent entityComponent)
        {
            // The pre-decrement makes the first id -1, then -2, and so on.
            return --s_SerialId;
        }
    }
}
