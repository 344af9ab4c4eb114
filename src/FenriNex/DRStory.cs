/*
 * Parses one dialogue-table row of text into typed fields. Each row becomes one instance, and
 * ParseDataRow is the only place its values are set.
 */
namespace FenriNex
{
    /// <summary>
    /// 剧情对话配置表。
    /// </summary>
    public class DRStory : UnityGameFramework.Runtime.DataRowBase
    {
        private int m_Id = 0;

        /// <summary>
        /// 获取对话编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 获取关卡编号。
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// 获取头像位置。
        /// </summary>
        public int HeadDir { get; private set; }

        /// <summary>
        /// 获取对话内容。
        /// </summary>
        public string Content { get; private set; }

        /// <summary>
        /// 获取说话人名称。
        /// </summary>
        public string NickName { get; private set; }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            // Every column is trimmed before parsing, so padding around a value never reaches
            // int.Parse or the stored strings.
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            // Columns 0 and 2 are skipped. Counting from 0, Id comes from column 1 and Level,
            // HeadDir, Content and NickName from columns 3 to 6, so a row needs at least seven
            // columns or indexing throws.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            Level = int.Parse(columnStrings[index++]);
            HeadDir = int.Parse(columnStrings[index++]);
            Content = columnStrings[index++];
            NickName = columnStrings[index++];
            return true;
        }
    }
}
