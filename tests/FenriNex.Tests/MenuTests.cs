/*
 * Drives the launch and the menu forms through the headless host, checking the screen dump, the
 * saved settings, the log and what the local server stored. Returning is a profile with a nickname
 * and a register time of now, so the menu opens directly and day-based unlocks are not yet met.
 * Tests without it go through the first run, which asks the server for user info and names the
 * player from the tables. IsTableName checks such a name against the first and third nickname
 * tables, and Form maps a form name to its asset path for GetUIForm.
 */
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI;
using Xunit;
using static FenriNex.Tests.Game;

namespace FenriNex.Tests
{
    /// <summary>The launch, the menu and its forms.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Computed once when the class loads; a register time of now keeps the third-day avatar
        /// condition unmet.
        /// </summary>
        static readonly string Returning = "{\"Setting.NickName\":\"阿狼\",\"Setting.UserRegisterTime\":\"" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm") + "\"}";

        static string Form(string name) => AssetUtility.GetUIFormAsset(name);

        /// <summary>
        /// A generated name must start with a DRNickName1 entry and end with a DRNickName3 entry;
        /// the middle is not checked.
        /// </summary>
        static bool IsTableName(string name) =>
            GameEntry.DataTable.GetDataTable<DRNickName1>().GetAllDataRows().Any(a => name.StartsWith(a.TextContent))
            && GameEntry.DataTable.GetDataTable<DRNickName3>().GetAllDataRows().Any(a => name.EndsWith(a.TextContent));

        [Fact]
        public void FirstRunWithoutServerKeepsTheNameEmptyAndLogsTheFailure()
        {
            // No server is started, so the user-info request fails.
            using var game = new Game();
            // On a fresh start a guide form comes first, and closing it reveals the menu.
            game.Click("MsgInfoGuideForm/btnClose");
            Assert.StartsWith("MenuForm", game.Show());
            Assert.Equal("", SettingUtility.GetNickName());
            Assert.Contains("api request error=> 'Connection refused", game.Log);
            // With no name from the server, the rename form is not opened.
            Assert.False(IsOpen("CreateForm"));
        }

