/*
 * Byte-backed UI form ids: 1 and 2 for dialogs, the 100 range for menu-side forms and the 200
 * range for in-game forms, with 0 as Undefined.
 */
namespace FenriNex
{
	public enum UIFormId : byte
	{
		Undefined = 0,
		DialogForm = 1,
		Dialog2Form = 2,
		MenuForm = 100,
		SettingForm = 101,
		AvatarForm = 102,
		SkillForm = 103,
		CreateForm = 104,
		HeadForm = 105,
		LevelMapForm = 106,
		XieYiForm = 107,
		RankForm = 108,
		MsgInfoGuideForm = 109,
		SignForm = 110,
		SkillUpForm = 111,
		GameForm = 200,
		GameWinForm = 201,
		GameLoseForm = 202,
		SurivalResultForm = 203,
	}
}
