using System.IO;

namespace FenriNex
{
    /// <summary>
    /// BinaryReader 扩展。
    /// </summary>
    public static class BinaryReaderExtension
    {
        /// <summary>
        /// 读取 7 位压缩编码的 32 位整数。
        /// </summary>
        public static int Read7BitEncodedInt32(this BinaryReader binaryReader)
        {
            return binaryReader.Read7BitEncodedInt();
        }
    }
}
