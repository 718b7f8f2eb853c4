using System.Collections.Generic;
using System.Linq;

namespace ShapeLib.Entity
{

    /// <summary>
    /// The Polygon of ShpObject
    /// </summary>
    public class ShpPolygon : ShpObject
    {
        /// <summary>
        /// Instance
        /// </summary>
        public ShxObject Shx { get; protected set; }
        /// <summary>
        /// Gets or Set Shape Type
        /// </summary>
        internal ShapeTypes Type { get; set; }
        /// <summary>
        /// Gets or Set Xmin
        /// </summary>
        internal double Xmin { get; set; }
        /// <summary>
        /// Gets or Set Ymin
        /// </summary>
        internal double Ymin { get; set; }
        /// <summary>
        /// Gets or Set Xmax
        /// </summary>
        internal double Xmax { get; set; }
        /// <summary>
        /// Gets or Set Ymax
        /// </summary>
        internal double Ymax { get; set; }
        /// <summary>
        /// Gets or Set numParts (常に１)
        /// </summary>
        public int NumParts { get; set; } = 1;
        /// <summary>
        /// Gets or Set number of Points
        /// </summary>
        public int NumPoints { get; set; }
        /// <summary>
        /// Gets or Set Part Number
        /// パーツの要素数分が0から順にセットされる
        /// </summary>
        public List<int> Parts { get; set; }
        /// <summary>
        /// Gets or Set Points
        /// </summary>
        public List<Coordinate> Points { get; set; }

        /// <summary>
        /// Initialization constructor
        /// </summary>
        public ShpPolygon() { }

        /// <summary>
        /// Initialization constructor
        /// </summary>
        /// <param name="points">points</param>
        public ShpPolygon(List<Coordinate> points)
        {
            Points = points;
            UpdateProperty();
        }

        /// <summary>
        /// Convert SHP Polygon byte
        /// </summary>
        /// <returns>byte[] Polygonのbyte型</returns>
        public byte[] ToBytes()
        {
            // The buffer is sized from ContentsLength, so Parts and Points must not change after
            // UpdateProperty, or the loops below run past the buffer or leave it short.
            var result = new byte[8 + ContentsLength * 2];
            var position = 0;
            Endian.BlockCopy(RecordNo, Endian.EndianType.Big, 0, result, ref position);
            Endian.BlockCopy(ContentsLength, Endian.EndianType.Big, 0, result, ref position);
            // The shape code is always Polygon here, whatever Type holds.
            Endian.BlockCopy((int)ShapeTypes.Polygon, Endian.EndianType.Little, 0, result, ref position);
            Endian.BlockCopy(Xmin, Endian.EndianType.Little, 0, result, ref position);
            Endian.BlockCopy(Ymin, Endian.EndianType.Little, 0, result, ref position);
            Endian.BlockCopy(Xmax, Endian.EndianType.Little, 0, result, ref position);
            Endian.BlockCopy(Ymax, Endian.EndianType.Little, 0, result, ref position);
            Endian.BlockCopy(NumParts, Endian.EndianType.Little, 0, result, ref position);
            Endian.BlockCopy(NumPoints, Endian.EndianType.Little, 0, result, ref position);
            // Each part index is the offset of that part's first point; with a single part it is
            // always 0.
            foreach (var part in Parts)
            {
                Endian.BlockCopyInt(System.BitConverter.GetBytes(part), 0, result, ref position);
            }
            // Points are written as X then Y pairs, in list order, with no check that the ring is
            // closed.
            foreach (var point in Points)
            {
                Endian.BlockCopyDouble(System.BitConverter.GetBytes(point.X), 0, result, ref position);
                Endian.BlockCopyDouble(System.BitConverter.GetBytes(point.Y), 0, result, ref position);
            }
            return result;
        }

        /// <summary>
        /// Update properties of structure
        /// </summary>
        protected void UpdateProperty()
        {
            // Min and Max throw on an empty list, so a polygon needs at least one point.
            Xmin = Points.Min(p => p.X);
            Ymin = Points.Min(p => p.Y);
            Xmax = Points.Max(p => p.X);
            Ymax = Points.Max(p => p.Y);
            NumPoints = Points.Count;
            // Only one part, starting at point 0, is supported, matching the default NumParts of
            // 1.
            Parts = new List<int> { 0 };
            // Must come after NumPoints and Parts are set, since GetSize reads NumPoints.
            ContentsLength = GetSize() / 2;
            Shx = new ShxObject
            {
                ContentsLength = ContentsLength
            };
        }


        /// <summary>
        /// Get polygon Size
        /// </summary>
        /// <returns>int データサイズ</returns>
        protected int GetSize()
        {
            // Example: 4 points give 4 + 32 + 4 + 4 + 4 + 4 * 16 = 112 bytes, which is 56 words.
            var result = 0;
            // shape typex
            result += sizeof(int);
            // xmin,ymin,xmax,ymax
            result += sizeof(double) + sizeof(double) + sizeof(double) + sizeof(double);
            // numparts
            result += sizeof(int);
            // numpoints
            result += sizeof(int);
            // Parts
            result += sizeof(int) * NumParts;
            // Points
            result += (sizeof(double) + sizeof(double)) * NumPoints;
            return result;
        }

    }

}
