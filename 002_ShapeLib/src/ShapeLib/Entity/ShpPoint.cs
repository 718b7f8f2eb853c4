namespace ShapeLib.Entity
{
    /// <summary>
    /// The Point of Object Shp
    /// </summary>
    public class ShpPoint : ShpObject
    {
        /// <summary>
        /// Instance
        /// </summary>
        public ShxObject Shx { get; protected set; }
        /// <summary>
        /// Gets or Set shape type
        /// </summary>
        internal ShapeTypes Type { get; set; }
        /// <summary>
        /// Gets or Set X min 
        /// </summary>
        internal double Xmin { get; set; }
        /// <summary>
        /// Gets or Set Y min 
        /// </summary>
        internal double Ymin { get; set; }
        /// <summary>
        /// Gets or Set X max
        /// </summary>
        internal double Xmax { get; set; }
        /// <summary>
        /// Gets or Set Y max 
        /// </summary>
        internal double Ymax { get; set; }
        /// <summary>
        /// Gets or Set Point
        /// </summary>
        public Coordinate Point { get; set; }

        /// <summary>
        /// Initialization Constructor
        /// </summary>
        public ShpPoint() { }

        /// <summary>
        /// Initialization Constructor
        /// </summary>
        /// <param name="point">point</param>
        public ShpPoint(Coordinate point)
        {
            Point = point;
            UpdateProperty();
        }

        /// <summary>
        /// Convert SHP Point byte
        /// </summary>
        /// <returns>byte[] point型のbyte</returns>
        public byte[] ToBytes()
        {
            // Allocates the 8-byte record header plus ContentsLength in 16-bit words, e.g. 8 + 10
            // * 2 = 28 bytes for a point.
            byte[] result = new byte[8 + ContentsLength * 2];
            int position = 0;
            Endian.BlockCopy(RecordNo, Endian.EndianType.Big, 0, result, ref position);
            Endian.BlockCopy(ContentsLength, Endian.EndianType.Big, 0, result, ref position);
            // The shape code is always Point here, whatever Type holds.
            Endian.BlockCopy((int)ShapeTypes.Point, Endian.EndianType.Little, 0, result, ref position);
            // Xmin and Ymin hold the point's X and Y, set in UpdateProperty.
            Endian.BlockCopy(Xmin, Endian.EndianType.Little, 0, result, ref position);
            Endian.BlockCopy(Ymin, Endian.EndianType.Little, 0, result, ref position);
            return result;
        }

        /// <summary>
        /// Update properties of structure
        /// </summary>
        protected void UpdateProperty()
        {
            Xmin = Point.X;
            Ymin = Point.Y;
            Xmax = Point.X;
            Ymax = Point.Y;
            // ContentsLength counts 16-bit words, e.g. 20 bytes / 2 = 10; it is copied into the
            // index record so both stay in step.
            ContentsLength = GetSize() / 2;
            // The index record gets only the length; its Offset is left for the caller to fill in.
            Shx = new ShxObject
            {
                ContentsLength = ContentsLength
            };
        }

        /// <summary>
        /// Get point of Size
        /// </summary>
        /// <returns>int データサイズ</returns>
        protected int GetSize()
        {
            // A point record body is always 4 + 8 + 8 = 20 bytes.
            var result = 0;
            // ShapeType
            result += sizeof(int);
            // Point
            result += sizeof(double) + sizeof(double);
            return result;
        }
    }

}
