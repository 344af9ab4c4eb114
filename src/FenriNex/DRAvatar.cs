/*
 * Holds one avatar table row, parsed from text by ParseDataRow. After splitting and trimming,
 * columns 0 and 2 are skipped and the Id comes from column 1. Name and Skin are kept as text from
 * columns 3 and 4, and the two unlock values are parsed as ints from columns 5 and 6.
 */
namespace FenriNex
{
    /// <summary>
    /// 角色形象配置表。
    /// </summary>
    public class DRAvatar : UnityGameFramework.Runtime.DataRowBase
    {
        private int m_Id = 0;

        /// <summary>
        /// 获取形象编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 获取形象名称。
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 获取皮肤名称。
        /// </summary>
        public string Skin { get; private set; }

        /// <summary>
        /// 获取解锁类型。
        /// </summary>
        public int UnlockType { get; private set; }

        /// <summary>
        /// 获取解锁条件值。
        /// </summary>
        public int UnlockVal { get; private set; }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            // Only columns 1 and 3 to 6 are read, so a row needs at least 7 columns.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            Name = columnStrings[index++];
            Skin = columnStrings[index++];
            // An empty or non-numeric unlock column throws FormatException, so unused values still
            // need a number.
            UnlockType = int.Parse(columnStrings[index++]);
            UnlockVal = int.Parse(columnStrings[index++]);
            return true;
        }
    }
}
