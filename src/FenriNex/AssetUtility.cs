/*
 * Builds asset paths under Assets/GameMain by formatting a name or a numeric id into a fixed
 * folder and file extension for each resource kind. The head and avatar helpers nest their names
 * inside the UI sprite path. For example, GetHeadAsset(3) gives
 * "Assets/GameMain/UI/UISprites/head/head3.png". Ints are written as plain digits, so
 * GetSoundAsset(12) gives "Assets/GameMain/Sounds/12.wav".
 */
using GameFramework;

namespace FenriNex
{
    /// <summary>
    /// 资源名称。
    /// </summary>
    public static class AssetUtility
    {
        public static string GetConfigAsset(string assetName)
        {
            // The name is given without an extension, and ".txt" is appended, so "Main" becomes
            // "Assets/GameMain/Configs/Main.txt".
            return Utility.Text.Format("Assets/GameMain/Configs/{0}.txt", assetName);
        }

        /// <summary>
        /// 构建信息（JSON）。
        /// </summary>
        public static string GetBuildInfoAsset()
        {
            // This path is fixed and takes no name, though it sits in the same folder that
            // GetConfigAsset formats into.
            return "Assets/GameMain/Configs/BuildInfo.txt";
        }

        public static string GetDictionaryAsset(string assetName)
        {
            // Localization files use the same .txt form as configs, but in their own folder.
            return Utility.Text.Format("Assets/GameMain/Localization/{0}.txt", assetName);
        }

        public static string GetDataTableAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/DataTables/{0}.txt", assetName);
        }

        public static string GetSceneAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/Scenes/{0}.unity", assetName);
        }

        public static string GetUIFormAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/UI/UIForms/{0}.prefab", assetName);
        }

        public static string GetUIItemAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/UI/UIItems/{0}.prefab", assetName);
        }

        public static string GetUISpriteAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/UI/UISprites/{0}.png", assetName);
        }

        /// <summary>
        /// 头像图片。
        /// </summary>
        public static string GetHeadAsset(int headId)
        {
            // A sub-folder is built first and then wrapped as a sprite, so headId 7 yields
            // "Assets/GameMain/UI/UISprites/head/head7.png".
            return GetUISpriteAsset(Utility.Text.Format("head/head{0}", headId));
        }

        /// <summary>
        /// 角色图片：图标或全身像。
        /// </summary>
        public static string GetAvatarAsset(int avatarId, bool isIcon)
        {
            // isIcon only picks the file prefix inside the avatar folder: id 5 gives
            // "avatar/icon5.png" when true and "avatar/avatar5.png" when false.
            return GetUISpriteAsset(Utility.Text.Format(isIcon ? "avatar/icon{0}" : "avatar/avatar{0}", avatarId));
        }

        public static string GetEntityAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/Entities/{0}.prefab", assetName);
        }

        public static string GetEntityEffectAsset(string assetName)
        {
            // Effects live in a sub-folder of the entity folder and share the .prefab extension.
            return Utility.Text.Format("Assets/GameMain/Entities/Effects/{0}.prefab", assetName);
        }

        public static string GetSoundAsset(int soundId)
        {
            return Utility.Text.Format("Assets/GameMain/Sounds/{0}.wav", soundId);
        }

        public static string GetMusicAsset(int musicId)
        {
            // Music and sound are keyed by int id, not by name, and differ in folder and extension
            // (.mp3 versus .wav).
            return Utility.Text.Format("Assets/GameMain/Music/{0}.mp3", musicId);
        }
    }
}
