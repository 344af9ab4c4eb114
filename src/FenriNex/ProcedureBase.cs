/*
 * Shared base for the game's procedures. It remembers its owner on entry and offers one way to
 * switch scenes through the change-scene procedure.
 */
using ProcedureOwner = GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager>;

namespace FenriNex
{
    /// <summary>
    /// 流程基类。
    /// </summary>
    public abstract class ProcedureBase : GameFramework.Procedure.ProcedureBase
    {
        /// <summary>
        /// 流程持有者（进入流程时记下，供 Utils.ChangeScene 使用）。
        /// </summary>
        public ProcedureOwner m_ProcedureOwner;

        protected override void OnEnter(ProcedureOwner procedureOwner)
        {
            base.OnEnter(procedureOwner);
            m_ProcedureOwner = procedureOwner;
        }

        /// <summary>
        /// 切换到指定场景。
        /// </summary>
        public void ChangeSceneProcedure(ProcedureOwner procedureOwner, SceneId sceneId)
        {
            // The target scene is stored in the owner's shared data first, because
            // ProcedureChangeScene and ProcedureScene read it from there when they run.
            procedureOwner.SetData<int>(Constant.ProcedureData.NextSceneId, (int)sceneId);
            ChangeState<ProcedureChangeScene>(procedureOwner);
        }
    }
}
