/*
 * Runs after a scene change has been started. It reads the scene id stored by
 * ProcedureBase.ChangeSceneProcedure and opens that scene's main form.
 */
using ProcedureOwner = GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager>;

namespace FenriNex
{
    /// <summary>
    /// 场景流程：打开场景的界面；战斗场景在此开始战斗。
    /// </summary>
    public class ProcedureScene : ProcedureBase
    {
        protected override void OnEnter(ProcedureOwner procedureOwner)
        {
            base.OnEnter(procedureOwner);

            SceneId sceneId = (SceneId)procedureOwner.GetData<int>(Constant.ProcedureData.NextSceneId);
            // Scene ids not listed here open no form. For Game, State2Init is called on the
            // controller and then State2Start.
            switch (sceneId)
            {
                case SceneId.Menu:
                    GameEntry.UI.OpenUIForm(UIFormId.MenuForm);
                    break;
                case SceneId.LevelMap:
                    GameEntry.UI.OpenUIForm(UIFormId.LevelMapForm);
                    break;
                case SceneId.Skill:
                    GameEntry.UI.OpenUIForm(UIFormId.SkillForm);
                    break;
                case SceneId.Game:
                    GameEntry.UI.OpenUIForm(UIFormId.GameForm);
                    GameController.Instance.State2Init();
                    GameController.Instance.State2Start();
                    break;
            }
        }
    }
}
