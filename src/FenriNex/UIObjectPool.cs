/*
 * Spawns small UI items from the project's object pool: timed message tips under this component's
 * own canvas, and HP slots under a parent the caller gives. Each tip is tracked with its remaining
 * time. Update counts that time down in unscaled time and returns the tip to the pool when it runs
 * out, so tips still expire while the time scale is 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 界面小物件：消息提示和血格。
    /// </summary>
    public class UIObjectPool : GameFrameworkComponent
    {
        private sealed class ShowMsgItem
        {
            public GameObject Obj;
            public float TimeLeft;
        }

        private const string ShowMsgKey = "ShowMsg";

        private readonly List<ShowMsgItem> m_ShowMsgItems = new List<ShowMsgItem>();
        private Transform m_Root;

        protected override void Awake()
        {
            base.Awake();
            GameObject root = new GameObject("UIObjectPool");
            root.AddComponent<Canvas>();
            // Centres the root on the canvas size that Globe defines.
            root.transform.position = new Vector3(Globe.CanvasWidth / 2, Globe.CanvasHeight / 2, 0f);
            m_Root = root.transform;
        }

        /// <summary>
        /// 显示一条消息提示，time 秒（不受时间缩放影响）后回收。
        /// </summary>
        public void SpawnShowMsg(string msg, float time)
        {
            GameEntry.MyObjectPool.Spawn_Async(ShowMsgKey, AssetUtility.GetUIItemAsset(ShowMsgKey), (obj, isFirst) =>
            {
                obj.transform.Find("msg").GetComponent<Text>().text = msg;
                // Moving the tip to the end of the root's children makes it draw over earlier
                // tips.
                obj.transform.SetAsLastSibling();
                m_ShowMsgItems.Add(new ShowMsgItem { Obj = obj, TimeLeft = time });
            }, m_Root);
        }

        /// <summary>
        /// 在 parent 下创建一个血格（资源组件同步加载，回调在返回前执行）。
        /// </summary>
        public UIItemBase SpawnHPSlot(Transform parent)
        {
            UIItemBase slot = null;
            GameEntry.MyObjectPool.Spawn_Async("HPSlot", AssetUtility.GetUIItemAsset("HPSlot"), (obj, isFirst) =>
            {
                slot = obj.GetOrAddComponent<UIItemBase>();
            }, parent);
            // This is null if the spawn callback has not run by the time the method returns.
            return slot;
        }

        private void Update()
        {
            // Walking backwards keeps indices valid while items are removed. For example, a tip
            // with 0.01 s left and a 0.02 s frame reaches -0.01 and goes back to the pool on that
            // frame.
            for (int i = m_ShowMsgItems.Count - 1; i >= 0; i--)
            {
                ShowMsgItem item = m_ShowMsgItems[i];
                item.TimeLeft -= Time.unscaledDeltaTime;
                if (item.TimeLeft <= 0f)
                {
                    m_ShowMsgItems.RemoveAt(i);
                    GameEntry.MyObjectPool.Unspawn(ShowMsgKey, item.Obj);
                }
            }
        }
    }
}
