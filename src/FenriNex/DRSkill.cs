/*
 * Holds one skill table row, parsed from text by ParseDataRow. After splitting and trimming,
 * columns 0 and 2 are skipped and column 1 gives the Id. Eight text columns, 3 to 10, are stored
 * as they are. Four ints follow in columns 11 to 14, and four floats in columns 15 to 18. Compound
 * values such as FightEffectList and LvUpEftVal stay unsplit strings, and their inner parts are
 * only checked where they are later read.
 */
namespace FenriNex
{
    /// <summary>
    /// 技能配置表。
    /// </summary>
    public class DRSkill : UnityGameFramework.Runtime.DataRowBase
    {
        /// <summary>
        /// This field stays 0 until ParseDataRow assigns it from column 1.
        /// </summary>
        private int m_Id = 0;

        /// <summary>
        /// 获取技能编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 获取技能名称。
        /// </summary>
        public string SkillName { get; private set; }

        /// <summary>
        /// 获取触发条件。
        /// </summary>
        public string Condition { get; private set; }

        /// <summary>
        /// 获取作用范围。
        /// </summary>
        public string UseRange { get; private set; }

        /// <summary>
        /// 获取战斗效果列表（id,val#...）。
        /// </summary>
        public string FightEffectList { get; private set; }

        /// <summary>
        /// 获取升级效果类型。
        /// </summary>
        public string LvUpEftType { get; private set; }

        /// <summary>
        /// 获取升级效果值（v,v）。
        /// </summary>
        public string LvUpEftVal { get; private set; }

        /// <summary>
        /// 获取特效资源名称。
        /// </summary>
        public string AssetName { get; private set; }

        /// <summary>
        /// 获取玩家动作名称。
        /// </summary>
        public string PlayerAnim { get; private set; }

        /// <summary>
        /// 获取技能类型。
        /// </summary>
        public int SkillType { get; private set; }

        /// <summary>
        /// 获取使用次数。
        /// </summary>
        public int UseCount { get; private set; }

        /// <summary>
        /// 获取特效显示方式。
        /// </summary>
        public int EffectAnimShow { get; private set; }

        /// <summary>
        /// 获取特效声音编号。
        /// </summary>
        public int EffectSound { get; private set; }

        /// <summary>
        /// 获取初始概率。
        /// </summary>
        public float InitGailv { get; private set; }

        /// <summary>
        /// 获取持续时间。
        /// </summary>
        public float KeepTime { get; private set; }

        /// <summary>
        /// 获取播放暂停时间。
        /// </summary>
        public float PlayingPauseTime { get; private set; }

        /// <summary>
        /// 获取特效开始等待时间。
        /// </summary>
        public float EffectStartWait { get; private set; }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            // Column 0 is passed over, the Id is read from column 1, and column 2 is skipped next.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            // Each read advances index by one, so the assignment order fixes the column layout.
            // Swapping two lines swaps which columns fill those properties.
            SkillName = columnStrings[index++];
            Condition = columnStrings[index++];
            UseRange = columnStrings[index++];
            // This value is kept unsplit, so its inner separators never reach the
            // DataTableExtension split above. If they were the same characters, the row would have
            // broken into extra columns.
            FightEffectList = columnStrings[index++];
            LvUpEftType = columnStrings[index++];
            LvUpEftVal = columnStrings[index++];
            AssetName = columnStrings[index++];
            PlayerAnim = columnStrings[index++];
            // The ints come from columns 11 to 14. An empty column, even for an unused value,
            // throws FormatException.
            SkillType = int.Parse(columnStrings[index++]);
            UseCount = int.Parse(columnStrings[index++]);
            EffectAnimShow = int.Parse(columnStrings[index++]);
            EffectSound = int.Parse(columnStrings[index++]);
            // The four floats come from columns 15 to 18 and use the invariant culture, so "0.75"
            // is three quarters on any locale.
            InitGailv = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            KeepTime = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            PlayingPauseTime = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            EffectStartWait = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            // A skill row needs at least 19 columns (0 to 18), and a shorter row throws
            // IndexOutOfRangeException. The method never returns false.
            return true;
        }
    }
}
