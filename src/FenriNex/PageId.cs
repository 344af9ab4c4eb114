/*
 * Page ids numbered 1 to 13, from the start loading page to the game result page.
 */
namespace FenriNex
{
	public enum PageId
	{
		StartLoading = 1,
		Menu = 2,
		LevelMap = 3,
		SurivalGame = 4,
		Skill = 5,
		Avatar = 6,
		Rank = 7,
		Setting = 8,
		Head = 9,
		ChangeName = 10,
		LevelGame = 11,
		GamePause = 12,
		GameResult = 13,
	}
}
