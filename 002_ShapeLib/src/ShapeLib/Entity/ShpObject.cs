using System.Collections.Generic;

namespace ShapeLib.Entity
{

    /// <summary>
    /// The Object of Shp
    /// </summary>
    public class ShpObject : BaseObject
    {
        /// <summary>
        /// Gets or Set RecordNumber
        /// </summary>
        public int RecordNo { get; set; }
        /// <summary>
        /// Gets or Set content length (16 bit)
        /// </summary>
        public int ContentsLength { get; set; }
        /// <summary>
        /// Gets or Set Attribute
        /// </summary>
        public List<string> Attributes { get; set; } = new List<string>();

    }

}
