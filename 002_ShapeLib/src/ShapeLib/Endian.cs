/*
 * Converts between numbers and byte arrays in an explicitly chosen byte order, whatever the host's
 * order, and copies them into an output buffer while advancing a shared write offset. The
 * BlockCopy overloads take destOffset by ref, so consecutive calls lay fields end to end. The To*
 * methods decode from the start of the given array.
 */
using System;
using System.Linq;
using System.Text;

namespace ShapeLib
{
    public class Endian
    {
        public enum EndianType
        {
            Little,
            Big,
        }

        public static byte[] Convert(byte[] value, EndianType en)
        {
            // Reverses only when the requested order differs from the host's; otherwise the same
            // array instance is returned, not a copy.
            if ((BitConverter.IsLittleEndian && en == EndianType.Big) || (!BitConverter.IsLittleEndian && en == EndianType.Little))
            {
                return value.Reverse().ToArray();
            }

            return value;
        }

        public static byte[] Convert(byte value, EndianType en)
        {
            // The byte is widened to Int16, so the result is two bytes long; callers that copy one
            // byte take its first element.
            return Convert(BitConverter.GetBytes((Int16)value), en);
        }

        public static byte[] Convert(int value, EndianType en)
        {
            return Convert(BitConverter.GetBytes(value), en);
        }

        public static byte[] Convert(double value, EndianType en)
        {
            return Convert(BitConverter.GetBytes(value), en);
        }

        public static void BlockCopy(byte[] src, int srcOffset, byte[] dest, ref int destOffset, int length)
        {
            Buffer.BlockCopy(src, srcOffset, dest, destOffset, length);
            // Advancing by length after the copy is what lets callers chain writes without
            // tracking positions.
            destOffset += length;
        }

        public static void BlockCopy(byte[] src, EndianType en, int srcOffset, byte[] dest, ref int destOffset, int length)
        {
            // srcOffset indexes the converted array, so after a reversal it counts from the other
            // end of the original.
            BlockCopy(Convert(src, en), srcOffset, dest, ref destOffset, length);
        }

        /// <summary>
        /// srcOffset is ignored; a single byte has no byte order, so the value itself is copied
        /// whatever the order.
        /// </summary>
        public static void BlockCopy(byte value, EndianType en, int srcOffset, byte[] dest, ref int destOffset)
        {
            BlockCopyByte(new byte[] { value }, 0, dest, ref destOffset);
        }

        public static void BlockCopy(int value, EndianType en, int srcOffset, byte[] dest, ref int destOffset)
        {
            BlockCopyInt(Convert(value, en), 0, dest, ref destOffset);
        }

        public static void BlockCopy(double value, EndianType en, int srcOffset, byte[] dest, ref int destOffset)
        {
            BlockCopyDouble(Convert(value, en), 0, dest, ref destOffset);
        }

        public static void BlockCopyByte(byte[] src, int srcOffset, byte[] dest, ref int destOffset)
        {
            BlockCopy(src, srcOffset, dest, ref destOffset, 1);
        }

        public static void BlockCopyInt(byte[] src, int srcOffset, byte[] dest, ref int destOffset)
        {
            BlockCopy(src, srcOffset, dest, ref destOffset, 4);
        }

        public static void BlockCopyDouble(byte[] src, int srcOffset, byte[] dest, ref int destOffset)
        {
            BlockCopy(src, srcOffset, dest, ref destOffset, 8);
        }

        public static UInt16 ToUShort(byte[] value, EndianType en)
        {
            // Little hands the bytes to BitConverter as they are and Big always reverses them, so
            // the result matches the requested order on a little-endian host.
            return BitConverter.ToUInt16(en == EndianType.Little ? value : Reverse(value), 0);
        }

        public static int ToInt(byte[] value, EndianType en)
        {
            return BitConverter.ToInt32(en == EndianType.Little ? value : Reverse(value), 0);
        }

        public static double ToDouble(byte[] value, EndianType en)
        {
            return BitConverter.ToDouble(en == EndianType.Little ? value : Reverse(value), 0);
        }

        private static byte[] Reverse(byte[] value)
        {
            return value.Reverse().ToArray();
        }
    }
}
