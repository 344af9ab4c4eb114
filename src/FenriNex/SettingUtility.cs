/*
 * Stores the player's progress and profile in the game's key-value settings store, with one fixed
 * string key per value. List values are kept as comma-separated integer strings, which Utils
 * parses on each read and rebuilds on each write. Most setters call Save right after writing.
 * ClearFuhuoData and ClearLoginPlayData only remove keys and call no Save, so their removals rely
 * on a later Save. The star, nickname and head setters save locally first and can then push the
 * new value to the server through NetHandle.ChangeUseInfo. Timestamps are stored as "yyyy-MM-dd
 * HH:mm" text and parsed back into DateTime.
 */
using System;
using System.Collections.Generic;

namespace FenriNex
{
    public static class SettingUtility
    {
        #region UserID

        /// <summary>
        /// 获取当前玩家的用户账号ID（非角色ID）
        /// </summary>
        public static string GetUserId()
        {
            // Returns an empty string when no account id has been stored.
            return GameEntry.Setting.GetString("Setting.UserId", "");
        }
        public static void SetUserId(string userId)
        {
            GameEntry.Setting.SetString("Setting.UserId", userId);
            GameEntry.Setting.Save();
        }
        #endregion

        public static int GetLevelCurrent()
        {
            // Defaults to level 1 when nothing has been stored yet.
            return GameEntry.Setting.GetInt("Setting.LevelCurrent", 1);
        }
        /// <summary>
        /// 设置当前关卡
        /// </summary>
        public static void SetLevelCurrent(int level)
        {
            GameEntry.Setting.SetInt("Setting.LevelCurrent", level);
            GameEntry.Setting.Save();
        }

        /// <summary>
        /// 获取所有关卡星星数集合
        /// </summary>
        public static int[] GetLevelStarList()
        {
            // The default "0" parses to a one-element array, so with no saved data level 1 reads
            // as 0 stars.
            string _value = GameEntry.Setting.GetString("Setting.LevelStars", "0");
            return Utils.String2IntArr(_value, ',');
        }
        /// <summary>
        /// 获取对应关卡的星星数
        /// </summary>
        public static int GetLevelStar(int level)
        {
            int[] _arr = GetLevelStarList();

            // Levels are 1-based. With the list "3,2", level 2 maps to index 1 and returns 2
            // stars, while level 3 is past the end and returns 0.
            if (level <= _arr.Length)
            {
                return _arr[level - 1];
            }

            return 0;
        }
        /// <summary>
        /// 设置对应关卡的星星数
        /// </summary>
        public static void SetLevelStar(int level, int star)
        {
            // Rewrites the whole comma list from the stored value and grows it with zeros when
            // level is past its end.
            List<int> _levelStarList = Utils.String2IntList(GameEntry.Setting.GetString("Setting.LevelStars", "0"), ',');
            int listCount = _levelStarList.Count;
            // Loops to whichever is longer, the stored list or the level, so that missing entries
            // up to the target level get padded in.
            int loopNum = listCount > level ? listCount : level;
            System.Text.StringBuilder _builder = new System.Text.StringBuilder();

            for (int i = 0; i < loopNum; i++)
            {
                // Existing entries are kept unless this is the target level. Past the end, each
                // new slot is 0 except the target. For example, stored "3,2" with level 4 and star
                // 1 gives loopNum 4, appends 0 and then 1, and writes "3,2,0,1".
                if (i < listCount)
                {
                    if (i + 1 == level)
                    {
                        _levelStarList[i] = star;
                    }
                }
                else
                {
                    if (i + 1 == level)
                    {
                        _levelStarList.Add(star);
                    }
                    else
                    {
                        _levelStarList.Add(0);
                    }
                }

                // Each value gets a leading comma, and the Trim below strips the first one.
                _builder.Append(",").Append(_levelStarList[i].ToString());
            }

            // When level is 0 or less, no entry matches the target, so the list is written back
            // unchanged.
            GameEntry.Setting.SetString("Setting.LevelStars", _builder.ToString().Trim(','));
            GameEntry.Setting.Save();
        }

        #region User Info

        public static int GetUserStar()
        {
            return GameEntry.Setting.GetInt("Setting.UserStar", 0);
        }
        public static void AddUserStar(int addNum, bool saveToServer = true)
        {
            // Reads the stored total, adds addNum and stores the sum, so a negative addNum lowers
            // the total.
            int value = GameEntry.Setting.GetInt("Setting.UserStar", 0);
            value += addNum;
            GameEntry.Setting.SetInt("Setting.UserStar", value);
            GameEntry.Setting.Save();

            if (saveToServer)
            {
                // Sends the new total rather than the increment, with the other fields passed as
                // null.
                NetHandle.ChangeUseInfo(null, value, null, null);
            }
        }
        public static void SetUserStar(int userStar, bool saveToServer = true)
        {
            // The local value is written and saved before the optional server update runs.
            GameEntry.Setting.SetInt("Setting.UserStar", userStar);
            GameEntry.Setting.Save();

            if (saveToServer)
            {
                NetHandle.ChangeUseInfo(null, userStar, null, null);
            }
        }

