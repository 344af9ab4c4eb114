/*
 * Shows the player's nickname, generating a random one when none is stored, and saves the held
 * name when confirmed.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.DataTable;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    public class CreateForm : UGuiForm
    {
        [SerializeField]
        private Text nickName;
        
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            SetAutoLogPage(PageId.ChangeName);

            m_nickName = SettingUtility.GetNickName();
            // An empty stored name means none is set, so a random one is generated and shown
            // instead.
            if (m_nickName == "")
            {
                changeNickName();
            }
            else
            {
                nickName.text = m_nickName;
            }
        }

        private string m_nickName = "";


        /// <summary>
        /// Can be called again to reroll, and the name stays only in memory until SaveNickName
        /// runs.
        /// </summary>
        public void changeNickName()
        {
            m_nickName = Utils.RandomNickName();
            nickName.text = m_nickName;
        }

        public void SaveNickName()
        {
            // Saves the name held in m_nickName, which matches the text on screen.
            SettingUtility.SetNickName(m_nickName, true);
            
            Close();
        }
    }
}
