/*
 * Holds one enemy table row, parsed from text by ParseDataRow. After splitting and trimming,
 * column 1 gives the Id, and columns 0 and 2 are skipped. AssetName and AnimSkin are text from
 * columns 3 and 4. Seven ints follow in columns 5 to 11, covering HP, direction, fly item, drops
 * and score. The two bools come from columns 12 and 13. The ids stored here are only numbers and
 * are not checked against other tables during parsing.
 */
namespace FenriNex
{
    /// <summary>
    /// 敌人配置表。
    /// </summary>
    public class DREnemy : UnityGameFramework.Runtime.DataRowBase
    {
        private int m_Id = 0;

        /// <summary>
        /// 获取敌人编号。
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
        /// 获取动画皮肤。
        /// </summary>
        public string AnimSkin { get; private set; }

        /// <summary>
        /// 获取生命值。
        /// </summary>
        public int HP { get; private set; }

        /// <summary>
        /// 获取出生方向。
        /// </summary>
        public int BornDir { get; private set; }

        /// <summary>
        /// 获取飞行道具编号。
        /// </summary>
        public int FlyItemId { get; private set; }

        /// <summary>
        /// 获取飞行道具效果。
        /// </summary>
        public int FlyItemEffect { get; private set; }

        /// <summary>
        /// 获取掉落增益编号。
        /// </summary>
        public int FallBuff { get; private set; }

        /// <summary>
        /// 获取掉落武器编号。
        /// </summary>
        public int FallWeapon { get; private set; }

        /// <summary>
        /// 获取击杀得分。
        /// </summary>
        public int KillScore { get; private set; }

        /// <summary>
        /// 获取是否换边。
        /// </summary>
        public bool IsSwitchSide { get; private set; }

        /// <summary>
        /// 获取是否首领。
        /// </summary>
        public bool IsBoss { get; private set; }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            index++;
            // The Id is taken from column 1, not column 0, since column 0 is skipped.
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            AssetName = columnStrings[index++];
            AnimSkin = columnStrings[index++];
            // The seven int columns must all hold whole numbers, even for enemies that drop
            // nothing, or int.Parse throws FormatException.
            HP = int.Parse(columnStrings[index++]);
            BornDir = int.Parse(columnStrings[index++]);
            FlyItemId = int.Parse(columnStrings[index++]);
            FlyItemEffect = int.Parse(columnStrings[index++]);
            FallBuff = int.Parse(columnStrings[index++]);
            FallWeapon = int.Parse(columnStrings[index++]);
            KillScore = int.Parse(columnStrings[index++]);
            // IsSwitchSide and IsBoss each need "true" or "false" in some letter case, and any
            // other text throws.
            IsSwitchSide = bool.Parse(columnStrings[index++]);
            IsBoss = bool.Parse(columnStrings[index++]);
            // A row needs at least 14 columns (0 to 13). Later columns are ignored.
            return true;
        }
    }
}
