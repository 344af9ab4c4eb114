/*
 * Holds one battle level row, one row per level and round pairing, parsed from text by
 * ParseDataRow. After splitting and trimming, column 1 gives the Id, and columns 3 to 6 are parsed
 * as ints for LevelId, Round, MapId and MaxRound. Column 7 is kept as raw EnemyBorn text. Columns
 * 0 and 2 are skipped.
 */
namespace FenriNex
{
    /// <summary>
    /// 关卡波次配置表。
    /// </summary>
    public class DRBattleLevel : UnityGameFramework.Runtime.DataRowBase
    {
        private int m_Id = 0;

        /// <summary>
        /// 获取关卡波次编号。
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
        public int LevelId { get; private set; }

        /// <summary>
        /// 获取波次。
        /// </summary>
        public int Round { get; private set; }

        /// <summary>
        /// 获取地图编号。
        /// </summary>
        public int MapId { get; private set; }

        /// <summary>
        /// 获取最大波次。
        /// </summary>
        public int MaxRound { get; private set; }

        /// <summary>
        /// 获取敌人出生配置（t@id,id#...）。
        /// </summary>
        public string EnemyBorn { get; private set; }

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
            // These four ints need columns 3 to 6 to hold whole numbers, or int.Parse throws
            // FormatException.
            LevelId = int.Parse(columnStrings[index++]);
            Round = int.Parse(columnStrings[index++]);
            MapId = int.Parse(columnStrings[index++]);
            MaxRound = int.Parse(columnStrings[index++]);
            // EnemyBorn is stored unsplit. Its nested parts are not checked here, so a malformed
            // value only fails where it is later read. A row needs 8 columns.
            EnemyBorn = columnStrings[index++];
            return true;
        }
    }
}