        [Fact]
        public void FirstRunAsksForTheUserInfoOnceWhenTheServerAnswersAnError()
        {
            // Incremented from the listener's thread, hence the Interlocked call.
            int asked = 0;
            using var listener = new HttpListener();
            listener.Prefixes.Add(Game.ApiUrl);
            listener.Start();
            // Every request gets the same error body with Result 1; the loop ends when the
            // listener is disposed and GetContext throws, which is swallowed.
            Task.Run(() =>
            {
                byte[] error = Encoding.UTF8.GetBytes("{\"Result\":1,\"Message\":\"busy\",\"ModelObject\":null}");
                try
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        Interlocked.Increment(ref asked);
                        context.Response.OutputStream.Write(error);
                        context.Response.Close();
                    }
                }
                catch (System.Exception) { }
            });
            using var game = new Game();
            // A full second passes with only one request: an error answer is not retried, and no
            // name is made.
            game.Wait(1f);
            Assert.Equal(1, asked);
            Assert.Equal("", SettingUtility.GetNickName());
            Assert.False(IsOpen("CreateForm"));
        }

        [Fact]
        public void FirstRunMakesANameSendsItAndOpensTheRenameForm()
        {
            using var server = Game.StartServer();
            using var game = new Game();
            string name = SettingUtility.GetNickName();
            // The name is drawn at random, so only its shape is checked, and the name itself is
            // the failure message.
            Assert.True(IsTableName(name), name);
            Assert.StartsWith("CreateForm", game.Show());
            Assert.Contains("nickName \"" + name + "\"", game.Show());
            // The server's stored info already holds the new name.
            Assert.Contains("\"NickName\":\"" + name + "\"", server.Handle("{\"Action\":\"GetUseInfo\",\"UserId\":\"" + Globe.UserId + "\"}"));
        }

        [Fact]
        public void RenameRerollsFromTheTablesAndSavesToTheServer()
        {
            using var server = Game.StartServer();
            using var game = new Game(settings: Returning);
            game.Click("MenuForm/top/btnGaiMing");
            Assert.Contains("nickName \"阿狼\"", game.Show());
            game.Click("CreateForm/btnShaiZi");
            // The rerolled name is read from the dump as the text between the first pair of quotes
            // on the nickName line.
            string name = Host.Show().Split('\n').First(a => a.Contains("nickName")).Split('"')[1];
            Assert.True(IsTableName(name), name);
            game.Click("CreateForm/btnBaoCun");
            // The wait lets the save request finish before the form and the server are checked.
            game.Wait(0.2f);
            Assert.False(IsOpen("CreateForm"));
            Assert.Equal(name, SettingUtility.GetNickName());
            Assert.Contains("nickName \"" + name + "\"", game.Show());
            Assert.Contains("\"NickName\":\"" + name + "\"", server.Handle("{\"Action\":\"GetUseInfo\",\"UserId\":\"" + Globe.UserId + "\"}"));
        }

        [Fact]
        public void HeadIsChosenSavedAndShownOnTheMenu()
        {
            using var game = new Game(settings: Returning);
            game.Click("MenuForm/top/head");
            string screen = game.Show();
            // Counts lines that are exactly four spaces and head plus one digit, which are the
            // entries under headList.
            Assert.Equal(6, screen.Split('\n').Count(a => System.Text.RegularExpressions.Regex.IsMatch(a, "^    head\\d$")));
            // gou marks the selected head, and head1 is selected before any choice.
            Assert.Contains("head1\n      gou", screen);
            game.Click("HeadForm/headList/head4");
            Assert.Contains("head4\n      gou", game.Show());
            // Only btnQueDing saves the choice to HeadId and updates the menu's head sprite.
            game.Click("HeadForm/btnQueDing");
            Assert.Equal(4, SettingUtility.GetHeadId());
            var menu = GameEntry.UI.GetUIForm(Form("MenuForm"));
            Assert.Equal("head4", menu.transform.Find("top/head").GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void AvatarPiecesFollowTheUnlockRuleAndFourUnlock()
        {
            using var game = new Game(settings: Returning);
            game.Click("MenuForm/btnPiFu");
            // Pieces are shown as collected over needed, here 0 of 4.
            Assert.Contains("head2\n      lockHead\n        num \"<color=#F6AA21>0</color>/4\"", game.Show());

            game.Click("AvatarForm/headList/head2");   // passing level 3
            Assert.Contains("avatarName \"烈焰\"", game.Show());
            game.Click("AvatarForm/btnSuiPian");
            Assert.Contains("msg \"不能解锁，需要通过第3关\"", game.Show());
            game.Click("AvatarForm/headList/head3");   // the third day since register
            game.Click("AvatarForm/btnSuiPian");
            Assert.Contains("msg \"不能解锁，需要第3天后解锁\"", game.Show());
            game.Click("AvatarForm/headList/head4");   // an invite
            game.Click("AvatarForm/btnSuiPian");
            Assert.Contains("msg \"点击关卡界面的送皮肤按钮获得\"", game.Show());
            // The third value of the avatar record is the collected pieces, still 0 after the
            // refused press.
            Assert.Equal(0, SettingUtility.GetUserAvatar(4)[2]);

            game.Click("AvatarForm/headList/head5");   // no condition
            // With no condition, each press adds a piece, so three presses show 3/4.
            for (int i = 0; i < 3; i++) game.Click("AvatarForm/btnSuiPian");
            Assert.Contains("btnSuiPian\n    num \"<color=#F6AA21>3</color>/4\"", game.Show());
            game.Click("AvatarForm/btnSuiPian");
            Assert.Contains("msg \"恭喜您，成功解锁皮肤\"", game.Show());
            // The fourth press unlocks it: the record holds id 5, then 1, then the 4 pieces, and a
            // DataLog line is written.
            Assert.Equal(new[] { 5, 1, 4 }, SettingUtility.GetUserAvatar(5));
            Assert.Contains("[DataLog] SkinUnlock 5", game.Log);
            // btnGengHuan equips the avatar as AvatarId and closes the form.
            game.Click("AvatarForm/btnGengHuan");
            Assert.Equal(5, SettingUtility.GetAvatarId());
            Assert.False(IsOpen("AvatarForm"));
        }

        [Fact]
        public void RanksShowBothBoardsMyRankTheRefreshTimeAndTheNextPage()
        {
            using var server = Game.StartServer();
            // Fourteen other players post scores of 10 to 140 in mode 2 at level -1, the data the
            // board is built from.
            for (int i = 1; i <= 14; i++)
            {
                string user = "\"UserId\":\"other" + i + "\"";
                server.Handle("{\"Action\":\"ChangeUseInfo\"," + user + ",\"NickName\":\"玩家" + i + "\"}");
                server.Handle("{\"Action\":\"StartGame\"," + user + ",\"Mode\":2,\"Level\":\"-1\"}");
                server.Handle("{\"Action\":\"SaveGameResult\"," + user + ",\"GameLogId\":" + i + ",\"Result\":" + (i * 10) + "}");
            }
            using var game = new Game(settings: Returning);
            Assert.True(Host.Click("MenuForm/btnPaiHang"));
            // Host.Click returns true when the press lands; pressing btn1 again before the first
            // page answers must not double the list, so only its 10 items show.
            Assert.True(Host.Click("RankForm/btn1"));   // the same board again before its first page is back
            game.Wait(0.2f);
            string screen = game.Show();
            Assert.Contains("nickName \"玩家14\"\n        Point \"140\"", screen);
            Assert.Equal(10, screen.Split('\n').Count(a => a.Trim() == "rankItem"));
            // With no score of its own, the player's rank reads "-".
            Assert.Contains("rank1 \"-\"", screen);
            Assert.Matches("time \"距离下次刷新：\\d+小时\\d+分钟\"", screen);
            // An unrelated answer that arrives while the form is open must not be read as rank
            // data.
            NetHandle.GetUseInfo("info");   // another request's answer is no rank data
            game.Wait(0.2f);
            Assert.DoesNotContain("KeyNotFoundException", game.Log);

            var form = GameEntry.UI.GetUIForm(Form("RankForm"));
            // Scrolling to the bottom loads the next page, and the remaining four players make 14.
            form.transform.Find("scroll1").GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
            game.Wait(0.2f);
            Assert.Equal(14, game.Show().Split('\n').Count(a => a.Trim() == "rankItem"));

            game.Click("RankForm/btn2");
            game.Wait(0.2f);
            // Board 2 has no entries from the player, shows 0 and has no refresh-time line.
            Assert.Contains("score2 \"0\"", game.Show());
            Assert.DoesNotContain("time", game.Show());
            game.Click("RankForm/btnHelp");
            Assert.Contains("message \"" + GameEntry.Localization.GetString("Rank2Help") + "\"", game.Show());
            game.Click("Dialog2Form/btnConfirm");
            game.Click("RankForm/btnClose");

            string me = "\"UserId\":\"" + Globe.UserId + "\"";
            server.Handle("{\"Action\":\"StartGame\"," + me + ",\"Mode\":2,\"Level\":\"-1\"}");
            // A score of 75 is below the seven scores from 80 to 140 (players 8 to 14), so the
            // player ranks 8th.
            server.Handle("{\"Action\":\"SaveGameResult\"," + me + ",\"GameLogId\":15,\"Result\":75}");
            game.Click("MenuForm/btnPaiHang");
            game.Wait(0.2f);
            Assert.Contains("rank1 \"8\"", game.Show());
            Assert.Contains("score1 \"75\"", game.Show());
        }

        [Fact]
        public void MenuOpensSettingsSignSkillSceneAndTheQQGroup()
        {
            using var game = new Game(settings: Returning);
            game.Click("MenuForm/btnSheZhi");
            Assert.StartsWith("SettingForm", game.Show());
            game.Click("SettingForm/btnClose");
            game.Click("MenuForm/sign");
            Assert.StartsWith("SignForm", game.Show());
            game.Click("SignForm/btnClose");
            Assert.StartsWith("MenuForm", game.Show());

            game.Click("MenuForm/QQ");
            // The group button becomes a device call, which the headless host writes to the log.
            Assert.Contains("[Device] com.fenrinex.PlatformCall.JoinQQGroup(YOUR_QQ_GROUP_KEY)", game.Log);

            game.Click("MenuForm/btnJiNeng");
            // Forms that change the scene need a short wait before Show reflects them.
            game.Wait(0.1f);
            Assert.StartsWith("SkillForm", game.Show());
            game.Click("SkillForm/btnBack");
            game.Wait(0.1f);
            Assert.StartsWith("MenuForm", game.Show());
        }

        [Fact]
        public void EscapeTwiceWithinTwoSecondsQuits()
        {
            using var game = new Game(settings: Returning);
            Host.Key(KeyCode.Escape);
            Assert.Contains("msg \"再次点击将退出应用\"", game.Show());
            // 2.5 seconds is past the two-second window, so the next press counts as a first press
            // again.
            game.Wait(2.5f);
            Host.Key(KeyCode.Escape);
            Assert.False(Host.IsQuit);
            game.Wait(1f);
            // One second later is inside the window, so this press quits.
            Host.Key(KeyCode.Escape);
            Assert.True(Host.IsQuit);
        }
    }
}
