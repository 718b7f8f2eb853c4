/*
 * Holds the values of a DBF header and its field descriptors, built from a DbfSetting for writing
 * or set field by field when reading. ToBytes lays them out in exactly HeaderBytes bytes: a
 * 32-byte main block, one 32-byte descriptor per field and a final terminator byte, with skipped
 * areas left as zeros.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ShapeLib.Entity
{
    public class DbfHeader
    {
        /// <summary>
        /// ファイルタイプ(固定値)
        /// </summary>
        public byte Flag { get; set; } = 3;
        /// <summary>
        /// 年(19XXは2桁、20XXは　-100、3桁目は+100)
        /// </summary>
        public byte Year { get; set; }
        /// <summary>
        /// 月(1-12)
        /// </summary>
        public byte Month { get; set; }
        /// <summary>
        /// 日(1-31)
        /// </summary>
        public byte Date { get; set; }
        /// <summary>
        /// レコード数
        /// </summary>
        public Int32 RecordCnt { get; set; }
        /// <summary>
        /// ヘッダーバイト数
        /// </summary>
        public UInt16 HeaderBytes { get; set; }
        /// <summary>
        /// レコードバイト数
        /// </summary>
        public UInt16 RecordBytes { get; set; }
        /// <summary>
        /// トランザクション中のフェーズ
        /// </summary>
        public byte Tran { get; set; }
        /// <summary>
        /// 暗号化(0:不可,1:可)
        /// </summary>
        public byte Cipher { get; set; }
        /// <summary>
        /// インデックスの有無
        /// </summary>
        public byte MDX { get; set; }
        /// <summary>
        /// 言語ドライバでIDを表す予約
        /// </summary>
        public byte LangDriver { get; set; }
        /// <summary>
        /// フィールドヘッダーのリスト
        /// </summary>
        public List<DbfFieldHed> FieldHed { get; set; }

        public DbfHeader()
        {

        }
        public DbfHeader(DbfSetting setting)
        {
            // For 2024 this gives 124; the % 255 only changes years from 2155 on.
            Year = (byte)((setting.LastUpdate.Year - 1900) % 255); //ﾊﾞｲﾄで0～255に入ればよい
            Month = (byte)setting.LastUpdate.Month;
            Date = (byte)setting.LastUpdate.Day;
            // Main block, 32 bytes per field, plus the terminator: three fields give 32 + 96 + 1 =
            // 129.
            HeaderBytes = (ushort)(32 + (setting.Fields.Count * 32 + 1));
            var len = setting.Fields.Sum(f => f.Length);
            // The extra byte is the deletion flag that starts each record; fields of 10 and 8
            // bytes give 19.
            RecordBytes = (ushort)(len + 1);
            FieldHed = setting.Fields.Select(f => new DbfFieldHed(f)).ToList();
        }

        public byte[] ToBytes(Encoding enc)
        {
            byte[] bytes = new byte[HeaderBytes];

            int destOffset = 0;

            // Single-byte values are widened to Int16 and only the first byte is copied, which is
            // the value itself on a little-endian host.
            Endian.BlockCopy(BitConverter.GetBytes((short)this.Flag), 0, bytes, ref destOffset, 1);
            Endian.BlockCopy(BitConverter.GetBytes((short)this.Year), 0, bytes, ref destOffset, 1);
            Endian.BlockCopy(BitConverter.GetBytes((short)this.Month), 0, bytes, ref destOffset, 1);
            Endian.BlockCopy(BitConverter.GetBytes((short)this.Date), 0, bytes, ref destOffset, 1);
            // Bytes 4-7 hold the record count, forced little-endian; bytes 8-9 and 10-11 hold
            // header and record size the same way.
            Endian.BlockCopy(RecordCnt, Endian.EndianType.Little, 0, bytes, ref destOffset);
            Endian.BlockCopy(BitConverter.GetBytes(HeaderBytes), Endian.EndianType.Little, 0, bytes, ref destOffset, 2);
            Endian.BlockCopy(BitConverter.GetBytes(RecordBytes), Endian.EndianType.Little, 0, bytes, ref destOffset, 2);
            // Skips bytes 12-13; Tran and Cipher fill 14 and 15, and the 12-byte skip then puts
            // MDX and LangDriver at 28 and 29.
            destOffset += 2;
            Endian.BlockCopy(BitConverter.GetBytes((short)this.Tran), 0, bytes, ref destOffset, 1);
            Endian.BlockCopy(BitConverter.GetBytes((short)this.Cipher), 0, bytes, ref destOffset, 1);
            destOffset += 12;
            Endian.BlockCopy(BitConverter.GetBytes((short)this.MDX), 0, bytes, ref destOffset, 1);
            Endian.BlockCopy(BitConverter.GetBytes((short)this.LangDriver), 0, bytes, ref destOffset, 1);
            // Skipping bytes 30-31 puts the first descriptor at offset 32.
            destOffset += 2;

            // Each pass advances exactly 32 bytes, so afterwards destOffset is HeaderBytes - 1 and
            // the terminator byte 13 lands in the last byte.
            foreach (var fhed in FieldHed)
            {
                // Names are padded to 10 characters and cut to 10 encoded bytes, so a multibyte
                // name may lose its tail; byte 10 is skipped and stays 0.
                byte[] buff = enc.GetBytes(fhed.FieldName.PadRight(10));
                var len = Math.Min(buff.Length, 10);
                Endian.BlockCopy(buff, Endian.EndianType.Little, 0, bytes, ref destOffset, len);
                destOffset++;

                // Byte 11 gets the type letter from the enum's CharLabeledEnumAttribute; bytes
                // 12-15 are skipped.
                Endian.BlockCopy(BitConverter.GetBytes(CharLabeledEnumAttribute.GetLabel(fhed.FieldType)), 0, bytes, ref destOffset, 1);
                destOffset += 4;

                // Bytes 16 and 17 hold length and decimals; after 18-19 are skipped, WorkID goes
                // to byte 20 and MDX to byte 31.
                Endian.BlockCopy(BitConverter.GetBytes((short)fhed.FieldLength), 0, bytes, ref destOffset, 1);
                Endian.BlockCopy(BitConverter.GetBytes((short)fhed.DecimalLength), 0, bytes, ref destOffset, 1);
                destOffset += 2;

                Endian.BlockCopy(BitConverter.GetBytes((short)fhed.WorkID), 0, bytes, ref destOffset, 1);
                destOffset += 10;

                Endian.BlockCopy(BitConverter.GetBytes((short)fhed.MDX), 0, bytes, ref destOffset, 1);
            }

            //ヘッダータ終端文字
            bytes[destOffset] = 13;

            return bytes;
        }
    }
}
