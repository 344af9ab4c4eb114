/*
 * Extension helpers on the framework's DataTableComponent. LoadDataTable maps a table name to a DR
 * row class in this namespace and starts reading its asset. A set of parsers turns comma-separated
 * cell text into Unity value types, and query methods fetch config rows by id or by predicate. The
 * tab and quote arrays here are the split and trim characters the row classes use in their text
 * parsers, so text tables must be tab-separated, with optional quotes around cells.
 * RandomSurivalEmyGroupCfg picks one enemy group by weight.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    public static class DataTableExtension
    {
        /// <summary>
        /// Table "Weapon" resolves to class FenriNex.DRWeapon, so every row class must be in this
        /// namespace and carry the DR prefix.
        /// </summary>
        private const string DataRowClassPrefixName = "FenriNex.DR";

        internal static readonly char[] DataSplitSeparators = new char[] { '\t' };
        internal static readonly char[] DataTrimSeparators = new char[] { '\"' };

        /// <summary>
        /// 加载数据表。
        /// </summary>
        /// <param name="dataTableComponent">数据表组件。</param>
        /// <param name="dataTableName">数据表名称。</param>
        /// <param name="dataTableAssetName">数据表资源名称。</param>
        /// <param name="userData">用户自定义数据。</param>
        public static void LoadDataTable(this DataTableComponent dataTableComponent, string dataTableName,
            string dataTableAssetName, object userData)
        {
            // A null or empty name is rejected with a warning and nothing is created.
            if (string.IsNullOrEmpty(dataTableName))
            {
                Log.Warning("Data table name is invalid.");
                return;
            }

            // A name is the row class suffix plus an optional '_'-separated table name:
            // 'UIForm_Main' loads class FenriNex.DRUIForm as a table named Main, while a name with
            // two underscores is rejected.
            string[] splitNames = dataTableName.Split('_');
            if (splitNames.Length > 2)
            {
                Log.Warning("Data table name is invalid.");
                return;
            }

            string dataRowClassName = DataRowClassPrefixName + splitNames[0];
            // Type.GetType with a namespace-qualified name and no assembly name searches only the
            // calling assembly and the core library, so the row class must live in this assembly.
            Type dataRowType = Type.GetType(dataRowClassName);
            if (dataRowType == null)
            {
                Log.Warning("Can not get data row type with class name '{0}'.", dataRowClassName);
                return;
            }

            string name = splitNames.Length > 1 ? splitNames[1] : null;

            // The table is created before its data is read; ReadData loads the named asset at the
            // DataTableAsset priority and passes userData along.
            var dataTable = dataTableComponent.CreateDataTable(dataRowType, name);
            dataTable.ReadData(dataTableAssetName, Constant.AssetPriority.DataTableAsset, userData);
        }

        /// <summary>
        /// 将字符串解析为 Color32。
        /// </summary>
        /// <param name="value">要解析的字符串。</param>
        /// <returns>解析后的 Color32。</returns>
        public static Color32 ParseColor32(string value)
        {
            // Expects four comma-separated integers from 0 to 255, such as '255,128,0,255'.
            // byte.Parse throws on values outside that range, fewer parts throw on indexing, and
            // extra parts are ignored.
            string[] splitValues = value.Split(',');
            return new Color32(byte.Parse(splitValues[0]), byte.Parse(splitValues[1]), byte.Parse(splitValues[2]), byte.Parse(splitValues[3]));
        }

        /// <summary>
        /// 将字符串解析为 Color。
        /// </summary>
        /// <param name="value">要解析的字符串。</param>
        /// <returns>解析后的 Color。</returns>
        public static Color ParseColor(string value)
        {
            // Expects four floats, such as '1,0.5,0,1', parsed with the invariant culture so the
            // decimal point is a period on any locale; the float parsers below follow the same
            // rules.
            string[] splitValues = value.Split(',');
            return new Color(float.Parse(splitValues[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[3], System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 将字符串解析为 Quaternion。
        /// </summary>
        /// <param name="value">要解析的字符串。</param>
        /// <returns>解析后的 Quaternion。</returns>
        public static Quaternion ParseQuaternion(string value)
        {
            string[] splitValues = value.Split(',');
            return new Quaternion(float.Parse(splitValues[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[3], System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 将字符串解析为 Rect。
        /// </summary>
        /// <param name="value">要解析的字符串。</param>
        /// <returns>解析后的 Rect。</returns>
        public static Rect ParseRect(string value)
        {
            // The parts are x, y, width and height, in that order.
            string[] splitValues = value.Split(',');
            return new Rect(float.Parse(splitValues[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[3], System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 将字符串解析为 Vector2。
        /// </summary>
        /// <param name="value">要解析的字符串。</param>
        /// <returns>解析后的 Vector2。</returns>
        public static Vector2 ParseVector2(string value)
        {
            // Takes the first two parts; ParseVector3 takes three and ParseVector4 takes four.
            string[] splitValues = value.Split(',');
            return new Vector2(float.Parse(splitValues[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[1], System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 将字符串解析为 Vector3。
        /// </summary>
        /// <param name="value">要解析的字符串。</param>
        /// <returns>解析后的 Vector3。</returns>
        public static Vector3 ParseVector3(string value)
        {
            string[] splitValues = value.Split(',');
            return new Vector3(float.Parse(splitValues[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[2], System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 将字符串解析为 Vector4。
        /// </summary>
        /// <param name="value">要解析的字符串。</param>
        /// <returns>解析后的 Vector4。</returns>
        public static Vector4 ParseVector4(string value)
        {
            string[] splitValues = value.Split(',');
            return new Vector4(float.Parse(splitValues[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(splitValues[3], System.Globalization.CultureInfo.InvariantCulture));
        }

        #region 配置查询

        public static DRBattleLevel GetBattleLevelCfg(this DataTableComponent dataTableComponent, int level, int round)
        {
            // Finds the row by a predicate over LevelId and Round rather than by row id, so the
            // lookup goes through the table's rows.
            return dataTableComponent.GetDataTable<DRBattleLevel>().GetDataRow(a =>
           {
               return a.LevelId == level && a.Round == round;
           });
        }

        public static DRWeapon GetWeaponCfg(this DataTableComponent dataTableComponent, int weaponId)
        {
            // Id lookups like this one use the row's Id, which for DRWeapon comes from column 1 of
            // the text row.
            return dataTableComponent.GetDataTable<DRWeapon>().GetDataRow(weaponId);
        }

        public static DRStory[] GetStoryCfg(this DataTableComponent dataTableComponent, int level)
        {
            // Unlike the single-row lookups, this returns every story row for the level as an
            // array.
            return dataTableComponent.GetDataTable<DRStory>().GetDataRows(a => a.Level == level);
        }

        public static DRBuff GetBuffCfg(this DataTableComponent dataTableComponent, int buffId)
        {
            return dataTableComponent.GetDataTable<DRBuff>().GetDataRow(buffId);
        }

        public static DREnemy GetEnemyCfg(this DataTableComponent dataTableComponent, int enemyId)
        {
            return dataTableComponent.GetDataTable<DREnemy>().GetDataRow(enemyId);
        }

        public static DRFlyitem GetFlyItemCfg(this DataTableComponent dataTableComponent, int flyItemId)
        {
            return dataTableComponent.GetDataTable<DRFlyitem>().GetDataRow(flyItemId);
        }

        public static DRSkill GetSkillCfg(this DataTableComponent dataTableComponent, int id)
        {
            return dataTableComponent.GetDataTable<DRSkill>().GetDataRow(id);
        }

        public static DRAttackEffectAnim GetAttackEffectAnimCfg(this DataTableComponent dataTableComponent, string eftType)
        {
            // Matches the EftType string with ordinal equality, so the case must match exactly.
            return dataTableComponent.GetDataTable<DRAttackEffectAnim>().GetDataRow(a => a.EftType == eftType);
        }

        public static DRAvatar GetAvatarCfg(this DataTableComponent dataTableComponent, int id)
        {
            return dataTableComponent.GetDataTable<DRAvatar>().GetDataRow(id);
        }


        // 获取生存模式时间段配置
        public static DRSurivalTimeSpeed GetSurivalTimeSpeedCfg(this DataTableComponent dataTableComponent, float timeSecondNow)
        {
            // Time ranges are half-open: with rows for 0–60 and 60–120, second 60 picks the second
            // row, and a time outside every range matches no row.
            return dataTableComponent.GetDataTable<DRSurivalTimeSpeed>().GetDataRow(a => a.StartTime <= timeSecondNow && a.EndTime > timeSecondNow);
        }

        // 按概率随机一组敌人
        public static DRSurivalEmyGroup RandomSurivalEmyGroupCfg(this DataTableComponent dataTableComponent)
        {
            var arr = dataTableComponent.GetDataTable<DRSurivalEmyGroup>().GetAllDataRows();
            // The total of all GailvWeight values; for example, weights 3 and 1 give 4.
            int weights = 0;
            foreach(var a in arr)
            {
                weights += a.GailvWeight;
            }

            // Random.Range with int arguments excludes the maximum, so in that example rnd is 0 to
            // 3: 0, 1 or 2 selects the first group and 3 selects the second.
            int rnd = UnityEngine.Random.Range(0, weights);
            foreach (var a in arr)
            {
                if (rnd < a.GailvWeight)
                {
                    return a;
                }
                // Subtracting each skipped weight walks rnd along the cumulative ranges, so a
                // group with weight 0 is never chosen.
                rnd -= a.GailvWeight;
            }


            // Reached when the table is empty or every weight is 0, since rnd is then 0 and no 0 <
            // weight test passes.
            return null;
        }
        #endregion
    }
}
