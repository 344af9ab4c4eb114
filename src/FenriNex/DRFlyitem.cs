/*
 * Holds one fly item table row, parsed from text by ParseDataRow. After splitting and trimming,
 * columns 0 and 2 are skipped and column 1 gives the Id. AssetName, AnimName and UseRange are kept
 * as text from columns 3 to 5. The speed and two offsets are floats from columns 6 to 8, and
 * ToUserWeapon is an int from column 9.
 */
namespace FenriNex
{
    /// <summary>
    /// 飞行道具配置表。
    /// </summary>
    public class DRFlyitem : UnityGameFramework.Runtime.DataRowBase
    {
        private int m_Id = 0;

        /// <summary>
        /// 获取飞行道具编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 获取资源名称。
        /// </summary>
        public string AssetName { get; private set; }

        /// <summary>
        /// 获取动画名称。
        /// </summary>
        public string AnimName { get; private set; }

        /// <summary>
        /// 获取作用范围。
        /// </summary>
        public string UseRange { get; private set; }

        /// <summary>
        /// 获取飞行速度。
        /// </summary>
        public float FlySpeed { get; private set; }

        /// <summary>
        /// 获取发射点横向偏移。
        /// </summary>
        public float OffsetX { get; private set; }

        /// <summary>
        /// 获取发射点纵向偏移。
        /// </summary>
        public float OffsetY { get; private set; }

        /// <summary>
        /// 获取拾取后获得的武器编号。
        /// </summary>
        public int ToUserWeapon { get; private set; }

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
            AssetName = columnStrings[index++];
            AnimName = columnStrings[index++];
            // UseRange stays raw text and is not interpreted while parsing.
            UseRange = columnStrings[index++];
            // The invariant culture makes "-0.25" parse as minus one quarter on any locale. A
            // comma decimal such as "0,25" throws FormatException.
            FlySpeed = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            OffsetX = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            OffsetY = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            // The row needs 10 columns. A shorter one throws IndexOutOfRangeException before the
            // method can return.
            ToUserWeapon = int.Parse(columnStrings[index++]);
            return true;
        }
    }
}
