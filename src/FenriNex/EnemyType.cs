/*
 * Enemy kinds with explicit codes 1 and 4.
 */
namespace FenriNex
{
	public enum EnemyType
	{
		Normal = 1,
		FlyItem = 4,
	}
}
