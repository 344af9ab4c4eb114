/*
 * Entity logic variant that expects HeadTestData as its show data; it checks and stores that data
 * and names itself by entity id without touching the transform.
 */
using UnityEngine;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 实体类。
    /// </summary>
    public abstract class HeadTest : EntityLogic
    {
        [SerializeField]
        private HeadTestData m_EntityData = null;

        /// <summary>
        /// 获取实体编号。
        /// </summary>
        public int Id
        {
            get
            {
                // Reads the id from the framework entity that this logic belongs to.
                return Entity.Id;
            }
        }

        public static void ShowEntity(HeadTestData data)
        {

        }

        /// <summary>
        /// 实体显示时调用。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        protected override void OnShow(object userData)
        {
            base.OnShow(userData);

            // A wrong or null userData logs an error and returns before the name is set.
            m_EntityData = userData as HeadTestData;
            if (m_EntityData == null)
            {
                Log.Error("Entity data is invalid.");
                return;
            }

            Name = GameFramework.Utility.Text.Format("[Entity {0}]", Id.ToString());
        }
    }
}
