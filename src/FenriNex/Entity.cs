/*
 * Base entity logic that, when shown, takes its EntityData from userData and applies the data's
 * position and rotation to the transform.
 */
using UnityEngine;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 实体类。
    /// </summary>
    public abstract class Entity : EntityLogic
    {
        [SerializeField]
        private EntityData m_EntityData = null;

        /// <summary>
        /// 获取实体编号。
        /// </summary>
        public int Id
        {
            get
            {
                return base.Entity.Id;
            }
        }

        /// <summary>
        /// 实体显示时调用。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        protected override void OnShow(object userData)
        {
            base.OnShow(userData);

            // A userData that is not EntityData logs an error and leaves the name and transform
            // untouched.
            m_EntityData = userData as EntityData;
            if (m_EntityData == null)
            {
                Log.Error("Entity data is invalid.");
                return;
            }

            Name = GameFramework.Utility.Text.Format("[Entity {0}]", Id.ToString());

            CachedTransform.localPosition = m_EntityData.Position;
            CachedTransform.localRotation = m_EntityData.Rotation;
            // Scale is reset to one on each show, since EntityData carries no scale.
            CachedTransform.localScale = Vector3.one;
        }
    }
}
