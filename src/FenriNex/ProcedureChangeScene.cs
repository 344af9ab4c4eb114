/*
 * Leaves the current scene. On entry it closes every open form, stops all sounds, unpauses the
 * game and swaps the loaded scenes for the one stored under NextSceneId. On its first update it
 * hands over to ProcedureScene.
 */
using ProcedureOwner = GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager>;

namespace FenriNex
{
    /// <summary>
    /// 切换场景流程：关闭所有界面，卸载已加载的场景，加载下一个场景。
    /// </summary>
    public class ProcedureChangeScene : ProcedureBase
    {
        protected override void OnEnter(ProcedureOwner procedureOwner)
        {
            base.OnEnter(procedureOwner);

            GameEntry.UI.CloseAllLoadedUIForms();
            GameEntry.Sound.StopAllLoadedSounds();
            // A paused game is resumed so that the next scene does not start paused.
            if (GameEntry.Base.IsGamePaused)
            {
                GameEntry.Base.ResumeGame();
            }

            LoadNextScene();
        }

        protected override void OnUpdate(ProcedureOwner procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            // The switch comes on the first update without waiting for the scene load to finish;
            // ProcedureScene reads the same NextSceneId.
            ChangeState<ProcedureScene>(procedureOwner);
        }

        /// <summary>
        /// 重新加载当前场景。
        /// </summary>
        public void ReloadScene()
        {
            LoadNextScene();
        }

        private void LoadNextScene()
        {
            foreach (string sceneAssetName in GameEntry.Scene.GetLoadedSceneAssetNames())
            {
                GameEntry.Scene.UnloadScene(sceneAssetName);
            }

            SceneId sceneId = (SceneId)m_ProcedureOwner.GetData<int>(Constant.ProcedureData.NextSceneId);
            GameEntry.Scene.LoadScene(AssetUtility.GetSceneAsset(sceneId.ToString()));
        }
    }
}
