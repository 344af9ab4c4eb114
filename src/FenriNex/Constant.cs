/*
 * Groups the game's shared constants into nested static classes: layer names with their resolved
 * layer ids, asset load priorities, config keys and platform names, animation and skill-rule
 * strings, procedure data keys and settings keys. The settings keys carrying a {0} placeholder are
 * templates that callers fill with a format argument before use.
 */
using UnityEngine;

namespace FenriNex
{
	public static class Constant
	{
		public static class Layer
		{
			public const string DefaultLayerName = "Default";
			public const string UILayerName = "UI";
			public const string TargetableObjectLayerName = "Targetable Object";

			/// <summary>
			/// Each id is looked up from its name by LayerMask.NameToLayer when the Layer class is
			/// first initialised, and is -1 if the project defines no layer of that name.
			/// </summary>
			public static readonly int DefaultLayerId = LayerMask.NameToLayer(DefaultLayerName);
			public static readonly int UILayerId = LayerMask.NameToLayer(UILayerName);
			public static readonly int TargetableObjectLayerId = LayerMask.NameToLayer(TargetableObjectLayerName);
		}

		/// <summary>
		/// Integer priorities grouped by asset kind; config, data table and dictionary assets share
		/// 100, while scenes sit at 0.
		/// </summary>
		public static class AssetPriority
		{
			public const int ConfigAsset = 100;
			public const int DataTableAsset = 100;
			public const int DictionaryAsset = 100;
			public const int FontAsset = 50;
			public const int MusicAsset = 20;
			public const int SceneAsset = 0;
			public const int SoundAsset = 30;
			public const int UIFormAsset = 50;
			public const int UISoundAsset = 30;
			public const int UISpriteAsset = 10;
		}

		public static class Config
		{
			/// <summary>
			/// Config keys; the Platform_ strings below name each supported platform, with Unknow
			/// for any other.
			/// </summary>
			public const string PlayerScale = "PlayerScale";
			public const string MaxLevel = "MaxLevel";
			
			/// <summary>
			/// Windows
			/// </summary>
			public const string Platform_Windows = "Windows";
			/// <summary>
			/// 安卓
			/// </summary>
			public const string Platform_Android = "Android";
			/// <summary>
			/// ios
			/// </summary>
			public const string Platform_IOS = "IOS";
			/// <summary>
			/// 未知平台
			/// </summary>
			public const string Platform_Unknow = "Unknow";
		}

		public static class Game
		{
			/// <summary>
			/// Animation names as strings; the constant names do not always match the stored text,
			/// so AnimType_Go holds ani_go1 and AnimType_Born holds show.
			/// </summary>
			public const string AnimType_Idle = "idle";
			public const string AnimType_Atk = "atk";
			public const string AnimType_Inj = "inj";
			public const string AnimType_Die = "die";
			public const string AnimType_Go = "ani_go1";
			public const string AnimType_Run = "ani_go2";
			public const string AnimType_Atk_FlyEmpty = "ani_throw3";
			public const string AnimType_Born = "show";
			public const string AnimType_Flyitem_Go = "Flyitem_idle";
			public const string AnimType_Flyitem_Back = "Flyitem_run";
			public const string AnimType_Flyitem_throw = "Flyitem_throw";
			

			/// <summary>
			/// Strings naming when a skill triggers, each meaning given in its trailing comment.
			/// </summary>
			public const string SkillCondition_AtkBefore = "atkBefore";//攻击前
			public const string SkillCondition_InjBefore = "injBefore";//受击前
			public const string SkillCondition_HpOne = "HpOne";//仅一次
			public const string SkillCondition_HpFull = "HpFull";//回满
			public const string SkillCondition_HpChange = "HpChange";//改变
			public const string SkillCondition_PickWeapon = "PickWeapon";//捡到(道具)

			/// <summary>
			/// Strings naming the range a skill effect covers, from the whole field down to the
			/// caster alone or a spot on the ground.
			/// </summary>
			public const string UseRange_All = "All";//全场
			public const string UseRange_OneSide = "OneSide";//自己这边
			public const string UseRange_Single = "Single";//单个效果
			public const string UseRange_Self = "Self";//自己
			public const string UseRange_Air = "Air";//空气(放在地上)
		}

		public static class ProcedureData
		{
			/// <summary>
			/// Procedure data keys, each prefixed ProcedureData. so they stay apart from the
			/// Setting keys.
			/// </summary>
			public const string NextSceneId = "ProcedureData.NextSceneId";
			public const string LevelFighting = "ProcedureData.LevelFighting";
			public const string FightFuhuoData = "ProcedureData.FightFuhuoData";
		}

		public static class Setting
		{
			/// <summary>
			/// Setting keys, all prefixed Setting.; those with {0} are string.Format templates.
			/// </summary>
			public const string UserId = "Setting.UserId";
			public const string UserStar = "Setting.UserStar";
			public const string UserRegisterTime = "Setting.UserRegisterTime";
			public const string UserLastLoginTime = "Setting.UserLastLoginTime";
			public const string UserLoginPlayData_Num = "Setting.UserLoginPlayData_Num";
			public const string UserLoginPlayData_Time = "Setting.UserLoginPlayData_Time";
			public const string LevelCurrent = "Setting.LevelCurrent";
			public const string LevelStars = "Setting.LevelStars";
			/// <summary>
			/// UserAvatar needs an index as its format argument, so index 2 gives
			/// Setting.UserAvatar2.
			/// </summary>
			public const string UserAvatar = "Setting.UserAvatar{0}";
			/// <summary>
			/// Filling these templates with the group name Music yields Setting.MusicMuted and
			/// Setting.MusicVolume, the same text as MusicMuted and MusicVolume below.
			/// </summary>
			public const string SoundGroupMuted = "Setting.{0}Muted";
			public const string SoundGroupVolume = "Setting.{0}Volume";
			public const string MusicMuted = "Setting.MusicMuted";
			public const string MusicVolume = "Setting.MusicVolume";
			public const string SoundMuted = "Setting.SoundMuted";
			public const string SoundVolume = "Setting.SoundVolume";
			
			public const string NickName = "Setting.NickName";
			public const string AvatarId = "Setting.AvatarId";
			public const string HeadId = "Setting.HeadId";
			public const string SkillLearned = "Setting.SkillLearned";
			/// <summary>
			/// SkillLv takes a skill id between Skill and Lv, so 3 yields Setting.Skill3Lv;
			/// SkillSlotUnlock appends the slot number the same way.
			/// </summary>
			public const string SkillLv = "Setting.Skill{0}Lv";
			public const string SkillSlotUnlock = "Setting.SkillSlotUnlock{0}";
			public const string Storys = "Setting.Storys";
			public const string IsGuide = "Setting.IsGuide";
			public const string GuideIndex = "Setting.GuideIndex";
			public const string SignIndex = "Setting.SignIndex";
			public const string SignLastDay = "Setting.SignLastDay";
		}
	}
}
