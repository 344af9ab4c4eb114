/*
 * Holds one row of the attack effect animation table, filled by ParseDataRow from a line of text.
 * The row is split with DataTableExtension's separators and each column is trimmed. Column 0 and
 * column 2 are skipped, and the Id is read from column 1. Properties are then filled from column 3
 * onward in declaration order. Every setter is private, so parsing is the only way values change.
 */
namespace FenriNex
{
    /// <summary>
    /// 攻击特效动画配置表。
    /// </summary>
    public class DRAttackEffectAnim : UnityGameFramework.Runtime.DataRowBase
    {
        /// <summary>
        /// This field stays 0 until ParseDataRow has run on the row.
        /// </summary>
        private int m_Id = 0;

        /// <summary>
        /// 获取攻击特效编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 获取特效类型。
        /// </summary>
        public string EftType { get; private set; }

        /// <summary>
        /// 获取资源名称。
        /// </summary>
        public string AssetName { get; private set; }

        /// <summary>
        /// 获取动画名称。
        /// </summary>
        public string AnimName { get; private set; }

        /// <summary>
        /// 获取玩家触发权重。
        /// </summary>
        public int PlayerGailv { get; private set; }

        /// <summary>
        /// 获取敌人触发权重。
        /// </summary>
        public int EmyGailv { get; private set; }

        /// <summary>
        /// 获取横向偏移。
        /// </summary>
        public float OffsetX { get; private set; }

        /// <summary>
        /// 获取纵向偏移。
        /// </summary>
        public float OffsetY { get; private set; }

        /// <summary>
        /// 获取缩放。
        /// </summary>
        public float Scale { get; private set; }

        /// <summary>
        /// 获取是否循环。
        /// </summary>
        public bool IsLoop { get; private set; }

        /// <summary>
        /// 获取是否全屏。
        /// </summary>
        public bool IsFullScreen { get; private set; }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                // Each column is trimmed before parsing, so the parsers below see no surrounding
                // trim characters.
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            // The index starts past column 0, which is never read.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            // Column 2 is skipped as well, so the data fields begin at column 3.
            index++;
            EftType = columnStrings[index++];
            AssetName = columnStrings[index++];
            AnimName = columnStrings[index++];
            // PlayerGailv and EmyGailv are ints read from columns 6 and 7. Text that is not a
            // whole number, such as "0.5", throws FormatException.
            PlayerGailv = int.Parse(columnStrings[index++]);
            EmyGailv = int.Parse(columnStrings[index++]);
            // With the invariant culture, "0.5" means one half on any locale. The three floats
            // come from columns 8 to 10.
            OffsetX = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            OffsetY = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            Scale = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            // bool.Parse accepts "true" or "false" in any letter case. Text such as "1" or an
            // empty column throws.
            IsLoop = bool.Parse(columnStrings[index++]);
            IsFullScreen = bool.Parse(columnStrings[index++]);
            // A row needs at least 13 columns (0 to 12), and fewer throw IndexOutOfRangeException.
            // Extra columns are ignored, and every failure throws, so false is never returned.
            return true;
        }
    }
}
