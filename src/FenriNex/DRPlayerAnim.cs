/*
 * Holds one player action table row, parsed from text by ParseDataRow. After splitting and
 * trimming, columns 0 and 2 are skipped and column 1 gives the Id. AssetName and AnimType are text
 * from columns 3 and 4. Weapon, AnimNO and PlaySound are ints from columns 5 to 7, and UseGailv is
 * a float from column 8. Nothing but ParseDataRow sets these values, since the setters are
 * private.
 */
namespace FenriNex
{
    /// <summary>
    /// 角色动作配置表。
    /// </summary>
    public class DRPlayerAnim : UnityGameFramework.Runtime.DataRowBase
    {
        private int m_Id = 0;

        /// <summary>
        /// 获取动作编号。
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
        /// 获取动作类型。
        /// </summary>
        public string AnimType { get; private set; }

        /// <summary>
        /// 获取武器编号。
        /// </summary>
        public int Weapon { get; private set; }

        /// <summary>
        /// 获取动作序号。
        /// </summary>
        public int AnimNO { get; private set; }

        /// <summary>
        /// 获取播放声音编号。
        /// </summary>
        public int PlaySound { get; private set; }

        /// <summary>
        /// 获取使用权重。
        /// </summary>
        public float UseGailv { get; private set; }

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
            AnimType = columnStrings[index++];
            // These three columns must be whole numbers, so "1.0" throws FormatException even
            // though it is numerically whole.
            Weapon = int.Parse(columnStrings[index++]);
            AnimNO = int.Parse(columnStrings[index++]);
            PlaySound = int.Parse(columnStrings[index++]);
            // UseGailv is parsed as a float with the invariant culture, so "0.3" is read with a
            // dot on any locale. A row needs 9 columns.
            UseGailv = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            return true;
        }
    }
}
