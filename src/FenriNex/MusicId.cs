/*
 * Music track ids for the menu and the game.
 */
namespace FenriNex
{
	public enum MusicId
	{
		Menu = 1,
		Game = 2,
	}
}
