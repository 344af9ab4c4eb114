/*
 * Combat effect kinds coded 1 to 12, with 0 left as Undefine.
 */
namespace FenriNex
{
	public enum FightEffectType
	{
		Undefine = 0,
		Shield = 1,
		Slow = 2,
		AttackDistance = 3,
		RecoveryHP = 4,
		DamageBackBuff = 5,
		DamageScreen = 6,
		DamageOneSide = 7,
		Damage = 8,
		SuckHpBuff = 9,
		DamageBackAttack = 10,
		AddWeaponUseCount = 11,
		AttackForce = 12,
	}
}
