/*
 * Entity data that adds an avatar id to the entity and type ids.
 */
using UnityEngine;
using LitJson;

namespace FenriNex
{
    [System.Serializable]
    public class HeadTestData : EntityData
    {
        /// <summary>
        /// Both ids default to zero; AvatarId is left unset and starts at zero.
        /// </summary>
        public HeadTestData(int entityId = 0, int typeId = 0)
			:base (entityId, typeId)
        {
            
        }
        public int AvatarId { get; set; }

    }

}
