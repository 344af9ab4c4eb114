/*
 * Parses one survival enemy-group row into an Id, a raw enemy-list string and an integer weight.
 * The list is stored unsplit.
 */
namespace FenriNex
{
    /// <summary>
    /// 生存模式敌人组配置表。
    /// </summary>
    public class DRSurivalEmyGroup : UnityGameFramework.Runtime.DataRowBase
    {
        private int m_Id = 0;

        /// <summary>
        /// 获取敌人组编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 获取敌人编号列表（id,id）。
        /// </summary>
        public string Enemys { get; private set; }

        /// <summary>
        /// 获取随机权重。
        /// </summary>
        public int GailvWeight { get; private set; }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            // Columns 0 and 2 are skipped, so Id comes from column 1, Enemys from column 3 and
            // GailvWeight from column 4. A non-numeric Id or weight makes int.Parse throw.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            Enemys = columnStrings[index++];
            GailvWeight = int.Parse(columnStrings[index++]);
            return true;
        }
    }
}
