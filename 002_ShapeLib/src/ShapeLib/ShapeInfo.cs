/*
 * Reads summary information about a shapefile without loading records: the bounding box from the
 * .shp header and the field names from the companion .dbf header. GetShapeInfo opens each file in
 * turn, fills the instance through the private readers and closes that stream before moving on.
 * The center properties are computed from the box on each access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ShapeLib
{
    public class ShapeInfo
    {
        public UInt16 HeaderSize { get; private set; }
        public List<string> Fields { get; private set; }
        public double Xmin { get; private set; }
        public double Ymin { get; private set; }
        public double Xmax { get; private set; }
        public double Ymax { get; private set; }

        /// <summary>
        /// Midpoint of the box; Xmin 139.0 and Xmax 140.0 give 139.5.
        /// </summary>
        public double CenterLon { get { return (Xmin + Xmax) / 2; } }
        public double CenterLat { get { return (Ymin + Ymax) / 2; } }

        public static ShapeInfo GetShapeInfo(string shpPath, Encoding enc)
        {
            var info = new ShapeInfo();

            using (var fs = new FileStream(shpPath, FileMode.Open, FileAccess.Read))
            {
                GetBoundingBox(fs, info);
            }

            var dbfPath = GetDbfPath(shpPath);

            using (var fs = new FileStream(dbfPath, FileMode.Open, FileAccess.Read))
            {
                // Header size is read first because it bounds the descriptor loop in GetFields.
                info.HeaderSize = GetHeaderSize(fs);
                info.Fields = GetFields(fs, info.HeaderSize, enc);
            }

            return info;
        }

        private static void GetBoundingBox(FileStream fs, ShapeInfo info)
        {
            // In the shapefile header the box starts at byte 36 as four doubles, Xmin, Ymin, Xmax,
            // Ymax; BitConverter reads them in host order.
            fs.Seek(36, SeekOrigin.Begin);
            info.Xmin = ReadDouble(fs);
            info.Ymin = ReadDouble(fs);
            info.Xmax = ReadDouble(fs);
            info.Ymax = ReadDouble(fs);
        }

        private static string GetDbfPath(string shpPath)
        {
            var dir = Path.GetDirectoryName(shpPath);
            // The upper-case ".DBF" is taken first, else a lower-case ".dbf" on a case-sensitive
            // file system.
            var fileName = Path.GetFileNameWithoutExtension(shpPath) + ".DBF";
            var dbfPath = Path.Combine(dir, fileName);
            if (!File.Exists(dbfPath) && File.Exists(Path.ChangeExtension(dbfPath, ".dbf")))
            {
                dbfPath = Path.ChangeExtension(dbfPath, ".dbf");
            }
            return dbfPath;
        }

        private static List<string> GetFields(FileStream fs, UInt16 headerSize, Encoding enc)
        {
            var fields = new List<string>();

            var fieldIndex = 32;
            var fieldLength = 32;
            // Descriptors are 32 bytes each from offset 32, and one terminator byte ends the
            // header, so the last descriptor starts at headerSize - 33. For headerSize 97 this
            // gives 64, reading descriptors at 32 and 64: two fields.
            var fieldEnd = headerSize - fieldLength - 1;

            fs.Seek(fieldIndex, SeekOrigin.Begin);

            int cnt = fieldIndex;

            while (cnt <= fieldEnd)
            {
                //　フィールド名を取得
                var bytes = Read(fs, 0, fieldLength);
                // Only the first 11 bytes of each descriptor hold the name; trailing NULs and
                // spaces are trimmed.
                var name = enc.GetString(bytes, 0, 11);
                fields.Add(name.TrimEnd('\0').TrimEnd());

                cnt += fieldLength;
            }
            return fields;
        }

        private static UInt16 GetHeaderSize(FileStream fs)
        {
            fs.Seek(8, SeekOrigin.Begin);
            // DBF header bytes 8-9 hold the total header size; BitConverter reads them in host
            // order.
            return BitConverter.ToUInt16(Read(fs, 0, 2), 0);
        }

        private static byte[] Read(FileStream fs, int offset, int length)
        {
            byte[] bytes = new byte[length];
            var rSize = fs.Read(bytes, offset, length);
            // A short read, including end of file, becomes ShapeException; the offset in the
            // message is the buffer offset, not the file position.
            if (rSize != length)
            {
                var se = new Exception.ShapeException();
                se.ShapeMessage = string.Format("read size error. (file:{0}, offset:{1}, expected:{2}, actual:{3})", fs.Name, offset, length, rSize);
                throw se;
            }
            return bytes;
        }

        private static double ReadDouble(FileStream fs)
        {
            return BitConverter.ToDouble(Read(fs, 0, 8), 0);
        }
    }
}
