/*
 * Starts the game. On entry it requests the build info, config, dictionary and every listed data
 * table, restores the sound mute settings and sets up ads. On its first update it moves to the
 * menu scene through the change-scene procedure. The build info arrives through a callback, so
 * GameEntry.BuildInfo is null until that load finishes.
 */
using GameFramework.Resource;
using LitJson;
using UnityEngine;
using UnityGameFramework.Runtime;
using ProcedureOwner = GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager>;

namespace FenriNex
{
    /// <summary>
    /// 启动流程：预加载构建信息、配置、字典和数据表，然后进入主菜单。
    /// </summary>
    public class ProcedureLaunch : ProcedureBase
    {
        /// <summary>
        /// Each name serves both as the data table name and as the argument to
        /// AssetUtility.GetDataTableAsset, so adding a table means adding its name here.
        /// </summary>
        private static readonly string[] DataTableNames = new string[]
        {
            "UIForm", "NickName1", "NickName2", "NickName3", "Avatar", "BattleLevel", "Enemy", "Weapon",
            "Buff", "Flyitem", "Skill", "AttackEffectAnim", "PlayerAnim", "Story", "SurivalTimeSpeed",
            "SurivalEmyGroup",
        };

        private static readonly string[] SoundGroupNames = new string[] { "Music", "Sound", "UISound" };

        protected override void OnEnter(ProcedureOwner procedureOwner)
        {
            base.OnEnter(procedureOwner);

            GameEntry.Resource.LoadAsset(AssetUtility.GetBuildInfoAsset(), typeof(TextAsset), new LoadAssetCallbacks(
                (assetName, asset, duration, userData) =>
                {
                    GameEntry.BuildInfo = JsonMapper.ToObject<BuildInfo>(((TextAsset)asset).text);
                },
                (assetName, status, errorMessage, userData) =>
                {
                    Log.Warning("Can not load build info '{0}': {1}", assetName, errorMessage);
                }));

            GameEntry.Config.ReadData(AssetUtility.GetConfigAsset("DefaultConfig"));
            GameEntry.Localization.ReadData(AssetUtility.GetDictionaryAsset("Default"));
            foreach (string dataTableName in DataTableNames)
            {
                GameEntry.DataTable.LoadDataTable(dataTableName, AssetUtility.GetDataTableAsset(dataTableName), this);
            }

            // 恢复各声音组的静音设置。
            foreach (string soundGroupName in SoundGroupNames)
            {
                // Each group's mute flag defaults to false, so a group never muted before starts
                // unmuted; SoundExtension.Mute writes the same formatted key.
                GameEntry.Sound.GetSoundGroup(soundGroupName).Mute = GameEntry.Setting.GetBool(string.Format(Constant.Setting.SoundGroupMuted, soundGroupName), false);
            }

            AdManager.initAd();
        }

        protected override void OnUpdate(ProcedureOwner procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            // This runs on the first update, without waiting for the loads started on entry to
            // complete.
            ChangeSceneProcedure(procedureOwner, SceneId.Menu);
        }
    }
}
