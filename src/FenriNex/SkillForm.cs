/*
 * Skill screen form that passes PageId.Skill to SetAutoLogPage when opened and goes back to the
 * menu scene from Back.
 */
namespace FenriNex
{
    /// <summary>
    /// 技能界面。
    /// </summary>
    public class SkillForm : UGuiForm
    {
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            SetAutoLogPage(PageId.Skill);
        }

        /// <summary>
        /// 返回主菜单。
        /// </summary>
        public void Back()
        {
            Utils.ChangeScene(SceneId.Menu);
        }
    }
}
