/*
 * Keeps inactive GameObjects in lists keyed by string so they can be reused instead of recreated.
 * Unspawn hides an object, moves it under this component and pushes it onto its key's list. Spawn
 * and Spawn_Async pop the most recently returned object for the key, or build a new one when the
 * list is missing or empty. Objects of different kinds need different keys, because the pool does
 * not check what it hands back.
 */
using System;
using System.Collections.Generic;
using GameFramework.Resource;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 按键值分组的物体对象池；回收的物体隐藏后放在本组件下。
    /// </summary>
    public class MyObjectPool : GameFrameworkComponent
    {
        /// <summary>
        /// Each key maps to a stack-like list. Once Unspawn creates a list, it stays in the map
        /// even when empty.
        /// </summary>
        private readonly Dictionary<string, List<GameObject>> m_Pools = new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// 取出一个物体；池中没有时调用 create 创建。
        /// </summary>
        public GameObject Spawn(string key, Func<GameObject> create, Transform parent = null)
        {
            GameObject obj = Take(key);
            if (obj == null)
            {
                obj = create();
            }

            // A null parent moves the object to the scene root; false keeps its local transform
            // values rather than its world position.
            obj.transform.SetParent(parent, false);
            obj.SetActive(true);
            return obj;
        }

        /// <summary>
        /// 取出一个物体；池中没有时加载资源并实例化。回调的第二个参数表示是否新创建。
        /// </summary>
        public void Spawn_Async(string key, string assetName, Action<GameObject, bool> onSpawned, Transform parent = null)
        {
            GameObject obj = Take(key);
            if (obj != null)
            {
                obj.transform.SetParent(parent, false);
                obj.SetActive(true);
                onSpawned(obj, false);
                return;
            }

            GameEntry.Resource.LoadAsset(assetName, typeof(GameObject), new LoadAssetCallbacks(
                (loadedAssetName, asset, duration, userData) =>
                {
                    GameObject template = (GameObject)asset;
                    GameObject newObj = parent != null ? Instantiate(template, parent) : Instantiate(template);
                    onSpawned(newObj, true);
                },
                (loadedAssetName, status, errorMessage, userData) =>
                {
                    // On failure only a warning is logged, and onSpawned is not called for this
                    // request.
                    Log.Warning("Can not load '{0}' for pool '{1}': {2}", loadedAssetName, key, errorMessage);
                }));
        }

        /// <summary>
        /// 回收物体。
        /// </summary>
        public void Unspawn(string key, GameObject obj)
        {
            obj.SetActive(false);
            obj.transform.SetParent(transform, false);

            List<GameObject> pool;
            if (!m_Pools.TryGetValue(key, out pool))
            {
                pool = new List<GameObject>();
                m_Pools.Add(key, pool);
            }

            // Returning the same object twice stores it once, so two later Spawn calls cannot both
            // receive it.
            if (!pool.Contains(obj))
            {
                pool.Add(obj);
            }
        }

        private GameObject Take(string key)
        {
            List<GameObject> pool;
            if (!m_Pools.TryGetValue(key, out pool))
            {
                return null;
            }

            if (pool.Count > 0)
            {
                // Taking from the end means the last object returned is the first reused, and
                // removal needs no shifting.
                GameObject obj = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
                return obj;
            }

            return null;
        }
    }
}