        public static string GetNickName()
        {
            return GameEntry.Setting.GetString("Setting.NickName", "");
        }
        public static void SetNickName(string nickName, bool saveToServer = true)
        {
            GameEntry.Setting.SetString("Setting.NickName", nickName);
            GameEntry.Setting.Save();
            if (saveToServer)
            {
                NetHandle.ChangeUseInfo(null, null, nickName, null);
            }
        }

        public static int GetHeadId()
        {
            // The head id defaults to 1 when unset.
            return GameEntry.Setting.GetInt("Setting.HeadId", 1);
        }
        public static void SetHeadId(int headId, bool saveToServer = true)
        {
            GameEntry.Setting.SetInt("Setting.HeadId", headId);
            GameEntry.Setting.Save();
            if (saveToServer)
            {
                NetHandle.ChangeUseInfo(null, null, null, headId);
            }
        }

        public static int GetLevelFighting()
        {
            return GameEntry.Setting.GetInt("ProcedureData.LevelFighting", 0);
        }
        public static void SetLevelFighting(int levelFighting)
        {
            //切换至新的战斗关卡，或进关的时候重置复活数据
            ClearFuhuoData();

            // The revive record was removed just above, so IsFuhuoUsed reports false for the new
            // fight until SetFuhuoData runs again. This Save also persists that removal.
            GameEntry.Setting.SetInt("ProcedureData.LevelFighting", levelFighting);
            GameEntry.Setting.Save();
        }

        public static int[] GetFuhuoData()
        {
            // An empty string means there is no revive record. In that case null is returned
            // rather than an empty array, so callers must check for null.
            string _fuhuoData = GameEntry.Setting.GetString("ProcedureData.FightFuhuoData", "");

            if (_fuhuoData.Length == 0)
            {
                return null;
            }
            else
            {
                // Values come back in the order SetFuhuoData wrote them: round, points gained,
                // kill count.
                return Utils.String2IntArr(_fuhuoData, ',');
            }
        }
        public static void SetFuhuoData(int curRound, int curPointGet, int killCount)
        {
            // For example, round 3 with 120 points and 7 kills is stored as "3,120,7".
            string _fuhuoData = string.Format("{0},{1},{2}", curRound, curPointGet, killCount);
            GameEntry.Setting.SetString("ProcedureData.FightFuhuoData", _fuhuoData);
            GameEntry.Setting.Save();
        }
        public static bool IsFuhuoUsed()
        {
            // The record's presence alone marks the revive as used, whatever its contents.
            return GameEntry.Setting.HasSetting("ProcedureData.FightFuhuoData");
        }
        public static void ClearFuhuoData()
        {
            // No Save runs here; the removal is persisted by the next Save, such as the one in
            // SetLevelFighting.
            GameEntry.Setting.RemoveSetting("ProcedureData.FightFuhuoData");
        }

        public static int[] GetUserAvatar(int avatarId)
        {
            // Each avatar has its own key with the id appended, so id 5 reads
            // "Setting.UserAvatar5".
            string _avatarData = GameEntry.Setting.GetString(GameFramework.Utility.Text.Format("Setting.UserAvatar{0}", avatarId), "");

            if (_avatarData.Length == 0)
            {
                // With nothing stored, returns the id followed by two zeros, which matches the
                // three-element shape SetUserAvatar requires.
                return new int[] { avatarId, 0, 0 };
            }
            else
            {
                return Utils.String2IntArr(_avatarData, ',');
            }
        }
        public static void SetUserAvatar(int[] userAvatar)
        {
            // Input that is not exactly three values is ignored without saving anything.
            if (userAvatar == null || userAvatar.Length != 3)
            {
                return;
            }

            string _avatarData = Utils.IntArr2String(userAvatar, ',');
            // The first element picks the key, so it must be the avatar id for GetUserAvatar to
            // find this record.
            GameEntry.Setting.SetString(GameFramework.Utility.Text.Format("Setting.UserAvatar{0}", userAvatar[0]), _avatarData);
            GameEntry.Setting.Save();
        }

        public static int GetAvatarId()
        {
            // Defaults to avatar 1 when unset.
            return GameEntry.Setting.GetInt("Setting.AvatarId", 1);
        }
        public static void SetAvatarId(int avatarId)
        {
            GameEntry.Setting.SetInt("Setting.AvatarId", avatarId);
            GameEntry.Setting.Save();
        }

