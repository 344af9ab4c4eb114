/*
 * Entity ids for the enemy, two hpEmy entries and effect1.
 */
namespace FenriNex
{
	public enum EntityId
	{
		Enemy = 200001,
		hpEmy0 = 200002,
		hpEmy1 = 200003,
		effect1 = 201001,
	}
}
