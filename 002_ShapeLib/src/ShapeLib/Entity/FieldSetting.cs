using System;

namespace ShapeLib.Entity
{

    /// <summary>
    /// Field setting
    /// </summary>
    public class FieldSetting
    {
        /// <summary>
        /// Gets or Set field name
        /// </summary>
        public String Name { get; set; }
        /// <summary>
        /// Gets or Set field type
        /// </summary>
        public AttributeType Type { get; set; }
        /// <summary>
        /// Gets or Set field length
        /// </summary>
        public byte Length { get; set; }
        /// <summary>
        /// Gets or Set decimal length
        /// </summary>
        public byte DecimalLength { get; set; }
    }

}
