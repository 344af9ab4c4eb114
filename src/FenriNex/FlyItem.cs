/*
 * A pooled projectile owned by either the player or an enemy. InitData sets direction, owner and
 * damage. Each frame Update moves the projectile and faces it the right way, and closes it past
 * the screen edge. An enemy projectile then tests for a hit on the player. A player projectile
 * first tests enemy projectiles, then enemies on its flight side. Injured applies the enemy
 * projectile's effect code, which may close it or switch it to the player's side. OnClose hands it
 * back to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Spine;
using Spine.Unity;


namespace FenriNex
{
	public class FlyItem : MonoBehaviour
	{
		public int FlyItemEffect { get; set;}
		/// <summary>
		/// Remembers the last enemy hit, so a projectile that passes through does not hit the same
		/// enemy again on later frames while they still overlap. InitData clears it because pooled
		/// objects are reused.
		/// </summary>
		private Enemy LastAttackEmy { get; set;}
		public bool IsRightFly{ get; set;}
		public bool IsPlayers{ get; set;}
		public DRFlyitem FlyItemCfg{ get; set;}
		public int DamageVal{ get; set;}
		protected SkeletonAnimation anim{ get; set;}
        /// <summary>
        /// Scales both movement and Spine playback, so 0.5 runs the projectile at half speed.
        /// </summary>
        public float timeScale { get; set; } = 1f;

		void Awake ()
		{
			anim = GetComponent<SkeletonAnimation> ();
			if (transform.localScale.x != Globe.PlayerScale) {
				transform.localScale = new Vector3(Globe.PlayerScale,Globe.PlayerScale,Globe.PlayerScale);
			}
		}

		public string assetName;
		/// <summary>
		/// The parameter IsRightFly hides the property of the same name, so the assignments use
		/// this.
		/// </summary>
		public void InitData(bool IsRightFly, Vector3 pos, DRFlyitem flyitemCfg,int EnemyFlyItemEffect = 0,int damageVal = 1)
		{
			this.FlyItemCfg = flyitemCfg;
			this.IsRightFly = IsRightFly;
			this.DamageVal = damageVal;
			this.LastAttackEmy = null;
			// The default of 0 marks a player projectile. Any positive value makes it an enemy
			// projectile carrying that effect code.
			if (EnemyFlyItemEffect > 0) {
				IsPlayers = false;
				FlyItemEffect = EnemyFlyItemEffect;
			} else {
				IsPlayers = true;
			}
			transform.position = pos;
			anim.state.SetAnimation (0, flyitemCfg.AnimName, true);

			// OnClose uses this name as the pool key.
			assetName = flyitemCfg.AssetName;
		}
		
		void Update()
		{
			// Movement and collision freeze while the controller plays an effect.
			if (GameController.Instance.IsPlayingEffect ()) { return;}
			
			float deltTime = Time.deltaTime * timeScale;
			anim.timeScale = timeScale;
			anim.state.TimeScale = timeScale;
			
			transform.Translate (FlyItemCfg.FlySpeed * deltTime * (IsRightFly? Vector3.right:Vector3.left));
			// The ScaleX sign follows the direction, and multiplying by -1 keeps its size.
			if (IsRightFly) {
				if (anim.skeleton.ScaleX < 0) {
					anim.skeleton.ScaleX *= -1;	
				}
			} else {
				if (anim.skeleton.ScaleX > 0) {
					anim.skeleton.ScaleX *= -1;	
				}
			}
			// Viewport x of 1 or 0 gives the right or left screen edge, measured at world z 0.
			Vector3 toRightPos=Camera.main.ViewportToWorldPoint (new Vector3(IsRightFly?1:0,0,-Camera.main.transform.position.z));
			if ((IsRightFly && transform.position.x > toRightPos.x) || (!IsRightFly && transform.position.x < toRightPos.x)) {
				OnClose ();return;
			}
			// 对战者判断逻辑
			if (!IsPlayers) {
				Player player = Player.Instance;
				if (player.stateNow == Player.STATE_ATTACK_READY &&  player.goAttackReady == this) {
					return;// 躲避中
				}
				if (Utils.IsCollide_ByPosBounds (transform.position, player.gameObject)) {
					player.StateToInjured (null);
					OnClose ();
					return;
				}	
				// Enemy projectiles never test against enemies.
				return;
			} else {
				List<FlyItem> FlyItemList = GameController.Instance.FlyItemList;
				// Cancelling against enemy projectiles comes before damaging enemies. The enemy
				// projectile always closes, but this one closes only when UseRange is "Single". It
				// returns after the first hit, so there is at most one hit per frame.
				for (int i=0;i<FlyItemList.Count;i++) {
					FlyItem itemFly = FlyItemList [i];
					if (!itemFly.IsPlayers && Utils.IsCollide_ByPosBounds (transform.position, itemFly.gameObject)) {
						// OnColider to FlyItem 
						itemFly.OnClose ();
						if (FlyItemCfg.UseRange == "Single") {
							OnClose ();
						}
						return;
					}
				}
				// 持有者判断对战中敌人逻辑相撞检测
				List<Enemy> enemyList = GameController.Instance.enemyList[IsRightFly?1:0];
				foreach (var hurtEnemy in enemyList) {
					if (hurtEnemy != LastAttackEmy) {
						if ( hurtEnemy.stateNow != Enemy.STATE_DIE &&
						     !hurtEnemy.isEnemy_FlyItem &&
						     Utils.IsCollide_ByPosBounds (transform.position, hurtEnemy.gameObject)
						   ) 
						{
							LastAttackEmy = hurtEnemy;
							hurtEnemy.StateToInjured (DamageVal);
							if (FlyItemCfg.UseRange == "Single") {
								OnClose ();
							}
							return;
						}
					}
				}
			}
		}

		public void OnClose()
		{
			GameController.Instance.FlyItemList.Remove (this);
			GameEntry.MyObjectPool.Unspawn(assetName,gameObject);
		}

		/// <summary>
		/// Called on enemy projectiles, which are the only ones whose FlyItemEffect InitData sets.
		/// Effects 3 and 4 move the projectile to the player's side, so the next Update takes the
		/// player branch.
		/// </summary>
		public void Injured()
		{
			// 闪避
			if (FlyItemEffect == 1) {
				OnClose ();
			// 换成武器
			} else if (FlyItemEffect == 2) {
				if (FlyItemCfg.ToUserWeapon > 0) {
					// The converted weapon gets 0 as its use count.
					WeaponEquip weaponHold = new WeaponEquip (GameEntry.DataTable.GetWeaponCfg (FlyItemCfg.ToUserWeapon), 0);
					weaponHold.AddToTarget (Player.Instance);
				}
				OnClose ();
			// 反弹
			} else if (FlyItemEffect == 3) {
				// 反弹，转换阵营
				IsPlayers = true;
			} else if (FlyItemEffect == 4) {
                // 转向
                IsPlayers = true;
                IsRightFly = !IsRightFly;
			}

			// The effect icon is picked by config Id. It still runs after OnClose, because
			// FlyItemCfg stays readable. The sprite is destroyed by the callback passed to
			// ShowHeadItem.
			GameObject iconFlyitemEft = ResourceUtility.CreateSprite("iconFlyitemEft",AssetUtility.GetUISpriteAsset(string.Format("game/iconFlyitemEft{0}",FlyItemCfg.Id)));
			Player.Instance.ShowHeadItem (iconFlyitemEft.transform, 1f, ()=>
			{
				UnityEngine.Object.Destroy(iconFlyitemEft);
			});
		}
	}
}
