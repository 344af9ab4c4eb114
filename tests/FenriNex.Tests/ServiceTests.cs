/*
 * Tests the game's web API wrapper, ads, analytics log and first-run privacy guide by driving a
 * headless Game, with a local server from Game.StartServer only where a test wants one. Each test
 * builds a Game from a settings JSON string, subscribes to web request events through Answers,
 * then triggers requests by calls or clicks and advances game time with Wait so results arrive.
 * Assertions read the captured event strings, the game log and the text of the shown UI. A server
 * lives only for its using scope, so a request's outcome depends on whether it ran inside that
 * scope.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GameFramework.Event;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Xunit;

namespace FenriNex.Tests
{
    /// <summary>The game API, ads, analytics and the privacy guide.</summary>
    public class ServiceTests
    {
        /// <summary>
        /// Settings for a player who already has a nickname and registration time; with them the
        /// privacy guide stays closed, as the last test checks.
        /// </summary>
        const string Returning = "{\"Setting.NickName\":\"阿狼\",\"Setting.UserRegisterTime\":\"2024-01-01 10:00\"}";

        /// <summary>Keeps the web request events the game receives, by their user data.</summary>
        static List<string> Answers()
        {
            // Filled only while game time advances: each success adds the request's user data tag,
            // a space and the UTF-8 response body, and each failure adds the tag and "failed".
            var answers = new List<string>();
            GameEntry.Event.Subscribe(WebRequestSuccessEventArgs.EventId, (s, e) =>
            {
                var ne = (WebRequestSuccessEventArgs)e;
                answers.Add(ne.UserData + " " + Encoding.UTF8.GetString(ne.GetWebResponseBytes()));
            });
            GameEntry.Event.Subscribe(WebRequestFailureEventArgs.EventId, (s, e) =>
                answers.Add(((WebRequestFailureEventArgs)e).UserData + " failed"));
            return answers;
        }

        [Fact]
        public void NetHandleRequestsReachTheServerAndComeBackWithTheirTag()
        {
            using var server = Game.StartServer();
            using var game = new Game(settings: Returning);
            var answers = Answers();
            NetHandle.ChangeUseInfo("change", 7, "阿狼", 3);
            NetHandle.StartGame("start", 2, "-1");
            // Letting the first two requests finish before sending the next two keeps the four
            // answers in send order, which the index checks below rely on.
            game.Wait(0.1f);
            NetHandle.SaveGameResult("save", 1, 25);
            NetHandle.GetUseInfo("info");
            game.Wait(0.1f);

            Assert.Equal(4, answers.Count);
            Assert.StartsWith("start ", answers[1]);
            // answers[3] is "info " plus the body, so Substring(5) leaves the raw JSON; a return
            // of 0 means success, and the fields echo the ChangeUseInfo call sent first (star 7,
            // head 3).
            Assert.Equal(0, NetHandle.parseApiData(Encoding.UTF8.GetBytes(answers[3].Substring(5)), out JsonData info));
            Assert.Equal("阿狼", info["ModelObject"]["NickName"].ToString());
            Assert.Equal(3, (int)info["ModelObject"]["HeadId"]);
            Assert.Equal(7, (int)info["ModelObject"]["Star"]);
        }

        [Fact]
        public void ParseApiDataGivesTheResultOrAnErrorCode()
        {
            // The Result value comes back as the code, and the parsed JSON is still given out so
            // Message can be read.
            Assert.Equal(1, NetHandle.parseApiData(Encoding.UTF8.GetBytes("{\"Result\":1,\"Message\":\"bad\",\"ModelObject\":null}"), out JsonData json));
            Assert.Equal("bad", json["Message"].ToString());
            // A body that is not JSON gives some nonzero code.
            Assert.NotEqual(0, NetHandle.parseApiData(Encoding.UTF8.GetBytes("<html>"), out json));
        }

        [Fact]
        public void WithTheServerDownTheMenuAndRanksGoOnAndLogTheFailure()
        {
            using var game = new Game(settings: Returning);
            var answers = Answers();
            game.Click("MenuForm/btnPaiHang");
            game.Wait(0.1f);
            // Opening the rank form sends one request tagged ShowRank0, which fails with no
            // server.
            Assert.Equal(new[] { "ShowRank0 failed" }, answers);
            var scroll = GameEntry.UI.GetUIForm(AssetUtility.GetUIFormAsset("RankForm")).transform.Find("scroll1").GetComponent<ScrollRect>();
            scroll.verticalNormalizedPosition = 0;   // the bottom asks for a page, which fails too
            game.Wait(0.1f);
            using (Game.StartServer())
            {
                // Moving to the top first makes the next move to 0 a fresh arrival at the bottom,
                // so a new page is requested.
                scroll.verticalNormalizedPosition = 1;
                scroll.verticalNormalizedPosition = 0;   // with the server back the bottom asks again
                game.Wait(0.1f);
            }
            // Three answers: the opening failure, the failed page at the bottom, and the page
            // fetched while the server was up.
            Assert.Equal(3, answers.Count);
            Assert.StartsWith("ShowRank0 {", answers[2]);
            Assert.Contains("api request error=> 'Connection refused", game.Log);
            game.Click("RankForm/btnClose");
            Assert.StartsWith("MenuForm", game.Show());
            Assert.Contains("nickName \"阿狼\"", game.Show());
        }

        [Fact]
        public void AdsInitAtLaunchAndPlayWithTheServersParameters()
        {
            using var game = new Game(settings: Returning);
            Assert.Contains("[Ad] ylh sdk init", game.Log);

            var banner = new GameObject("banner").AddComponent<AdBanner>();
            banner.AdName = "banner2";
            var results = new List<string>();
            // Each callback records the ad name and whether the reward was earned.
            void Play(string adName) => new AdRewardVideo().LoadAndPlay(Globe.UserId, adName, r => results.Add(adName + " " + r));
            game.Wait(0.1f);
            // With the server down the banner shows nothing and the video calls back unearned.
            banner.LoadAndShowBanner();
            Play("reward1");
            game.Wait(0.1f);
            // The failed banner adds nothing; only the video calls back, unearned.
            Assert.Equal(new[] { "reward1 False" }, results);

            using var server = Game.StartServer();
            banner.LoadAndShowBanner();
            game.Wait(0.1f);
            Assert.Contains("[Ad] csj banner 945000001 shown 600x90", game.Log);
            banner.CloseBannerAdView();
            Assert.Contains("[Ad] csj banner 945000001 closed", game.Log);

            try
            {
                // These flags are static and shared by every test in the process, hence the reset
                // in finally.
                Tencent.GDT.RewardVideoAd.WatchedToEnd = false;
                Play("reward1");
                game.Wait(0.1f);
                Tencent.GDT.RewardVideoAd.WatchedToEnd = true;
                ByteDance.Union.RewardVideoAd.WatchedToEnd = true;
                Play("reward1");
                game.Wait(0.1f);
                Play("reward2");
                game.Wait(0.1f);
                Play("nothing");
                game.Wait(0.1f);
            }
            finally
            {
                Tencent.GDT.RewardVideoAd.WatchedToEnd = ByteDance.Union.RewardVideoAd.WatchedToEnd = false;
            }
            // Tracing the plays: unearned with the server down, unearned while the first flag is
            // false, then earned for both known names once both flags are true, and unearned for
            // an unknown name.
            Assert.Equal(new[] { "reward1 False", "reward1 False", "reward1 True", "reward2 True", "nothing False" }, results);
        }

        [Fact]
        public void DataLogReportsPageLevelAndSkillEvents()
        {
            using var game = new Game(settings: Returning);
            game.Click("MenuForm/btnPaiHang");
            game.Click("RankForm/btnClose");
            SettingUtility.SetSkillLevel(3, 2);
            game.Click("MenuForm/btnWuJinMS");
            game.Wait(0.5f);
            game.Click("GameForm/UIInfo/btnPause");
            game.Click("GameForm/PauseWin/btnExit");
            // Every line must appear with the [DataLog] prefix; -1 is the level reported for the
            // run started from the menu button above.
            foreach (string line in new[] { "PageBegin Rank", "PageEnd Rank", "SkillUnlock 3 2", "StartLevel -1", "PageBegin GamePause", "PageEnd GamePause", "OverLevel -1 lose" })
            {
                Assert.Contains("[DataLog] " + line, game.Log);
            }
        }

        [Fact]
        public void PrivacyGuideOpensOnAFirstRunOnlyAndShowsEachDocument()
        {
            // Returning settings: no guide; with no settings the next game opens on it.
            using (new Game(settings: Returning))
            {
                Assert.False(Game.IsOpen("MsgInfoGuideForm"));
            }
            using var game = new Game();
            Assert.StartsWith("MsgInfoGuideForm", game.Show());
            game.Click("MsgInfoGuideForm/btnYinSi");
            Assert.StartsWith("XieYiForm\n  title \"隐私政策\"", game.Show());
            game.Click("XieYiForm/btnClose");
            var link = GameEntry.UI.GetUIForm(AssetUtility.GetUIFormAsset("MsgInfoGuideForm")).GetComponentInChildren<HyperlinkText>();
            // Invoking the link callback directly with its href shows the link opens the other
            // document without simulating a text click.
            link.onHrefClick.Invoke("yhxy");
            Assert.StartsWith("XieYiForm\n  title \"用户协议\"", game.Show());
        }
    }
}
