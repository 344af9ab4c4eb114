/*
 * Holds one buff table row, parsed from text by ParseDataRow. After splitting and trimming,
 * columns 0 and 2 are skipped and the Id comes from column 1. Four int amounts follow in columns 3
 * to 6, then the two durations as floats in columns 7 and 8, then a bool in column 9. A buff that
 * lacks an effect still needs a number in that column, since every column here is parsed.
 */
namespace FenriNex
{
    /// <summary>
    /// 增益配置表。
    /// </summary>
    public class DRBuff : UnityGameFramework.Runtime.DataRowBase
    {
        private int m_Id = 0;

        /// <summary>
        /// 获取增益编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 获取护盾值。
        /// </summary>
        public int ShieldVal { get; private set; }

        /// <summary>
        /// 获取恢复生命值。
        /// </summary>
        public int RecoveryHP { get; private set; }

        /// <summary>
        /// 获取反击伤害。
        /// </summary>
        public int FightBack { get; private set; }

        /// <summary>
        /// 获取全屏伤害。
        /// </summary>
        public int FullDamage { get; private set; }

        /// <summary>
        /// 获取持续时间。
        /// </summary>
        public float KeepTime { get; private set; }

        /// <summary>
        /// 获取冰冻时间。
        /// </summary>
        public float FrozenTime { get; private set; }

        /// <summary>
        /// 获取是否无视攻击距离。
        /// </summary>
        public bool AttackNoDistance { get; private set; }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            // The int columns need whole numbers: "0" is accepted, but an empty column throws
            // FormatException.
            ShieldVal = int.Parse(columnStrings[index++]);
            RecoveryHP = int.Parse(columnStrings[index++]);
            FightBack = int.Parse(columnStrings[index++]);
            FullDamage = int.Parse(columnStrings[index++]);
            // The durations use the invariant culture, so "2.5" is two and a half seconds or units
            // on any locale.
            KeepTime = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            FrozenTime = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            // bool.Parse takes "true" or "false" in any case. The row needs 10 columns, and a
            // shorter row throws IndexOutOfRangeException.
            AttackNoDistance = bool.Parse(columnStrings[index++]);
            return true;
        }
    }
}
