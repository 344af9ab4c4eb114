/*
 * Plays levels end to end through the headless host. Each test builds a Game from a settings
 * profile, opens the level map from the menu, starts a fight and checks the screen dump, the saved
 * settings and, where a server runs, the user info it stores. Fight drives the hero as a player
 * would: it strikes a side only when InReach finds an enemy there within disAttak, and it only
 * steps while an attack is under way. Game.Wait advances time so that forms can open and their
 * Start methods run before Show is read. Count matches whole trimmed lines of that dump.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI;
using Xunit;
using static FenriNex.Tests.Game;

namespace FenriNex.Tests
{
    /// <summary>The level map, a level's fight, its pause panel and the skill-slot unlock.</summary>
    public class LevelTests
    {
        /// <summary>
        /// more must begin with a comma, since it is spliced after the register-time key inside the
        /// one JSON object; an empty string leaves just the two base keys.
        /// </summary>
        static string Profile(string more) => "{\"Setting.NickName\":\"阿狼\",\"Setting.UserRegisterTime\":\"2024-01-01 10:00\"" + more + "}";

        /// <summary>
        /// Whole-line match after trimming, so "star" does not count the star1 or starList lines.
        /// </summary>
        static int Count(string screen, string line) => screen.Split('\n').Count(a => a.Trim() == line);

        /// <summary>The menu's start button, then the level map once its Start has run.</summary>
        static void ToMap(Game game)
        {
            game.Click("MenuForm/btnKaishiYX");
            game.Wait(0.5f);
        }

        static bool InReach(bool right)
        {
            var emy = GameController.Instance.GetNearestEnemy(right);
            // Only horizontal distance counts, and no enemy on that side gives false.
            return emy != null && Mathf.Abs(emy.transform.position.x - Player.Instance.transform.position.x) <= Player.Instance.disAttak;
        }

        /// <summary>Until done, strikes a side once an enemy there is in reach and the hero is not already dashing, as a player would.</summary>
        static void Fight(Func<bool> done, Action<bool> strike = null)
        {
            // By default a strike is a D or A key press; LostFightRevivesOnceIntoTheSameRound
            // passes button clicks instead.
            strike = strike ?? (right => Host.Key(right ? KeyCode.D : KeyCode.A));
            // The 3000-step cap turns a fight that never ends into a failed assertion below
            // instead of a hang.
            for (int i = 0; i < 3000 && !done(); i++)
            {
                if (Player.Instance.stateNow == Player.STATE_ATTACK_READY) Host.Step();
                else if (InReach(true)) strike(true);
                else if (InReach(false)) strike(false);
                else Host.Step();
            }
            Assert.True(done());
        }

        [Fact]
        public void WonLevelRatesStarsSavesThemAndTheMapShowsThem()
        {
            using var server = Game.StartServer();
            // Levels 1 to 5 hold 5+4+3+2+1 = 15 stars; out of 10 levels times 5 stars, that is the
            // 30% shown, and level 6 is current.
            using var game = new Game(settings: Profile(",\"Setting.LevelCurrent\":\"6\",\"Setting.LevelStars\":\"5,4,3,2,1\",\"Setting.AvatarId\":\"5\""));
            ToMap(game);
            string screen = game.Show();
            // Level 2 had 4 stars, so its list shows four star lines and one gray5.
            Assert.Contains("slot (2)\n          slotLight\n          num \"2\"\n          starList\n            gray5\n            star1\n            star2\n            star3\n            star4\n", screen);
            // The current level is drawn with both slotGray and slotLight and has no star list
            // yet.
            Assert.Contains("slot (6)\n          slotGray\n          slotLight\n          num \"6\"\n", screen);
            Assert.Contains("text \"30%\"", screen);

            game.Click("LevelMapForm/btnStart");
            game.Wait(0.5f);
            // AvatarId 5 from the profile selects skin5 for the hero.
            Assert.Equal("skin5", Player.Instance.anim.skeleton.Skin);
            Assert.Contains("tips \"第1/2回合\"", game.Show());
            // The attack ring, hidden while no enemy is near, shows for the first one in reach.
            Until(() => InReach(true));
            // One step after the enemy comes in reach is needed before the ring is shown.
            Host.Step();
            Assert.True(Player.Instance.atk_bgs[1].activeSelf);
            // Level 6 opens with a line of four: the fourth kill in a row shows the combo count.
            Fight(() => GameController.Instance.scoreKill == 4);
            // The short wait lets the combo display refresh after the fourth kill.
            game.Wait(0.1f);
            Assert.Contains("lastHit\n      value \"4\"", game.Show());
            Fight(() => IsOpen("GameWinForm"));
            game.Wait(1f);
            screen = game.Show();
            // Five lines that read exactly "star" means all five stars are lit.
            Assert.Equal(5, Count(screen, "star"));
            Assert.Contains("starDesc \"关卡评价：5颗星\"", screen);
            // The 5 is appended for level 6, the current level moves on to 7, and the user's stars
            // go from 0 to 5.
            Assert.Equal("5,4,3,2,1,5", GameEntry.Setting.GetString("Setting.LevelStars"));
            Assert.Equal(7, SettingUtility.GetLevelCurrent());
            Assert.Equal(5, SettingUtility.GetUserStar());

            // btnAdDouble adds the level's 5 stars once more, giving 10; the second press is
            // refused and changes nothing.
            game.Click("GameWinForm/btnAdDouble");
            Assert.Contains("msg \"恭喜您额外获得5颗星\"", game.Show());
            game.Click("GameWinForm/btnAdDouble");
            Assert.Contains("msg \"本次已领取过\"", game.Show());
            Assert.Equal(10, SettingUtility.GetUserStar());
            // The wait gives the star update time to reach the server before its stored info is
            // read.
            game.Wait(1f);
            Assert.Contains("\"Star\":10", server.Handle("{\"Action\":\"GetUseInfo\",\"UserId\":\"" + Globe.UserId + "\"}"));

            game.Click("GameWinForm/btnNext");
            game.Wait(0.5f);
            screen = game.Show();
            // Back on the map, level 6 now has stars and level 7 is current; 20 of 50 stars gives
            // 40%.
            Assert.Contains("slot (6)\n          slotLight\n          num \"6\"\n          starList\n            star1", screen);
            Assert.Contains("slot (7)\n          slotGray\n          slotLight\n", screen);
            Assert.Contains("text \"40%\"", screen);
        }

        [Fact]
        public void LostFightRevivesOnceIntoTheSameRound()
        {
            using var server = Game.StartServer();
            // Setting.Storys at 1 skips the story lines that an empty profile shows before the
            // first fight.
            using var game = new Game(settings: Profile(",\"Setting.Storys\":\"1\""));
            ToMap(game);
            game.Click("LevelMapForm/btnStart");
            game.Wait(0.5f);
            // Strikes go through the on-screen buttons here instead of keys.
            Fight(() => GameController.Instance.curRoundNO == 2, right => game.Click(right ? "GameForm/btnRight" : "GameForm/btnLeft"));
            game.Wait(0.1f);
            Assert.Contains("tips \"第2/2回合\"", game.Show());
            // With no strikes made, the hero takes hits; at HP 3 the wait lets the HUD redraw to
            // three icons.
            Until(() => Player.Instance.HP == 3, 100);
            game.Wait(0.6f);
            Assert.Equal(3, Count(game.Show(), "hpIcon"));
            Until(() => IsOpen("GameLoseForm"), 100);
            Assert.Contains("starDesc \"关卡评价：0颗星\"", game.Show());

            // btnFuhuo resumes round 2, keeps the kill count of 1 and refills the HUD to five
            // icons.
            game.Click("GameLoseForm/btnFuhuo");
            game.Wait(0.5f);
            string screen = game.Show();
            Assert.Contains("score \"1击杀\"", screen);
            Assert.Contains("tips \"第2/2回合\"", screen);
            Assert.Equal(5, Count(screen, "hpIcon"));
            Until(() => IsOpen("GameLoseForm"), 100);
            // A second press is refused with a message, and the lose form stays open.
            game.Click("GameLoseForm/btnFuhuo");
            Assert.Contains("msg \"复活全场只能使用一次，无法继续使用了\"", game.Show());
            Assert.True(IsOpen("GameLoseForm"));
            // btnBack leaves the fight for the level map.
            game.Click("GameLoseForm/btnBack");
            game.Wait(0.5f);
            Assert.StartsWith("LevelMapForm", game.Show());
        }

        [Fact]
        public void ARevivedFightKeepsThePointsOfTheRoundsBefore()
        {
            using var server = Game.StartServer();
            using var game = new Game(settings: Profile(",\"Setting.Storys\":\"1\""));
            ToMap(game);
            game.Click("LevelMapForm/btnStart");
            game.Wait(0.5f);
            // Three hits taken in round 1 cost three of its points.
            Until(() => Player.Instance.HP == 2, 100);
            Fight(() => GameController.Instance.curRoundNO == 2);
            // No strikes are made once round 2 begins, so the enemies end the fight.
            Until(() => IsOpen("GameLoseForm"), 100);
            // After btnFuhuo, the fight is played to a win so that the stars can be read.
            game.Click("GameLoseForm/btnFuhuo");
            game.Wait(0.5f);
            Fight(() => IsOpen("GameWinForm"));
            game.Wait(1f);
            // The 17 points banked before the death count toward the stars.
            Assert.Contains("starDesc \"关卡评价：4颗星\"", game.Show());
        }

        [Fact]
        public void ReplayedLevelGivesNoExtraStarsAndPlaysAgain()
        {
            using var server = Game.StartServer();
            // Levels 1 to 6 all have 5 stars, so replaying level 6 cannot beat its record;
            // UserStar starts at 30.
            using var game = new Game(settings: Profile(",\"Setting.LevelCurrent\":\"7\",\"Setting.LevelStars\":\"5,5,5,5,5,5\",\"Setting.UserStar\":\"30\""));
            ToMap(game);
            // Clicking a passed slot replays that level directly, without btnStart.
            game.Click("LevelMapForm/scroll/content/map0/slot (6)/slotLight");
            game.Wait(0.5f);
            Fight(() => IsOpen("GameWinForm"));
            game.Wait(1f);
            // On a result that does not beat the earlier one, btnAdDouble shows an Extra child and
            // its press is refused, leaving UserStar and LevelCurrent unchanged.
            Assert.Contains("starDesc \"关卡评价：5颗星\"\n  btnAdDouble\n    Extra\n", game.Show());
            game.Click("GameWinForm/btnAdDouble");
            Assert.Contains("msg \"未能超过上次成绩\"", game.Show());
            Assert.Equal(30, SettingUtility.GetUserStar());
            Assert.Equal(7, SettingUtility.GetLevelCurrent());

            // btnAgain restarts level 6 with the kill score back at 0.
            game.Click("GameWinForm/btnAgain");
            game.Wait(0.5f);
            Assert.Contains("score \"0击杀\"\n    level \"第6关\"", game.Show());
            Fight(() => IsOpen("GameWinForm"));
            game.Wait(1f);
            // btnSkill on the win form leads to SkillForm.
            game.Click("GameWinForm/btnSkill");
            game.Wait(0.5f);
            Assert.StartsWith("SkillForm", game.Show());
        }

        [Fact]
        public void PausePanelTogglesAreKeptAcrossRunsAndExitLeavesTheFight()
        {
            // The server is started once, outside both Games, so that both runs reach it.
            using var server = Game.StartServer();
            string dataPath;
            using (var game = new Game(settings: Profile(",\"Setting.Storys\":\"1\"")))
            {
                dataPath = game.DataPath;
                ToMap(game);
                game.Click("LevelMapForm/btnStart");
                game.Wait(0.5f);
                game.Click("GameForm/UIInfo/btnPause");
                string screen = game.Show();
                Assert.Contains("PauseWin\n    btnMusic\n    btnSound\n    btnShake\n    btnResume\n    btnExit", screen);
                // Pausing stops time: timeScale stays 0 until btnResume.
                Assert.Equal(0, Time.timeScale);
                game.Click("GameForm/PauseWin/btnMusic");
                game.Click("GameForm/PauseWin/btnSound");
                game.Click("GameForm/PauseWin/btnShake");
                // Each toggle shows a forbit child while it is off, so three presses give three.
                Assert.Equal(3, Count(game.Show(), "forbit"));
                Assert.True(GameEntry.Sound.IsMuted("Music") && GameEntry.Sound.IsMuted("Sound"));
                // A second press turns sound back on, leaving music and shake off for the next
                // run.
                game.Click("GameForm/PauseWin/btnSound");
                Assert.False(GameEntry.Sound.IsMuted("Sound"));
                game.Click("GameForm/PauseWin/btnResume");
                Assert.DoesNotContain("PauseWin", game.Show());
                Assert.Equal(1, Time.timeScale);
            }
            // Reopened on the same data path, the pause panel must show the toggles saved above.
            using (var game = new Game(dataPath))
            {
                ToMap(game);
                game.Click("LevelMapForm/btnStart");
                game.Wait(0.5f);
                game.Click("GameForm/UIInfo/btnPause");
                string screen = game.Show();
                Assert.Contains("btnMusic\n      forbit\n    btnSound\n    btnShake\n      forbit", screen);
                game.Click("GameForm/PauseWin/btnExit");
                game.Wait(0.5f);
                Assert.StartsWith("LevelMapForm", game.Show());
                // btnExit ends the fight and sets timeScale back to 1, even though the game was
                // paused.
                Assert.Equal(1, Time.timeScale);
            }
        }

        [Fact]
        public void UnconfiguredLevelShowsTheErrorDialogAndGoesBack()
        {
            // Level 7 is current, and starting it opens the error dialog instead of a fight.
            using var game = new Game(settings: Profile(",\"Setting.LevelCurrent\":\"7\""));
            ToMap(game);
            game.Click("LevelMapForm/btnStart");
            game.Wait(0.5f);
            string screen = game.Show();
            Assert.Contains("DialogForm\n  title \"抱歉出错了\"\n  message \"当前关卡尚未配置\"\n  btnConfirm\n    text \"确认\"", screen);
            game.Click("DialogForm/btnConfirm");
            game.Wait(0.5f);
            Assert.StartsWith("LevelMapForm", game.Show());
            // Confirming returns to the map, and the fight form never stays open.
            Assert.False(IsOpen("GameForm"));
        }

        [Fact]
        public void StoryLinesComeBeforeTheFirstFightOfALevelOnly()
        {
            // With no Storys key, the first start shows the story before any fight.
            using var game = new Game(settings: Profile(""));
            ToMap(game);
            // No wait is needed here, because the story panel appears on the map form at once.
            game.Click("LevelMapForm/btnStart");
            var form = GameEntry.UI.GetUIForm(AssetUtility.GetUIFormAsset("LevelMapForm")).transform;
            Assert.Contains("story\n    npc0\n    npc1\n    content \"城里来了一群恶霸，\\n街坊们都不敢出门了。\"\n    talker \"王大妈\"", game.Show());
            // The speaking NPC is at full alpha and the other at 0.5.
            Assert.Equal(1f, form.Find("story/npc1").GetComponent<Image>().color.a);
            Assert.Equal(0.5f, form.Find("story/npc0").GetComponent<Image>().color.a);
            // Each click on the story shows the next line; after the last line, the next click
            // opens GameForm and StoryNum becomes 1.
            game.Click("LevelMapForm/story");
            Assert.Contains("content \"交给我吧！\"\n    talker \"阿狼\"", game.Show());
            Assert.Equal(1f, form.Find("story/npc0").GetComponent<Image>().color.a);
            Assert.False(IsOpen("GameForm"));
            game.Click("LevelMapForm/story");
            game.Wait(0.5f);
            Assert.True(IsOpen("GameForm"));
            Assert.Equal(1, SettingUtility.GetStoryNum());

            game.Click("GameForm/UIInfo/btnPause");
            game.Click("GameForm/PauseWin/btnExit");
            game.Wait(0.5f);
            // A second start of the same level goes straight to GameForm.
            game.Click("LevelMapForm/btnStart");
            game.Wait(0.5f);
            Assert.True(IsOpen("GameForm"));
        }

        [Fact]
        public void DistrictsOpenEveryTenLevelsWithTheirShareAndALockedOneSaysSo()
        {
            // With level 10 current, district 1 is still locked: its block gives a message and
            // map0 stays shown.
            using (var game = new Game(settings: Profile(",\"Setting.LevelCurrent\":\"10\"")))
            {
                ToMap(game);
                game.Click("LevelMapForm/blocks/block1");
                string screen = game.Show();
                Assert.Contains("msg \"请解放上一街区\"", screen);
                Assert.Contains("map0", screen);
                game.Click("LevelMapForm/sign");
                Assert.StartsWith("SignForm", game.Show());
                game.Click("SignForm/btnClose");
                game.Click("LevelMapForm/btnSkill");
                game.Wait(0.5f);
                Assert.StartsWith("SkillForm", game.Show());
            }
            // Levels 1 to 11 have 5 stars each, so district 0 shows 50/50 = 100% and district 1
            // has only level 11 passed, 5/50 = 10%.
            using (var game = new Game(settings: Profile(",\"Setting.LevelCurrent\":\"12\",\"Setting.LevelStars\":\"5,5,5,5,5,5,5,5,5,5,5\"")))
            {
                ToMap(game);
                string screen = game.Show();
                Assert.Contains("text \"100%\"", screen);
                game.Click("LevelMapForm/blocks/block1");
                screen = game.Show();
                Assert.Contains("text \"10%\"", screen);
                Assert.DoesNotContain("map0", screen);
                // Slot numbering continues across districts, so level 12 appears as slot (12) in
                // the second district, drawn as current.
                Assert.Contains("slot (12)\n          slotGray\n          slotLight\n", screen);
                Assert.Contains("people\n    people1\n", screen);
                game.Click("LevelMapForm/blocks/block2");
                // District 2 stays locked while district 1 is unfinished.
                Assert.Contains("msg \"请解放上一街区\"", game.Show());
                game.Click("LevelMapForm/btnBack");
                game.Wait(0.5f);
                Assert.StartsWith("MenuForm", game.Show());
                // The last level on the map is the current one, not yet passed.
                ToMap(game);
                game.Click("LevelMapForm/btnStart");
                // btnStart fights the current level, 12, not the last passed one.
                Assert.Equal(12, SettingUtility.GetLevelFighting());
            }
        }

        [Fact]
        public void SkillSlotIsUnlockedInTheFightForTwelveHours()
        {
            // SkillSlotUnlock2 holds an end time long past, so slot 2 starts locked.
            using var game = new Game(settings: Profile(",\"Setting.Storys\":\"1\",\"Setting.SkillSlotUnlock2\":\"2000-01-01 00:00\""));
            ToMap(game);
            game.Click("LevelMapForm/btnStart");
            game.Wait(0.5f);
            var form = GameEntry.UI.GetUIForm(AssetUtility.GetUIFormAsset("GameForm")).transform;
            string Icon(int slot) => form.Find("skills/slot" + slot + "/icon").GetComponent<Image>().sprite.name;
            // Slot 0 is open and shows iconJia; slots 1 to 3 show iconAd while locked.
            Assert.Equal(new[] { "iconJia", "iconAd", "iconAd", "iconAd" }, Enumerable.Range(0, 4).Select(Icon));
            // Clicking a locked slot unlocks it at once, both on the form and in
            // Player.SkillSlotUnlock.
            game.Click("GameForm/skills/slot2");
            Assert.Contains("msg \"技能槽解锁成功\"", game.Show());
            Assert.Equal("iconJia", Icon(2));
            Assert.True(Player.Instance.SkillSlotUnlock[2]);
            // The new end time is about twelve hours ahead; checking only past eleven hours leaves
            // room for the time the test takes.
            Assert.True(DateTime.Parse(GameEntry.Setting.GetString("Setting.SkillSlotUnlock2")) > DateTime.Now.AddHours(11));
        }
    }
}
