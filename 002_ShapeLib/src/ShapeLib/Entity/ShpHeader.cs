using System;

namespace ShapeLib.Entity
{

    /// <summary>
    /// The SHP Header
    /// </summary>
    public class ShpHeader : BaseObject
    {
        /// <summary>
        /// Gets or sets fileCode
        /// </summary>
        public int FileCode { get; set; } = 9994;
        /// <summary>
        /// Gets or Set file length (16bit)
        /// <para>Int32 ヘッダー（100byte）＋ゼロ文字（1byte）のデータサイズ</para>
        /// <para>指定した単位はUInt16（2byte）単位に丸められる</para>
        /// <para>100byte（50UInt16） + (shape 分のデータサイズ）←実数のデータサイズ</para>
        /// </summary>
        public uint FileLength { get; set; }
        /// <summary>
        /// Gets or Set version
        /// </summary>
        public int Version { get; set; } = 1000;
        /// <summary>
        /// Gets or Set shapeType
        /// </summary>
        public ShapeTypes ShapeType { get; set; }
        /// <summary>
        /// Gets or Set Xmin
        /// </summary>
        public double Xmin { get; set; } = Double.MaxValue;
        /// <summary>
        /// Gets or Set Ymin
        /// </summary>
        public double Ymin { get; set; } = Double.MaxValue;
        /// <summary>
        /// Gets or Set Xmax
        /// </summary>
        public double Xmax { get; set; } = Double.MinValue;
        /// <summary>
        /// Gets or Set Ymax
        /// </summary>
        public double Ymax { get; set; } = Double.MinValue;
        /// <summary>
        /// Gets or Set Zmin
        /// </summary>
        public double Zmin { get; set; }
        /// <summary>
        /// Gets or Set Zmax
        /// </summary>
        public double Zmax { get; set; }
        /// <summary>
        /// Gets or Set Mmin
        /// </summary>
        public double Mmin { get; set; }
        /// <summary>
        /// Gets or Set Mmax
        /// </summary>
        public double Mmax { get; set; }

        /// <summary>
        /// Convert SHP Header byte
        /// </summary>
        /// <returns>byte[]SHP Headerのbyte型</returns>
        public byte[] ToBytes()
        {
            // The header is always exactly 100 bytes: 24 bytes of big-endian codes, two
            // little-endian ints, then eight doubles.
            var result = new byte[100];
            var position = 0;
            // FileCodeはBig
            Endian.BlockCopy(FileCode, Endian.EndianType.Big, 0, result, ref position);
            // Skips the five reserved 4-byte words after FileCode, so FileLength starts at byte
            // 24; a missing skip would shift every later field by 20 bytes.
            position += 5 * 4;
            // FileLengthはBig
            Endian.BlockCopy(BitConverter.GetBytes(FileLength), Endian.EndianType.Big, 0, result, ref position, 4);
            // VersionはLittle
            // ShapeTypeはLittle
            Endian.BlockCopy(Version, Endian.EndianType.Little, 0, result, ref position);
            // ShapeType is written from this header's own property, so it must be set to match the
            // records that follow.
            Endian.BlockCopy((int)ShapeType, Endian.EndianType.Little, 0, result, ref position);
            // Xmin,Ymin,Xmax,Ymaxは、LittleOrder
            Endian.BlockCopy(Xmin, Endian.EndianType.Little, 0, result, ref position);
            // Bounds go out in the order Xmin, Ymin, Xmax, Ymax, so swapping any two of these
            // lines corrupts the box.
            Endian.BlockCopy(Ymin, Endian.EndianType.Little, 0, result, ref position);
            Endian.BlockCopy(Xmax, Endian.EndianType.Little, 0, result, ref position);
            Endian.BlockCopy(Ymax, Endian.EndianType.Little, 0, result, ref position);
            // Z and M ranges default to zero and are written as they stand, since nothing here
            // computes them.
            Endian.BlockCopy(Zmin, Endian.EndianType.Little, 0, result, ref position);
            Endian.BlockCopy(Zmax, Endian.EndianType.Little, 0, result, ref position);
            Endian.BlockCopy(Mmin, Endian.EndianType.Little, 0, result, ref position);
            Endian.BlockCopy(Mmax, Endian.EndianType.Little, 0, result, ref position);
            return result;
        }

        /// <summary>
        /// Adjust MinMax X,Y values
        /// </summary>
        /// <param name="minx">X min value</param>
        /// <param name="miny">Y min value</param>
        /// <param name="maxx">X max value</param>
        /// <param name="maxy">Y max value</param>
        public void SetMinMax(double minx, double miny, double maxx, double maxy)
        {
            // Widens the box without ever shrinking it; the MaxValue and MinValue defaults let the
            // first call take its values as they are.
            Xmin = Math.Min(Xmin, minx);
            Ymin = Math.Min(Ymin, miny);
            Xmax = Math.Max(Xmax, maxx);
            Ymax = Math.Max(Ymax, maxy);
        }

    }

}
