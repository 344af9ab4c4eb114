/*
 * Serializable base data for an entity: an id and type id fixed at construction, plus a position
 * and rotation that Entity.OnShow copies onto the transform.
 */
using System;
using UnityEngine;

namespace FenriNex
{
    /// <summary>
    /// 实体数据。
    /// </summary>
    [Serializable]
    public abstract class EntityData
    {
        /// <summary>
        /// SerializeField lets Unity serialize these private fields, which is also what makes
        /// Entity's m_EntityData show them in the inspector.
        /// </summary>
        [SerializeField]
        private int m_Id = 0;

        [SerializeField]
        private int m_TypeId = 0;

        /// <summary>
        /// Position defaults to the origin and Rotation to no rotation when the caller never sets
        /// them.
        /// </summary>
        [SerializeField]
        private Vector3 m_Position = Vector3.zero;

        [SerializeField]
        private Quaternion m_Rotation = Quaternion.identity;

        /// <summary>
        /// 初始化实体数据的新实例。
        /// </summary>
        /// <param name="entityId">实体编号。</param>
        /// <param name="typeId">实体类型编号。</param>
        public EntityData(int entityId, int typeId)
        {
            // 0 means no id was chosen, so a fresh serial id from the entity component is used
            // instead; a caller therefore cannot request id 0.
            if (entityId == 0)
            {
                entityId = GameEntry.Entity.GenerateSerialId();
            }

            m_Id = entityId;
            m_TypeId = typeId;
        }

        /// <summary>
        /// 获取实体编号。
        /// </summary>
        public int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 获取实体类型编号。
        /// </summary>
        public int TypeId
        {
            get
            {
                return m_TypeId;
            }
        }

        /// <summary>
        /// 获取或设置位置。
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                m_Position = value;
            }
        }

        /// <summary>
        /// 获取或设置旋转。
        /// </summary>
        public Quaternion Rotation
        {
            get
            {
                return m_Rotation;
            }
            set
            {
                m_Rotation = value;
            }
        }
    }
}
