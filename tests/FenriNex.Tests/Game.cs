using System;
using System.IO;
using LitJson;
using UnityEngine.Headless;
using Xunit;

// The engine is one process-wide scene: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenriNex.Tests
{
    /// <summary>
    /// The launcher booted in-process as example/ boots it, with its own player data folder; what
    /// the game logs is kept for the checks.
    /// </summary>
    public sealed class Game : IDisposable
    {
        readonly StringWriter m_Log = new StringWriter();
        readonly TextWriter m_Console = Console.Out;
        public readonly string DataPath;

        /// <param name="settings">player data saved by an earlier run, as the Setting component's JSON</param>
        public Game(string dataPath = null, string settings = null)
        {
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "fenrinex-" + Guid.NewGuid().ToString("N"));
            if (settings != null)
            {
                Directory.CreateDirectory(DataPath);
                File.WriteAllText(Path.Combine(DataPath, "GameFrameworkSetting.dat"), settings);
            }
            UnityEngine.Application.persistentDataPath = DataPath;
            Console.SetOut(m_Log);
            Host.Reset();
            Host.Load("Assets/Launcher.unity");
            // Past the menu's two-second window for a second Escape.
            Host.Wait(3f);
        }

        public string Log => m_Log.ToString();

        public string Show() => Host.Show();

        public void Click(string path)
        {
            Assert.True(Host.Click(path), "no button at " + path);
            Host.Step();
        }

        public void Wait(float seconds) => Host.Wait(seconds);

        public static bool IsOpen(string form) => GameEntry.UI.HasUIForm(AssetUtility.GetUIFormAsset(form));

        /// <summary>Runs frames until done, for at most that much game time.</summary>
        public static void Until(Func<bool> done, float seconds = 30)
        {
            for (int i = 0; i < seconds * 30 && !done(); i++) Host.Step();
            Assert.True(done());
        }

        /// <summary>The address that the build info names for the API server.</summary>
        public static string ApiUrl => JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets/GameMain/Configs/BuildInfo.txt")))["ApiUrl"].ToString();

        /// <summary>The API server stand-in on that address.</summary>
        public static ApiServer.Server StartServer() => ApiServer.Server.Start(ApiUrl);

        public void Dispose()
        {
            Host.Reset();
            Console.SetOut(m_Console);
        }
    }
}
