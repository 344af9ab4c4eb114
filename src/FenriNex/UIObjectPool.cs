using System.Collections.Generic;
using GameFramework.Resource;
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

        private readonly List<ShowMsgItem> m_ShowMsgItems = new List<ShowMsgItem>();
        private Transform m_Root;

        protected override void Awake()
        {
            base.Awake();
            GameObject root = new GameObject("UIObjectPool");
            root.AddComponent<Canvas>();
            root.transform.position = new Vector3(Globe.CanvasWidth / 2, Globe.CanvasHeight / 2, 0f);
            m_Root = root.transform;
        }

        /// <summary>
        /// 显示一条消息提示，time 秒（不受时间缩放影响）后隐藏。
        /// </summary>
        public void SpawnShowMsg(string msg, float time)
        {
            ShowMsgItem item = null;
            m_ShowMsgItems.RemoveAll(a => a.Obj == null);
            foreach (ShowMsgItem a in m_ShowMsgItems)
            {
                if (!a.Obj.activeSelf)
                {
                    item = a;
                    break;
                }
            }

            if (item == null)
            {
                GameObject template = LoadTemplate(AssetUtility.GetUIItemAsset("ShowMsg"));
                if (template == null)
                {
                    return;
                }

                item = new ShowMsgItem { Obj = Instantiate(template, m_Root) };
                m_ShowMsgItems.Add(item);
            }

            item.Obj.transform.Find("msg").GetComponent<Text>().text = msg;
            item.Obj.transform.SetAsLastSibling();
            item.Obj.SetActive(true);
            item.TimeLeft = time;
        }

        /// <summary>
        /// 在 parent 下创建一个血格。
        /// </summary>
        public UIItemBase SpawnHPSlot(Transform parent)
        {
            GameObject template = LoadTemplate(AssetUtility.GetUIItemAsset("HPSlot"));
            if (template == null)
            {
                return null;
            }

            return Instantiate(template, parent).GetOrAddComponent<UIItemBase>();
        }

        private void Update()
        {
            foreach (ShowMsgItem item in m_ShowMsgItems)
            {
                if (item.Obj == null || !item.Obj.activeSelf)
                {
                    continue;
                }

                item.TimeLeft -= Time.unscaledDeltaTime;
                if (item.TimeLeft <= 0f)
                {
                    item.Obj.SetActive(false);
                }
            }
        }

        // 资源组件在这里同步加载，回调在 LoadAsset 返回前执行。
        private static GameObject LoadTemplate(string assetName)
        {
            GameObject template = null;
            GameEntry.Resource.LoadAsset(assetName, typeof(GameObject), new LoadAssetCallbacks(
                (loadedAssetName, asset, duration, userData) => template = (GameObject)asset,
                (loadedAssetName, status, errorMessage, userData) =>
                {
                    Log.Warning("Can not load UI item '{0}': {1}", loadedAssetName, errorMessage);
                }));
            return template;
        }
    }
}
