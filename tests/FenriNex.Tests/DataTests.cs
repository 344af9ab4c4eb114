/*
 * Checks the player data kept by SettingUtility, the tables loaded through GameEntry.DataTable,
 * and the parsing and scene helpers, with each test building its own Game. Persistence is tested
 * by writing values in one Game and reading them in a second Game opened on the same DataPath, so
 * they must survive a restart rather than sit in memory. One test switches the thread culture to a
 * comma-decimal one and restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace FenriNex.Tests
{
    /// <summary>The player's data, the tables and the helpers.</summary>
    public class DataTests
    {
        [Fact]
        public void PlayerDataIsKeptAcrossRuns()
        {
            string path;
            using (var game = new Game())
            {
                // Kept so that the second Game reopens the same stored data instead of starting
                // fresh.
                path = game.DataPath;
                SettingUtility.SetLevelCurrent(4);
                SettingUtility.SetLevelStar(3, 5);
                SettingUtility.SetUserAvatar(new[] { 2, 1, 4 });
                SettingUtility.SetSkillLevel(3, 2);
                SettingUtility.UnlockSkillSlot(2);
                SettingUtility.SetFuhuoData(2, 15, 6);
                SettingUtility.SaveLoginPlayData(30);
                SettingUtility.SetGuideIndex(3);
                SettingUtility.SetSignIndex(5);
                SettingUtility.SetSignLastDay("2026-12-14");
            }
            using (var game = new Game(path))
            {
                Assert.Equal(4, SettingUtility.GetLevelCurrent());
                // Only level 3 was rated, so levels 1 and 2 are padded with 0; stars are stored by
                // 1-based level position.
                Assert.Equal(new[] { 0, 0, 5 }, SettingUtility.GetLevelStarList());
                // The record is looked up by its first value, the 2 it was saved with.
                Assert.Equal(new[] { 2, 1, 4 }, SettingUtility.GetUserAvatar(2));
                Assert.Equal(new List<int> { 3 }, SettingUtility.GetSkillList_Learned());
                Assert.Equal(2, SettingUtility.GetSkillLevel_Learned(3));
                Assert.True(SettingUtility.IsUnlockSkillSlot(2));
                Assert.Equal(new[] { 2, 15, 6 }, SettingUtility.GetFuhuoData());
                SettingUtility.GetLoginPlayData(out int playNum, out int playTime);
                // One SaveLoginPlayData call counts as one play and stores its 30 as the play
                // time.
                Assert.Equal((1, 30), (playNum, playTime));
                Assert.Equal((3, 5, "2026-12-14"), (SettingUtility.GetGuideIndex(), SettingUtility.GetSignIndex(), SettingUtility.GetSignLastDay()));
                Assert.False(SettingUtility.IsAppInstall());
            }
        }

        [Fact]
        public void PlayerDataRules()
        {
            using var game = new Game();
            SettingUtility.SetLevelStar(4, 2);
            SettingUtility.SetLevelStar(2, 3);
            // Setting level 4 before level 2 still gives a list ordered by level, grown to the
            // highest level, with 0 for levels 1 and 3.
            Assert.Equal(new[] { 0, 3, 0, 2 }, SettingUtility.GetLevelStarList());
            // A level past the end of the list reads as 0 instead of failing.
            Assert.Equal(0, SettingUtility.GetLevelStar(9));

            SettingUtility.SetFuhuoData(3, 10, 2);
            // Once level 2 is the one being fought, the record saved with first value 3 is no
            // longer reported: it counts as unused and reads back as null.
            SettingUtility.SetLevelFighting(2);
            Assert.False(SettingUtility.IsFuhuoUsed());
            Assert.Null(SettingUtility.GetFuhuoData());

            SettingUtility.SetSkillLevel(5, 1);
            SettingUtility.SetSkillLevel(6, 1);
            // Raising skill 5 again changes only its level; it keeps its first place in the list
            // and is not added twice.
            SettingUtility.SetSkillLevel(5, 2);
            Assert.Equal(new List<int> { 5, 6 }, SettingUtility.GetSkillList_Learned());
            // ResetSkill removes the skill from the list, and its level then reads 0.
            SettingUtility.ResetSkill(5);
            Assert.Equal(new List<int> { 6 }, SettingUtility.GetSkillList_Learned());
            Assert.Equal(0, SettingUtility.GetSkillLevel_Learned(5));

            Assert.True(SettingUtility.IsUnlockSkillSlot(0));
            Assert.False(SettingUtility.IsUnlockSkillSlot(1));
            // The stored value is the time an unlock ends (LevelTests stores one about twelve
            // hours ahead), so a time one minute in the past reads as locked.
            GameEntry.Setting.SetString("Setting.SkillSlotUnlock1", DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm"));
            Assert.False(SettingUtility.IsUnlockSkillSlot(1));
        }

        [Fact]
        public void TablesLoadByTheirNamingRuleAndAnswerLookups()
        {
            // A stored nickname makes this a returning player, so no first-run naming runs.
            using var game = new Game(settings: "{\"Setting.NickName\":\"阿狼\"}");
            // A name with one suffix after an underscore is accepted; the row class is FenriNex.DR
            // plus the part before the underscore.
            GameEntry.DataTable.LoadDataTable("Weapon_Boss", AssetUtility.GetDataTableAsset("Weapon"), null);
            Assert.DoesNotContain("[Warning]", game.Log);
            Assert.Equal(2, GameEntry.DataTable.GetWeaponCfg(2).WeaponType);
            // Two suffixes give an invalid-name message, and a row class that does not exist is
            // logged rather than thrown.
            GameEntry.DataTable.LoadDataTable("Weapon_Boss_Two", AssetUtility.GetDataTableAsset("Weapon"), null);
            GameEntry.DataTable.LoadDataTable("Nothing", AssetUtility.GetDataTableAsset("Weapon"), null);
            Assert.Contains("Data table name is invalid.", game.Log);
            Assert.Contains("Can not get data row type with class name 'FenriNex.DRNothing'.", game.Log);

            Assert.Equal(2, GameEntry.DataTable.GetBattleLevelCfg(1, 2).Round);
            // Missing keys give null from single-row lookups but an empty collection from
            // GetStoryCfg.
            Assert.Null(GameEntry.DataTable.GetBattleLevelCfg(99, 1));
            Assert.Equal(30f, GameEntry.DataTable.GetSurivalTimeSpeedCfg(30f).StartTime);
            // No time-speed row covers 1000.
            Assert.Null(GameEntry.DataTable.GetSurivalTimeSpeedCfg(1000f));
            Assert.Empty(GameEntry.DataTable.GetStoryCfg(99));
            Assert.Equal("雷霆万钧", GameEntry.DataTable.GetSkillCfg(1).SkillName);
            Assert.Equal("atk", GameEntry.DataTable.GetAttackEffectAnimCfg("atk").EftType);
            // Draws are weighted by the table, so over 200 draws group 1 comes up more often than
            // group 3.
            var groups = Enumerable.Range(0, 200).Select(i => GameEntry.DataTable.RandomSurivalEmyGroupCfg().Id).ToList();
            Assert.True(groups.Count(a => a == 1) > groups.Count(a => a == 3));
            // PlayerSizeX is derived as 0.6 times the configured PlayerScale.
            Assert.Equal(0.6f * GameEntry.Config.GetFloat("PlayerScale"), Globe.PlayerSizeX);
        }

        [Fact]
        public void TablesAndListsReadDotDecimalsOnADeviceWithCommaDecimals()
        {
            var culture = CultureInfo.CurrentCulture;
            // In de-DE the comma is the decimal separator and the dot groups thousands, so a
            // culture-dependent float.Parse would read "0.5" as 5 and "1.5" as 15.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using var game = new Game(settings: "{\"Setting.NickName\":\"阿狼\"}");
                Assert.Equal(0.5f, GameEntry.DataTable.GetWeaponCfg(1).AddDistanceAtk);
                Assert.Equal(new List<float> { 1.5f, 2f }, Utils.String2FloatList("1.5,2", ','));
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave the German culture
                // set for later tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ParsersAndHelpers()
        {
            Assert.Equal(new Color32(1, 2, 3, 4), DataTableExtension.ParseColor32("1,2,3,4"));
            Assert.Equal(new Vector3(1.5f, 2, 3), DataTableExtension.ParseVector3("1.5,2,3"));
            Assert.Equal(new Rect(1, 2, 3, 4), DataTableExtension.ParseRect("1,2,3,4"));

            // An empty string gives null from String2IntArr, while String2IntList gives an empty
            // list even for null.
            Assert.Null(Utils.String2IntArr("", ','));
            Assert.Equal(new[] { 1, 2, 3 }, Utils.String2IntArr("1,2,3", ','));
            Assert.Empty(Utils.String2IntList(null, ','));
            Assert.Equal("1,2,3", Utils.IntList2String(new List<int> { 1, 2, 3 }, ','));
            Assert.Equal("", Utils.IntArr2String(new int[0], ','));
            // Each part takes two decimal digits: 1*10000 + 2*100 + 3 = 10203.
            Assert.Equal(10203, "1.2.3".ToVersionCode());
            // The digest comes back as 32 lowercase hex digits.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.Md5("abc"));
            // When every weight is 0, index 0 is returned; with weights {0,0,5}, only index 2 can
            // be drawn.
            Assert.Equal(0, Utils.GetRandomIndex(new[] { 0, 0 }));
            Assert.Equal(2, Utils.GetRandomIndex(new[] { 0, 0, 5 }));
            // Sorted back, so only the kept elements are checked, not the random order.
            Assert.Equal(new[] { 1, 2, 3 }, Utils.RandomSortList(new List<int> { 1, 2, 3 }).OrderBy(a => a));

            // A space becomes %20 and & becomes %26; UnescapeString reverses both.
            Assert.Equal("a%20b%26c", WebUtility.EscapeString("a b&c"));
            Assert.Equal("a b&c", WebUtility.UnescapeString("a%20b%26c"));
            Assert.Equal("Unknow", Globe.PlatformType);

            var root = new GameObject("root").transform;
            var deep = new GameObject("deep").transform;
            deep.SetParent(new GameObject("mid").transform);
            deep.parent.SetParent(root);
            // The match sits two levels down under mid, so the search goes past direct children.
            Assert.Same(deep, root.FindChild_ByLoop("deep"));
            Assert.Null(root.FindChild_ByLoop("none"));
            var hidden = new GameObject("hidden");
            hidden.SetActive(false);
            hidden.transform.SetParent(root);
            // Direct children are destroyed, inactive ones included, and deep goes with its parent
            // mid.
            Utils.DestroyAllChildren(root);
            // Destroy is queued, so the objects compare equal to null only after a step runs the
            // queue.
            UnityEngine.Headless.Host.Step();
            Assert.True(hidden == null && deep == null && root != null);
        }
    }
}
