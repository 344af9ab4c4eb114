/*
 * Row type for the UI form table, filled from either a tab-separated text row or a binary row.
 * Both parsers set the same six values and then call GeneratePropertyArray, which has nothing to
 * build here.
 */
namespace FenriNex
{
    /// <summary>
    /// UI界面配置表。
    /// </summary>
    public class DRUIForm : UnityGameFramework.Runtime.DataRowBase
    {
        /// <summary>
        /// Stays 0 until a parse call sets it.
        /// </summary>
        private int m_Id = 0;

        /// <summary>
        /// 获取UI界面编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 获取界面资源名称。
        /// </summary>
        public string AssetName
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取界面组名称。
        /// </summary>
        public string UIGroupName
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取是否允许多个界面实例。
        /// </summary>
        public bool AllowMultiInstance
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取是否暂停被其覆盖的界面。
        /// </summary>
        public bool PauseCoveredUIForm
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取用于日志的界面名。
        /// </summary>
        public string AutoLogPageName
        {
            get;
            private set;
        }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                // Quote characters are stripped from both ends of each cell before it is parsed.
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            // Text columns 0 and 2 are skipped, column 1 is the id, and columns 3 to 7 hold the
            // asset name, group name, the two flags and the log page name, so a row needs at least
            // eight columns or indexing throws.
            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            AssetName = columnStrings[index++];
            UIGroupName = columnStrings[index++];
            // bool.Parse accepts True or False in any letter case and throws on anything else,
            // such as 1.
            AllowMultiInstance = bool.Parse(columnStrings[index++]);
            PauseCoveredUIForm = bool.Parse(columnStrings[index++]);
            AutoLogPageName = columnStrings[index++];

            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            // The stream is read-only over the given slice, so reads stay within startIndex and
            // length.
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(memoryStream, System.Text.Encoding.UTF8))
                {
                    // The binary form has no skipped columns; fields come in the same order, with
                    // ints as 7-bit encoded values and strings length-prefixed in UTF-8.
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    AssetName = binaryReader.ReadString();
                    UIGroupName = binaryReader.ReadString();
                    AllowMultiInstance = binaryReader.ReadBoolean();
                    PauseCoveredUIForm = binaryReader.ReadBoolean();
                    AutoLogPageName = binaryReader.ReadString();
                }
            }

            GeneratePropertyArray();
            return true;
        }

        private void GeneratePropertyArray()
        {

        }
    }
}
