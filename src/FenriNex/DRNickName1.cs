/*
 * Holds one nickname table row: an Id from column 1 and TextContent from column 3. Columns 0 and 2
 * are skipped. DRNickName2 and DRNickName3 inherit this parsing unchanged, so all three tables
 * share this column layout.
 */
namespace FenriNex
{
    /// <summary>
    /// 昵称第1段配置表。
    /// </summary>
    public class DRNickName1 : UnityGameFramework.Runtime.DataRowBase
    {
        private int m_Id = 0;

        /// <summary>
        /// 获取昵称编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 获取昵称文字。
        /// </summary>
        public string TextContent { get; private set; }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            index++;
            // A non-numeric Id column throws FormatException, so the text column is never reached.
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            // The text is kept as trimmed. An empty column yields an empty string, not an error. A
            // row needs 4 columns.
            TextContent = columnStrings[index++];
            return true;
        }
    }
}
