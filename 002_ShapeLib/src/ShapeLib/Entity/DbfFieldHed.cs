/*
 * Describes one DBF field descriptor, filled from a FieldSetting when writing or from the 32-byte
 * descriptor when reading.
 */
using System;
using System.Text;

namespace ShapeLib.Entity
{
    public class DbfFieldHed
    {
        public DbfFieldHed() { }
        /// <summary>
        /// Copies name, type, length and decimal count only; WorkID and MDX stay 0, and
        /// DbfHeader.ToBytes writes them as zero bytes.
        /// </summary>
        public DbfFieldHed(FieldSetting setting)
        {
            FieldName = setting.Name;
            FieldType = setting.Type;
            FieldLength =setting.Length;
            DecimalLength = setting.DecimalLength;
        }
        /// <summary>
        /// 属性名(10:Ascii)
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// 属性種類
        /// </summary>
        public AttributeType FieldType { get; set; }
        /// <summary>
        /// 属性長さ(バイト)
        /// </summary>
        public byte FieldLength { get; set; }
        /// <summary>
        /// 小数点以下の桁数
        /// </summary>
        public byte DecimalLength { get; set; }
        /// <summary>
        /// 作業エリアID
        /// </summary>
        public byte WorkID { get; set; }
        /// <summary>
        /// プロダクションインデックスのフラグ
        /// </summary>
        public byte MDX { get; set; }
    }
}
