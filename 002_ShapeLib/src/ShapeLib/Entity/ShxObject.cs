namespace ShapeLib.Entity
{

    /// <summary>
    /// The Object of Shx
    /// </summary>
    public class ShxObject
    {
        /// <summary>
        /// Gets or Set offset
        /// </summary>
        public int Offset { get; set; }
        /// <summary>
        /// Gets or Set ContentLength
        /// </summary>
        public int ContentsLength { get; set; }

        /// <summary>
        /// Convert to SHX bytes
        /// </summary>
        /// <returns>shx型のbyte</returns>
        public byte[] ToBytes()
        {
            var result = new byte[8];
            var position = 0;
            // Both fields are big-endian and counted in 16-bit words, giving a fixed 8-byte index
            // record.
            Endian.BlockCopy(Offset, Endian.EndianType.Big, 0, result, ref position);
            Endian.BlockCopy(ContentsLength, Endian.EndianType.Big, 0, result, ref position);
            return result;
        }

    }

}
