/*
 * Handles a weapon lying on the floor. The constructor copies the config's use count and sets a
 * 60-second lifetime. FallToFloor creates the icon sprite at the given point and adds the item to
 * GameController.FloorWeaponList. Because this is a plain class, something must call Update each
 * frame, and only after FallToFloor has set WeaponGO. Update either equips the weapon on the
 * player or counts the lifetime down, and OnClose destroys the sprite and removes the item from
 * the list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FenriNex
{
	public class FloorWeapon
	{
		public DRWeapon WeaponCfg { get;  set; }
		public int LeftUseCount{ get; private set; }
		public float LeftTime{ get; private set; }
		public GameObject WeaponGO{ get;  set; }

		public FloorWeapon(DRWeapon weaponCfg)
		{
			WeaponCfg = weaponCfg;
			LeftUseCount = weaponCfg.UseCount;
			LeftTime = 60f;
		}

		public void FallToFloor(Vector3 fallPos)
		{
			// For config Id 5 this builds the name "weapon5" and the sprite path
			// "icon/weapon/weapon5".
			string icon_assetName = string.Format("weapon{0}",WeaponCfg.Id);
			string assetName_new = AssetUtility.GetUISpriteAsset("icon/weapon/" + icon_assetName);
			WeaponGO = ResourceUtility.CreateSprite (icon_assetName, assetName_new);

			WeaponGO.transform.position = fallPos;
			WeaponGO.transform.parent = GameController.Instance.transform;
			GameController.Instance.FloorWeaponList.Add (this);
		}
		// 踩中
		public bool Update()
		{
			// Pickup checks only the horizontal gap, so height never matters. With PlayerSizeX 0.5
			// the player picks the weapon up within 1 unit. The method returns true whenever the
			// item has closed itself.
			float X_off = Mathf.Abs(Player.Instance.transform.position.x - WeaponGO.transform.position.x);
			float playWidth = Globe.PlayerSizeX * 2;
			if (X_off <= playWidth)
			{
				WeaponEquip weaponHold = new WeaponEquip(WeaponCfg,LeftUseCount);
				weaponHold.AddToTarget (Player.Instance);
				OnClose ();
				return true;
			} else {
				LeftTime -= Time.deltaTime;
				if (LeftTime <= 0) {
					// 超时，消失
					OnClose();
					return true;
				}
			}
			return false;
		}
		public void OnClose()
		{
			Object.Destroy (WeaponGO);
			GameController.Instance.FloorWeaponList.Remove (this);
		}

	}
}
