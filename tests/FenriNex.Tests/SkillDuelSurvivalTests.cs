/*
 * Tests skills, the boss duel and the endless mode by playing through a headless Game with keys
 * sent by Host.Key. Level builds a returning player's settings for a chosen level plus extra keys,
 * then clicks through menu and map; Play steps in 0.4-second slices, tapping toward the nearest
 * enemy in reach or, in a duel, toward the lowest falling icon, until its condition holds. Until
 * and IsOpen come from the statically imported Game. Endless plays one survival run with or
 * without the server and hands the score and result texts to the two endless tests.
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
    /// <summary>Skills, the boss duel and the endless mode.</summary>
    public class SkillDuelSurvivalTests
    {
        /// <summary>
        /// Left without braces so Level and Endless can append keys before wrapping it.
        /// </summary>
        const string Returning = "\"Setting.NickName\":\"阿狼\",\"Setting.UserRegisterTime\":\"2024-01-01 10:00\",\"Setting.Storys\":\"1\"";

        static Enemy[] Enemies => GameController.Instance.enemyList.SelectMany(a => a).ToArray();

        static bool Dueling => DanTiao.Instance != null && DanTiao.Instance.isStart;

        /// <summary>The lowest falling icon of the duel: the one a tap answers.</summary>
        static Transform LowestIcon => DanTiao.Instance.transform.Cast<Transform>().OrderBy(a => a.localPosition.y).FirstOrDefault();

        /// <summary>A returning player enters the level from the map.</summary>
        static Game Level(int level, string settings = "")
        {
            // For level 5 this gives "{...,\"Setting.LevelCurrent\":\"5\"}" followed by the
            // extras, so any extra settings must begin with a comma.
            var game = new Game(settings: "{" + Returning + ",\"Setting.LevelCurrent\":\"" + level + "\"" + settings + "}");
            game.Click("MenuForm/btnKaishiYX");
            game.Wait(0.5f);
            game.Click("LevelMapForm/btnStart");
            return game;
        }

        /// <summary>
        /// Plays as a player would until done: taps the side of the nearest enemy in reach, and in
        /// the duel the side of the lowest icon.
        /// </summary>
        static void Play(Game game, float seconds, Func<bool> done = null)
        {
            // The condition is checked before each tap, so it ends input at once; with no
            // condition 20 seconds means 50 steps of tapping.
            for (float t = 0; t < seconds && !(done?.Invoke() ?? false); t += 0.4f)
            {
                var player = Player.Instance;
                var near = Enemies.Where(a => a.HP > 0 && Mathf.Abs(a.transform.position.x - player.transform.position.x) <= player.disAttak)
                    .OrderBy(a => Mathf.Abs(a.transform.position.x - player.transform.position.x)).FirstOrDefault();
                // An icon named "cmd1(Clone)" is answered with D and any other with A; outside a
                // duel the key matches the enemy's side.
                if (Dueling && LowestIcon != null)
                    Host.Key(LowestIcon.name == "cmd1(Clone)" ? KeyCode.D : KeyCode.A);
                else if (!Dueling && near != null)
                    Host.Key(near.isRightPos ? KeyCode.D : KeyCode.A);
                game.Wait(0.4f);
            }
            // A given condition must have come true before time ran out.
            if (done != null)
                Assert.True(done());
        }


        [Fact]
        public void AKillDropsALearnedSkillIntoTheSlotAndUsingItHitsBothSides()
        {
            using var game = Level(1, ",\"Setting.SkillLearned\":\"1\",\"Setting.Skill1Lv\":\"1\"");
            Play(game, 10, () => GameController.Instance.scoreKill == 1);
            Assert.Equal(1, Player.Instance.SkillSlotEquip[0]);
            Assert.Equal("skill1_icon", GameForm.Instance.SkillIconArr[0].sprite.name);
            // Round 2 brings one enemy from each side; the skill strikes both untouched.
            Until(() => Enemies.Select(a => a.isRightPos).Distinct().Count() == 2);
            game.Click("GameForm/skills/slot0");
            game.Wait(0.5f);
            // Three kills: the first one plus the two enemies the skill struck.
            Assert.Equal(3, GameController.Instance.scoreKill);
            Until(() => IsOpen("GameWinForm"));
        }

        [Fact]
        public void ThePassiveHpOneSkillHealsAtOneHpOnlyOnce()
        {
            using var game = Level(1, ",\"Setting.SkillLearned\":\"5\",\"Setting.Skill5Lv\":\"1\"");
            Until(() => Player.Instance.HP == 1);
            // One step after HP first drops to 1 the passive restores it to 3; the second drop to
            // 1 goes unhealed and the level is lost.
            Host.Step();
            Assert.Equal(3, Player.Instance.HP);
            Until(() => Player.Instance.HP == 1);
            Until(() => IsOpen("GameLoseForm"));
        }

        [Fact]
        public void MatchingTapsWinTheBossDuelAndTheBossDeathKillsAllEnemies()
        {
            using var game = Level(5);
            Play(game, 30, () => Dueling);
            // While dueling, exactly one ordinary enemy waits above the world height.
            var waiting = Assert.Single(Enemies, a => !a.enemyCfg.IsBoss);
            Assert.True(waiting.transform.position.y > Globe.WorldHeight);
            Play(game, 10, () => !DanTiao.Instance.gameObject.activeSelf);
            Assert.All(Enemies, a => Assert.Equal(0, a.HP));
            Until(() => IsOpen("GameWinForm"));
            Assert.Equal(4, GameController.Instance.scoreKill);
            Assert.False(IsOpen("SurivalResultForm"));
        }

        [Fact]
        public void AWrongTapAndAFallenIconLetTheBossStrike()
        {
            using var game = Level(5);
            Play(game, 30, () => Dueling && LowestIcon != null);
            int hp = Player.Instance.HP;
            var icon = LowestIcon;
            // The key opposite to the one Play would send costs one HP.
            Host.Key(icon.name == "cmd1(Clone)" ? KeyCode.A : KeyCode.D);
            game.Wait(0.3f);
            Assert.Equal(hp - 1, Player.Instance.HP);
            // Once the icon leaves the duel's children it has fallen, and that costs another HP.
            Until(() => icon.parent != DanTiao.Instance.transform);
            game.Wait(0.3f);
            Assert.Equal(hp - 2, Player.Instance.HP);
        }

        /// <summary>An endless run from the menu, played for a while and then lost; the result form's texts.</summary>
        static (int score, string shown) Endless(bool serverUp)
        {
            // A null resource is allowed in using, so the server is up only when asked.
            using var server = serverUp ? Game.StartServer() : null;
            using var game = new Game(settings: "{" + Returning + "}");
            game.Click("MenuForm/btnWuJinMS");
            Play(game, 20);
            // Enemies walk faster as the run goes on, already within the first time band.
            Assert.True(GameController.Instance.moveSpeed_Surival > 1.1f);
            Play(game, 25);
            Until(() => IsOpen("SurivalResultForm"));
            int score = GameController.Instance.scoreKill;
            var form = GameEntry.UI.GetUIForm(AssetUtility.GetUIFormAsset("SurivalResultForm")).transform;
            // Joined as score text, a comma, then star text, matching what the callers compare
            // against.
            string shown = form.Find("score").GetComponent<Text>().text + "," + form.Find("star").GetComponent<Text>().text;
            game.Click("SurivalResultForm/btnBack");
            game.Wait(0.5f);
            Assert.True(IsOpen("MenuForm"));
            return (score, shown);
        }

        [Fact]
        public void AnEndlessRunEndsOnTheResultFormWithTheServersStars()
        {
            var (score, shown) = Endless(true);
            Assert.True(score >= 10);
            // The server awards a star per ten points, at most three.
            Assert.Equal(score + "," + Math.Min(score / 10, 3), shown);
        }

        [Fact]
        public void AnEndlessRunWithTheServerDownShowsNoStars()
        {
            var (score, shown) = Endless(false);
            Assert.True(score >= 10);
            Assert.Equal(score + ",0", shown);
        }
    }
}
