/*
 * Writes three points and two rectangles to shape sets in the folder given on the command line,
 * reads each set back record by record, and prints each set's box, centre and field names. It then
 * prints a KML TimeSpan twice, once through an XmlWriter and once as an XElement. One DbfSetting
 * defines the attribute columns of both sets, so every record carries three attribute strings in
 * NAME, POP, HEIGHT order. Each writer is closed by its using block before a reader opens the same
 * path, and the code-page provider is registered before any ShapeLib call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using ShapeLib;
using ShapeLib.Entity;

namespace Example
{
    /// <summary>
    /// ライブラリの呼び出し例: 点と多角形のシェープを書いて読み戻し、TimeSpanをKMLで出力する
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // With no folder argument the program prints its usage and exits with code 1, and 0 is
            // returned only after all three sections have run.
            if (args.Length < 1)
            {
                Console.WriteLine("usage: example <folder>");
                return 1;
            }

            // ShapeLibはコードページ932(Shift_JIS)を使うため、最初に登録する
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // CreateDirectory returns an existing directory without failing, so an existing folder
            // is reused, and FullName makes the base paths absolute.
            var folder = Directory.CreateDirectory(args[0]).FullName;

            var setting = new DbfSetting();
            setting.AddField("NAME", 12, 0, AttributeType.CHAR);
            setting.AddField("POP", 9, 0, AttributeType.NUMBER);
            setting.AddField("HEIGHT", 8, 2, AttributeType.FLOAT);

            #region 点
            // The path has no extension: ShapeWriter and ShapeReader take the base name, and
            // PrintInfo appends ".SHP" itself.
            var pointPath = Path.Combine(folder, "points");
            using (var writer = new ShapeWriter(pointPath, ShapeTypes.Point, setting))
            {
                writer.Write(new ShpPoint(new Coordinate(141.35, 43.06)) { Attributes = { "Sapporo", "1973000", "29.1" } });
                writer.Write(new ShpPoint(new Coordinate(127.68, 26.21)) { Attributes = { "Naha", "317000", "5" } });
                writer.Write(new ShpPoint(new Coordinate(140.87, 38.27)) { Attributes = { "Sendai", "1096000", "38.25" } });
            }
            Console.WriteLine("wrote " + pointPath + ".SHP");
            using (var reader = new ShapeReader(pointPath))
            {
                // The loop count comes from the DBF header's record count, and each Read call
                // returns the next record, so records come back in the order they were written.
                for (int i = 0; i < reader.DbfHead.RecordCnt; i++)
                {
                    var point = reader.Read<ShpPoint>();
                    Console.WriteLine($"  #{point.RecordNo} ({point.Point.X}, {point.Point.Y}) {string.Join(" | ", point.Attributes)}");
                }
            }
            PrintInfo(pointPath);
            #endregion

            #region 多角形
            var polygonPath = Path.Combine(folder, "polygons");
            using (var writer = new ShapeWriter(polygonPath, ShapeTypes.Polygon, setting))
            {
                // Ring turns a corner pair into a closed five-point rectangle, e.g. 139.70,35.60
                // and 139.80,35.70 give (139.70,35.60), (139.70,35.70), (139.80,35.70),
                // (139.80,35.60), (139.70,35.60).
                writer.Write(new ShpPolygon(Ring(139.70, 35.60, 139.80, 35.70)) { Attributes = { "東京湾岸", "120000", "3.5" } });
                writer.Write(new ShpPolygon(Ring(135.45, 34.65, 135.50, 34.70)) { Attributes = { "Osaka Bay", "80000", "2" } });
            }
            Console.WriteLine("wrote " + polygonPath + ".SHP");
            using (var reader = new ShapeReader(polygonPath))
            {
                for (int i = 0; i < reader.DbfHead.RecordCnt; i++)
                {
                    var polygon = reader.Read<ShpPolygon>();
                    var points = string.Join(" ", polygon.Points.Select(p => $"({p.X}, {p.Y})"));
                    Console.WriteLine($"  #{polygon.RecordNo} parts [{string.Join(",", polygon.Parts)}] {points} {string.Join(" | ", polygon.Attributes)}");
                }
            }
            PrintInfo(polygonPath);
            #endregion

            #region KML TimeSpan
            // The KmlLib type is named in full because System.TimeSpan is also in scope through
            // using System, and both times are given as UTC.
            var span = new KmlLib.Node.TimeSpan
            {
                Begin = new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc),
                End = new DateTime(2026, 12, 31, 23, 59, 59, DateTimeKind.Utc),
            };
            // OmitXmlDeclaration keeps the XML declaration out of the console output, and
            // disposing the writer flushes the element before the newline is written.
            using (var xw = XmlWriter.Create(Console.Out, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                span.Write(xw);
            }
            Console.WriteLine();
            // The string converts implicitly to XNamespace, and XElement.ToString prints the
            // element with its namespace declaration.
            Console.WriteLine(span.GetElement("http://www.opengis.net/kml/2.2"));
            #endregion

            return 0;
        }

        /// <summary>
        /// 左下(x1, y1)と右上(x2, y2)で閉じた四角形
        /// </summary>
        static List<Coordinate> Ring(double x1, double y1, double x2, double y2)
        {
            // The first corner is repeated at the end so the ring closes, and the ring runs up the
            // left side, across the top, down the right side and back to the start.
            return new List<Coordinate>
            {
                new Coordinate(x1, y1), new Coordinate(x1, y2), new Coordinate(x2, y2),
                new Coordinate(x2, y1), new Coordinate(x1, y1),
            };
        }

        /// <summary>
        /// 範囲、中心、属性名の表示
        /// </summary>
        static void PrintInfo(string path)
        {
            // Encoding 932 works here only because Main registers the code-page provider first,
            // and the tests expect the centre to be the midpoint of the box.
            var info = ShapeInfo.GetShapeInfo(path + ".SHP", Encoding.GetEncoding(932));
            Console.WriteLine($"  box {info.Xmin},{info.Ymin} - {info.Xmax},{info.Ymax}, centre {info.CenterLon},{info.CenterLat}, fields {string.Join("|", info.Fields)}");
        }
    }
}
