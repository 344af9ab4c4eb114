/*
 * Scene ids for menu, game, level map and skill, numbered 1 to 4.
 */
namespace FenriNex
{
	public enum SceneId
	{
		Menu = 1,
		Game = 2,
		LevelMap = 3,
		Skill = 4,
	}
}
