/*
 * Loads sprites asynchronously through the resource component and applies them to UI images or
 * sprite renderers once loaded. Every public method goes through LoadSprite, so on failure each
 * one only logs a warning and leaves the target's sprite unchanged.
 */
using System;
using GameFramework.Resource;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 图片资源加载。
    /// </summary>
    public static class ResourceUtility
    {
        /// <summary>
        /// 加载图片并设置到 Image 上，完成后回调。
        /// </summary>
        public static void SetImage_Async(Image image, string assetName, Action<Image> onLoaded = null)
        {
            LoadSprite(assetName, sprite =>
            {
                // The image keeps its previous sprite until loading finishes; onLoaded is not
                // called if loading fails.
                image.sprite = sprite;
                if (onLoaded != null)
                {
                    onLoaded(image);
                }
            });
        }

        /// <summary>
        /// 加载图片并设置到 SpriteRenderer 上。
        /// </summary>
        public static void SetSprite_Async(this SpriteRenderer spriteRenderer, string assetName)
        {
            LoadSprite(assetName, sprite =>
            {
                spriteRenderer.sprite = sprite;
            });
        }

        /// <summary>
        /// 创建一个显示图片的物体。
        /// </summary>
        /// <param name="layer">层；小于 0 时不设置。</param>
        public static GameObject CreateSprite(string name, string assetName, int sortingOrder = 0, int layer = -1)
        {
            // The object is returned at once with an empty renderer, and its sprite appears later
            // when the load completes.
            GameObject go = new GameObject(name);
            // The default of -1 leaves the new object on its default layer.
            if (layer >= 0)
            {
                go.layer = layer;
            }

            SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = sortingOrder;
            spriteRenderer.SetSprite_Async(assetName);
            return go;
        }

        private static void LoadSprite(string assetName, Action<Sprite> onLoaded)
        {
            GameEntry.Resource.LoadAsset(assetName, typeof(Sprite), new LoadAssetCallbacks(
                (loadedAssetName, asset, duration, userData) => onLoaded((Sprite)asset),
                (loadedAssetName, status, errorMessage, userData) =>
                {
                    Log.Warning("Can not load sprite '{0}': {1}", loadedAssetName, errorMessage);
                }));
        }
    }
}
