/*
 * Row type for the weapon table, parsed from a tab-separated text row or a binary row into scalar
 * fields. After either parse, GeneratePropertyArray packs Flag1 into a one-entry array and
 * FlyitemId1 and FlyitemId2 into a two-entry array. The Get methods search these arrays by 1-based
 * key or read them by 0-based index. The arrays are null until a parse has run, so the count and
 * lookup members need a parsed row.
 */
using System;
using System.Collections.Generic;

namespace FenriNex
{
    /// <summary>
    /// 武器配置表。
    /// </summary>
    public class DRWeapon : UnityGameFramework.Runtime.DataRowBase
    {
        private int m_Id = 0;
        /// <summary>
        /// Key-to-value pairs let lookups work by both 1-based key and 0-based index; each parse
        /// rebuilds them.
        /// </summary>
        private KeyValuePair<int, string>[] m_Flag = null;
        private KeyValuePair<int, int>[] m_FlyitemId = null;

        /// <summary>
        /// 获取武器id。
        /// </summary>
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        public int WeaponType
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取总使用次数。
        /// </summary>
        public int UseCount
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取使用范围。
        /// </summary>
        public string UseRange
        {
            get;
            private set;
        }

        public int AddDamageVal
        {
            get;
            private set;
        }

        public float AddDistanceAtk
        {
            get;
            private set;
        }

        public int FallGailv
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取说明弹出气泡。
        /// </summary>
        public string Flag1
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取互动1资源id。
        /// </summary>
        public int FlyitemId1
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取互动2资源id。
        /// </summary>
        public int FlyitemId2
        {
            get;
            private set;
        }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                // Surrounding quote characters are trimmed from each cell, so a quoted string
                // column yields its bare text.
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            // Text columns 0 and 2 are skipped and column 1 is the id. Then come weapon type (3),
            // use count (4), use range (5), damage add (6), distance add (7), FallGailv (8), Flag1
            // (9), and the two FlyitemId values (10 and 11). A row with fewer than twelve columns
            // throws.
            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            WeaponType = int.Parse(columnStrings[index++]);
            UseCount = int.Parse(columnStrings[index++]);
            UseRange = columnStrings[index++];
            AddDamageVal = int.Parse(columnStrings[index++]);
            // The float is read with the invariant culture, so a period is the decimal separator
            // on every device locale.
            AddDistanceAtk = float.Parse(columnStrings[index++], System.Globalization.CultureInfo.InvariantCulture);
            FallGailv = int.Parse(columnStrings[index++]);
            Flag1 = columnStrings[index++];
            FlyitemId1 = int.Parse(columnStrings[index++]);
            FlyitemId2 = int.Parse(columnStrings[index++]);

            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(memoryStream, System.Text.Encoding.UTF8))
                {
                    // Binary fields come in the same order as the text columns without the skipped
                    // ones; ints are 7-bit encoded and the distance is a 4-byte float.
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    WeaponType = binaryReader.Read7BitEncodedInt32();
                    UseCount = binaryReader.Read7BitEncodedInt32();
                    UseRange = binaryReader.ReadString();
                    AddDamageVal = binaryReader.Read7BitEncodedInt32();
                    AddDistanceAtk = binaryReader.ReadSingle();
                    FallGailv = binaryReader.Read7BitEncodedInt32();
                    Flag1 = binaryReader.ReadString();
                    FlyitemId1 = binaryReader.Read7BitEncodedInt32();
                    FlyitemId2 = binaryReader.Read7BitEncodedInt32();
                }
            }

            // This must run after the fields are set, because it copies their current values into
            // the keyed arrays.
            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// 获取说明弹出气泡数量。
        /// </summary>
        public int FlagCount
        {
            get
            {
                // This is 1 after a parse, since only Flag1 is packed.
                return m_Flag.Length;
            }
        }

        /// <summary>
        /// 获取说明弹出气泡。
        /// </summary>
        /// <param name="id">说明弹出气泡的编号。</param>
        /// <returns>说明弹出气泡。</returns>
        public string GetFlag(int id)
        {
            // A linear search by key; the only key is 1, so any other id throws a
            // GameFrameworkException.
            foreach (KeyValuePair<int, string> i in m_Flag)
            {
                if (i.Key == id)
                {
                    return i.Value;
                }
            }

            throw new GameFramework.GameFrameworkException(GameFramework.Utility.Text.Format("GetFlag with invalid id '{0}'.", id.ToString()));
        }

        /// <summary>
        /// 获取说明弹出气泡。
        /// </summary>
        /// <param name="index">说明弹出气泡的索引。</param>
        /// <returns>说明弹出气泡。</returns>
        public string GetFlagAt(int index)
        {
            // The index is 0-based, so GetFlagAt(0) returns Flag1 and GetFlagAt(1) throws.
            if (index < 0 || index >= m_Flag.Length)
            {
                throw new GameFramework.GameFrameworkException(GameFramework.Utility.Text.Format("GetFlagAt with invalid index '{0}'.", index.ToString()));
            }

            return m_Flag[index].Value;
        }

        /// <summary>
        /// 获取互动资源数量。
        /// </summary>
        public int FlyitemIdCount
        {
            get
            {
                return m_FlyitemId.Length;
            }
        }

        /// <summary>
        /// 获取互动资源。
        /// </summary>
        /// <param name="id">互动资源的编号。</param>
        /// <returns>互动资源。</returns>
        public int GetFlyitemId(int id)
        {
            // Keys are 1 and 2: GetFlyitemId(2) returns FlyitemId2, while the index form needs
            // GetFlyitemIdAt(1) for the same value, and other keys throw.
            foreach (KeyValuePair<int, int> i in m_FlyitemId)
            {
                if (i.Key == id)
                {
                    return i.Value;
                }
            }

            throw new GameFramework.GameFrameworkException(GameFramework.Utility.Text.Format("GetFlyitemId with invalid id '{0}'.", id.ToString()));
        }

        /// <summary>
        /// 获取互动资源。
        /// </summary>
        /// <param name="index">互动资源的索引。</param>
        /// <returns>互动资源。</returns>
        public int GetFlyitemIdAt(int index)
        {
            // After a parse, the valid indexes are 0 and 1.
            if (index < 0 || index >= m_FlyitemId.Length)
            {
                throw new GameFramework.GameFrameworkException(GameFramework.Utility.Text.Format("GetFlyitemIdAt with invalid index '{0}'.", index.ToString()));
            }

            return m_FlyitemId[index].Value;
        }

        /// <summary>
        /// Every parse replaces the arrays rather than updating them, so a reparsed row drops its
        /// old values.
        /// </summary>
        private void GeneratePropertyArray()
        {
            m_Flag = new KeyValuePair<int, string>[]
            {
                new KeyValuePair<int, string>(1, Flag1)
            };

            m_FlyitemId = new KeyValuePair<int, int>[]
            {
                new KeyValuePair<int, int>(1, FlyitemId1),
                new KeyValuePair<int, int>(2, FlyitemId2)
            };
        }
    }
}
