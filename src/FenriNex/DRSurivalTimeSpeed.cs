/*
 * Parses one survival time-segment row into an Id and four floats: a start and end time, and a
 * start and end factor.
 */
namespace FenriNex
{
    /// <summary>
    /// 生存模式时间段速度配置表。
    /// </summary>
    public class DRSurivalTimeSpeed : UnityGameFramework.Runtime.DataRowBase
    {
        private int m_Id = 0;

        /// <summary>
        /// 获取时间段编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 获取开始时间。
        /// </summary>
        public float StartTime { get; private set; }

        /// <summary>
        /// 获取结束时间。
        /// </summary>
        public float EndTime { get; private set; }

        /// <summary>
        /// 获取开始系数。
        /// </summary>
        public float StartXishu { get; private set; }

        /// <summary>
        /// 获取结束系数。
        /// </summary>
        public float EndXishu { get; private set; }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            // Columns 0 and 2 are skipped, so Id is column 1 and the four floats are columns 3 to
            // 6. A row with fewer than seven columns throws.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            // The invariant culture makes the dot the decimal separator whatever the device
            // locale, so a value such as 1.5 parses the same on every device instead of failing or
            // being read differently where a comma is the separator.
            StartTime = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            EndTime = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            StartXishu = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            EndXishu = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            return true;
        }
    }
}
