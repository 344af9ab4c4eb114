/*
 * Extends the sound component to play one-shot sounds in the Sound group and looping music in the
 * Music group, and to read and save per-group mute flags. A static field remembers the last music
 * serial id, so starting new music first stops the previous track.
 */
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 声音组件扩展。
    /// </summary>
    public static class SoundExtension
    {
        /// <summary>
        /// 声音编号。
        /// </summary>
        public enum SoundId
        {
            SoundStart = 1001,
        }

        /// <summary>
        /// Null until music first plays; after that it holds whatever the latest PlayMusic call got
        /// back from PlaySound.
        /// </summary>
        private static int? s_MusicSerialId = null;

        /// <summary>
        /// 播放声音。
        /// </summary>
        public static int? PlaySound(this SoundComponent soundComponent, int soundId)
        {
            return soundComponent.PlaySound(AssetUtility.GetSoundAsset(soundId), "Sound", Constant.AssetPriority.SoundAsset, null, null);
        }

        /// <summary>
        /// 播放音乐（循环），先停止之前播放的音乐。
        /// </summary>
        public static int? PlayMusic(this SoundComponent soundComponent, int musicId)
        {
            if (s_MusicSerialId.HasValue)
            {
                soundComponent.StopSound(s_MusicSerialId.Value);
            }

            PlaySoundParams playSoundParams = new PlaySoundParams { Loop = true };
            s_MusicSerialId = soundComponent.PlaySound(AssetUtility.GetMusicAsset(musicId), "Music", Constant.AssetPriority.MusicAsset, playSoundParams, null);
            return s_MusicSerialId;
        }

        /// <summary>
        /// 声音组是否静音。
        /// </summary>
        public static bool IsMuted(this SoundComponent soundComponent, string soundGroupName)
        {
            ISoundGroup soundGroup = soundComponent.GetSoundGroup(soundGroupName);
            return soundGroup.Mute;
        }

        /// <summary>
        /// 设置声音组静音，并保存到设置。
        /// </summary>
        public static void Mute(this SoundComponent soundComponent, string soundGroupName, bool mute)
        {
            ISoundGroup soundGroup = soundComponent.GetSoundGroup(soundGroupName);
            soundGroup.Mute = mute;
            // Save is called right away so the flag is written now; ProcedureLaunch reads this
            // same formatted key at startup.
            GameEntry.Setting.SetBool(string.Format(Constant.Setting.SoundGroupMuted, soundGroupName), mute);
            GameEntry.Setting.Save();
        }
    }
}
