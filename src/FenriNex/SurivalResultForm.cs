/*
 * Shows the endless-mode result from one comma-separated string of score and stars; Back closes
 * the form at once and returns to the menu scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenriNex
{
    /// <summary>
    /// 无尽模式结算界面。
    /// </summary>
    public class SurivalResultForm : UGuiForm
    {
        [SerializeField] private Text scoreText = null;
        [SerializeField] private Text starText = null;

        /// <summary>
        /// 界面打开时被调用。
        /// </summary>
        /// <param name="userData">"击杀得分,奖励星星数"。</param>
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            SetAutoLogPage(PageId.GameResult);

            // userData must be a string with at least one comma, e.g. "120,3" gives score "120"
            // and stars "3"; a value that is not a string or has no comma throws here.
            string[] values = ((string)userData).Split(',');
            scoreText.text = values[0];
            starText.text = values[1];
        }

        /// <summary>
        /// 返回主菜单。
        /// </summary>
        public void Back()
        {
            Close(true);
            Utils.ChangeScene(SceneId.Menu);
        }
    }
}