        #region Skill

        /// <summary>
        /// 获取已学习的技能ID列表
        /// </summary>
        public static List<int> GetSkillList_Learned()
        {
            // Learned skill ids are kept as one comma list, while each skill's level lives in its
            // own "Setting.Skill{id}Lv" key.
            string _skillIds = GameEntry.Setting.GetString("Setting.SkillLearned", "");
            return Utils.String2IntList(_skillIds, ',');
        }
        /// <summary>
        /// 获取指定技能的学习等级，0则为未学习
        /// </summary>
        public static int GetSkillLevel_Learned(int skillId)
        {
            // Returns 0 for a skill that was never set or was cleared by ResetSkill.
            return GameEntry.Setting.GetInt(GameFramework.Utility.Text.Format("Setting.Skill{0}Lv", skillId), 0);
        }
        /// <summary>
        /// 清空指定技能的学习数据
        /// </summary>
        public static void ResetSkill(int skillId)
        {
            // The level key is removed whether or not the id is in the learned list.
            GameEntry.Setting.RemoveSetting(GameFramework.Utility.Text.Format("Setting.Skill{0}Lv", skillId));
            List<int> _skillIds = GetSkillList_Learned();
            int index = _skillIds.IndexOf(skillId);
            // Save runs only inside this branch, so when the id was not listed, the level-key
            // removal waits for a later Save.
            if (index > -1)
            {
                _skillIds.RemoveAt(index);
                string _newSkillIds = Utils.IntList2String(_skillIds, ',');
                GameEntry.Setting.SetString("Setting.SkillLearned", _newSkillIds);
                GameEntry.Setting.Save();
            }
        }
        /// <summary>
        /// 设置技能等级
        /// </summary>
        public static void SetSkillLevel(int skillId, int level)
        {
            List<int> _skillIds = GetSkillList_Learned();
            // The id is appended only once, so repeated level changes do not duplicate it in the
            // learned list.
            if (!_skillIds.Contains(skillId))
            {
                _skillIds.Add(skillId);
                string _newSkillIds = Utils.IntList2String(_skillIds, ',');
                GameEntry.Setting.SetString("Setting.SkillLearned", _newSkillIds);
            }

            GameEntry.Setting.SetInt(GameFramework.Utility.Text.Format("Setting.Skill{0}Lv", skillId), level);
            GameEntry.Setting.Save();

            // Logged on every call, including level changes to a skill that was already learned.
            DataLog.Instance.SkillUnlock(skillId, level);
        }

        /// <summary>
        /// 技能栏位是否解锁了
        /// </summary>
        /// <param name="slotNO">栏位编号，0默认解锁</param>
        public static bool IsUnlockSkillSlot(int slotNO)
        {
            // Slot 0 needs no stored time.
            if (slotNO == 0) return true;

            string _unlockTime = GameEntry.Setting.GetString(GameFramework.Utility.Text.Format("Setting.SkillSlotUnlock{0}", slotNO), "");
            if (string.IsNullOrEmpty(_unlockTime)) return false;

            DateTime _overTime;
            if (DateTime.TryParse(_unlockTime, out _overTime))
            {
                // The stored value is an expiry time, so the slot counts as unlocked only until
                // that time passes. Text that fails to parse counts as locked.
                return _overTime > DateTime.Now;
            }

            return false;
        }

        public static void UnlockSkillSlot(int slotNO)
        {
            // Stores the current time plus 12 hours at minute precision. Calling again restarts
            // the 12 hours from the current time.
            string _unlockTime = DateTime.Now.AddHours(12).ToString("yyyy-MM-dd HH:mm");
            GameEntry.Setting.SetString(GameFramework.Utility.Text.Format("Setting.SkillSlotUnlock{0}", slotNO), _unlockTime);
            GameEntry.Setting.Save();
        }
        #endregion
        #region Register Data

        public static bool IsAppInstall()
        {
            string registerTime = GameEntry.Setting.GetString("Setting.UserRegisterTime", "");
            // Returns true only while no register time has been stored.
            return string.IsNullOrEmpty(registerTime);
        }

        public static DateTime GetRegisterTime()
        {
            string registerTime = GameEntry.Setting.GetString("Setting.UserRegisterTime", "");
            // On the first call, the time is stored and the unrounded DateTime.Now is returned.
            // Later calls parse the stored text, so seconds are dropped: a first call at 10:15:42
            // returns 10:15:42, and later calls return 10:15:00.
            if (registerTime.Length == 0)
            {
                SetRegisterTime();
                return DateTime.Now;
            }
            else
            {
                return Convert.ToDateTime(registerTime);
            }
        }
        public static void SetRegisterTime()
        {
            GameEntry.Setting.SetString("Setting.UserRegisterTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
            GameEntry.Setting.Save();
        }

        public static DateTime? GetLastLoginTime()
        {
            string lastLoginTime = GameEntry.Setting.GetString("Setting.UserLastLoginTime", "");
            if (lastLoginTime.Length == 0)
            {
                // Null means no login time has been recorded yet.
                return null;
            }
            else
            {
                return Convert.ToDateTime(lastLoginTime);
            }
        }
        public static void SetLastLoginTime()
        {
            GameEntry.Setting.SetString("Setting.UserLastLoginTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
            GameEntry.Setting.Save();
        }
        #endregion

        /// <summary>
        /// 清空本次登录期间的游玩数据
        /// </summary>
        public static void ClearLoginPlayData()
        {
            // No Save is called, so the removal persists only with a later Save.
            GameEntry.Setting.RemoveSetting("Setting.UserLoginPlayData_Num");
            GameEntry.Setting.RemoveSetting("Setting.UserLoginPlayData_Time");
        }
        /// <summary>
        /// 读取本次登录期间的游玩数据
        /// </summary>
        public static void GetLoginPlayData(out int playNum, out int playTime)
        {
            // Both values read 0 after ClearLoginPlayData or before the first SaveLoginPlayData.
            playNum = GameEntry.Setting.GetInt("Setting.UserLoginPlayData_Num", 0);
            playTime = GameEntry.Setting.GetInt("Setting.UserLoginPlayData_Time", 0);
        }
        /// <summary>
        /// 累加游玩数据（次数加一，时间累加）
        /// </summary>
        public static void SaveLoginPlayData(int playTime)
        {
            int _userLoginPlayData_Num = GameEntry.Setting.GetInt("Setting.UserLoginPlayData_Num", 0);
            int _userLoginPlayData_Time = GameEntry.Setting.GetInt("Setting.UserLoginPlayData_Time", 0);

            // Each call counts one play and adds its duration, in whatever unit callers pass.
            _userLoginPlayData_Num += 1;
            _userLoginPlayData_Time += playTime;

            GameEntry.Setting.SetInt("Setting.UserLoginPlayData_Num", _userLoginPlayData_Num);
            GameEntry.Setting.SetInt("Setting.UserLoginPlayData_Time", _userLoginPlayData_Time);
            GameEntry.Setting.Save();
        }

        #endregion

        #region 新手引导

        /// <summary>
        /// 获取已经查看的story保存的数量
        /// </summary>
        public static int GetStoryNum()
        {
            // Defaults to 0 stories when unset.
            return GameEntry.Setting.GetInt("Setting.Storys", 0);
        }
        /// <summary>
        /// 设置story的数量
        /// </summary>
        public static void SetStoryNum(int num)
        {
            GameEntry.Setting.SetInt("Setting.Storys", num);
            GameEntry.Setting.Save();
        }

        /// <summary>
        /// 是否进入了新手引导流程
        /// </summary>
        public static bool GetIsGuide()
        {
            return GameEntry.Setting.GetBool("Setting.IsGuide");
        }
        /// <summary>
        /// 设置是否进入新手引导流程
        /// </summary>
        public static void SetIsGuide(bool isGuide)
        {
            GameEntry.Setting.SetBool("Setting.IsGuide", isGuide);
            GameEntry.Setting.Save();
        }

        /// <summary>
        /// 获取引导完成的索引
        /// </summary>
        public static int GetGuideIndex()
        {
            // The guide index starts at 1 when unset.
            return GameEntry.Setting.GetInt("Setting.GuideIndex", 1);
        }
        /// <summary>
        /// 设置引导完成的索引
        /// </summary>
        public static void SetGuideIndex(int index)
        {
            GameEntry.Setting.SetInt("Setting.GuideIndex", index);
            GameEntry.Setting.Save();
        }

        #endregion

        #region 签到
        public static int GetSignIndex()
        {
            // The sign-in index starts at 0 when unset.
            return GameEntry.Setting.GetInt("Setting.SignIndex", 0);
        }
        public static void SetSignIndex(int index)
        {
            GameEntry.Setting.SetInt("Setting.SignIndex", index);
            GameEntry.Setting.Save();
        }

        /// <summary>
        /// 最后签到的时间
        /// </summary>
        public static string GetSignLastDay()
        {
            // The day is stored and returned as plain text, with no parsing.
            return GameEntry.Setting.GetString("Setting.SignLastDay");
        }
        public static void SetSignLastDay(string day)
        {
            GameEntry.Setting.SetString("Setting.SignLastDay", day);
            GameEntry.Setting.Save();
        }

        #endregion
    }//#end SettingUtility
}
