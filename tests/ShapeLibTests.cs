/*
 * xUnit tests that write point and polygon shape sets into a temporary folder and check what
 * ShapeReader and ShapeInfo return: record numbers, coordinates, parts, attribute strings, the
 * bounding box, the centre and the field names. They also check that sets with lower-case
 * extensions are found and check the messages of ShapeException. xUnit creates a new instance for
 * each test, so each test gets its own directory from the field initializer, and Dispose deletes
 * it afterwards. WritePoints builds the three-point set that three of the tests read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ShapeLib;
using ShapeLib.Entity;
using ShapeLib.Exception;
using Xunit;

namespace Tests
{
    public class ShapeLibTests : IDisposable
    {
        // ShapeLibはコードページ932を使うため、呼び出し側で登録する
        static ShapeLibTests()
        {
            // The static constructor runs once, before the first instance is created, so the
            // provider is in place before any test calls ShapeLib or Encoding.GetEncoding(932).
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// CreateTempSubdirectory makes a new, uniquely named folder whose name starts with the
        /// given prefix.
        /// </summary>
        private readonly string dir = Directory.CreateTempSubdirectory("shapelib").FullName;

        public void Dispose()
        {
            // The recursive delete removes the shape files the test wrote, together with the
            // folder.
            Directory.Delete(dir, true);
        }

        private static DbfSetting Setting()
        {
            var setting = new DbfSetting();
            // The tests expect HEIGHT values to come back with two decimals, e.g. "5" as "5.00".
            setting.AddField("NAME", 12, 0, AttributeType.CHAR);
            setting.AddField("POP", 9, 0, AttributeType.NUMBER);
            setting.AddField("HEIGHT", 8, 2, AttributeType.FLOAT);
            return setting;
        }

        private string WritePoints()
        {
            var path = Path.Combine(dir, "points");
            using (var writer = new ShapeWriter(path, ShapeTypes.Point, Setting()))
            {
                writer.Write(new ShpPoint(new Coordinate(141.35, 43.06)) { Attributes = { "Sapporo", "1973000", "29.1" } });
                writer.Write(new ShpPoint(new Coordinate(127.68, 26.21)) { Attributes = { "Naha", "317000", "5" } });
                writer.Write(new ShpPoint(new Coordinate(140.87, 38.27)) { Attributes = { "Sendai", "1096000", "38.25" } });
                // Terminateのあとのusingの終わりのDisposeは何もしない
                writer.Terminate();
            }
            return path;
        }

        [Fact]
        public void PolygonSetReadsBackWithPartsPointsAndAttributes()
        {
            var path = Path.Combine(dir, "polygons");
            // Each ring lists its first point again as its last point.
            var square = new List<Coordinate> { new Coordinate(139.7, 35.6), new Coordinate(139.7, 35.7), new Coordinate(139.8, 35.7), new Coordinate(139.7, 35.6) };
            var triangle = new List<Coordinate> { new Coordinate(135.4, 34.6), new Coordinate(135.5, 34.7), new Coordinate(135.5, 34.6), new Coordinate(135.4, 34.6) };
            // 小数点が','のカルチャでも属性の数値は'.'で読み書きする
            var culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator, but only the writing runs under it, and
            // the finally block restores the previous culture even if a write throws.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var writer = new ShapeWriter(path, ShapeTypes.Polygon, Setting()))
                {
                    writer.Write(new ShpPolygon(square) { Attributes = { "東京湾岸", "120000", "3.5" } });
                    writer.Write(new ShpPolygon(triangle) { Attributes = { "Osaka", "80000", "2" } });
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // The reader opens only after the using block has closed the writer.
            using (var reader = new ShapeReader(path))
            {
                Assert.Equal(2, reader.DbfHead.RecordCnt);
                var first = reader.Read<ShpPolygon>();
                var second = reader.Read<ShpPolygon>();

                // Record numbers start at 1 and follow the order of writing.
                Assert.Equal(new[] { 1, 2 }, new[] { first.RecordNo, second.RecordNo });
                // Each polygon has a single ring, so Parts holds only the start index 0.
                Assert.Equal(new List<int> { 0 }, first.Parts);
                // Coordinates are compared as (X, Y) tuples, so the check depends on the values
                // alone and not on how Coordinate defines equality.
                Assert.Equal(square.ConvertAll(c => (c.X, c.Y)), first.Points.ConvertAll(c => (c.X, c.Y)));
                Assert.Equal(triangle.ConvertAll(c => (c.X, c.Y)), second.Points.ConvertAll(c => (c.X, c.Y)));
                // HEIGHT comes back with a period and two decimals, "3.5" as "3.50" and "2" as
                // "2.00", even though it was written under de-DE.
                Assert.Equal(new List<string> { "東京湾岸", "120000", "3.50" }, first.Attributes);
                Assert.Equal(new List<string> { "Osaka", "80000", "2.00" }, second.Attributes);
            }
        }

        [Fact]
        public void PointSetReadsBackWithCoordinatesAndAttributes()
        {
            using (var reader = new ShapeReader(WritePoints()))
            {
                var points = new List<ShpPoint>();
                for (int i = 0; i < reader.DbfHead.RecordCnt; i++)
                {
                    points.Add(reader.Read<ShpPoint>());
                }

                Assert.Equal(new[] { 1, 2, 3 }, points.ConvertAll(p => p.RecordNo));
                Assert.Equal(new[] { (141.35, 43.06), (127.68, 26.21), (140.87, 38.27) }, points.ConvertAll(p => (p.Point.X, p.Point.Y)));
                Assert.Equal(new List<string> { "Naha", "317000", "5.00" }, points[1].Attributes);
            }
        }

        [Fact]
        public void ShapeInfoGivesBoxCentreAndFieldNames()
        {
            var info = ShapeInfo.GetShapeInfo(WritePoints() + ".SHP", Encoding.GetEncoding(932));

            // The box is the min and max of the three points: X runs from Naha 127.68 to Sapporo
            // 141.35, and Y from 26.21 to 43.06.
            Assert.Equal((127.68, 26.21, 141.35, 43.06), (info.Xmin, info.Ymin, info.Xmax, info.Ymax));
            // The centre is the midpoint of the box, (127.68 + 141.35) / 2 = 134.515 and (26.21 +
            // 43.06) / 2 = 34.635, compared to 9 decimal places to allow for floating-point
            // rounding.
            Assert.Equal(134.515, info.CenterLon, 9);
            Assert.Equal(34.635, info.CenterLat, 9);
            Assert.Equal(new List<string> { "NAME", "POP", "HEIGHT" }, info.Fields);
        }

        [Fact]
        public void SetWithLowerCaseExtensionsIsFound()
        {
            var path = WritePoints();
            foreach (var ext in new[] { ".SHP", ".SHX", ".DBF", ".PRJ" })
            {
                // Each of the four files is renamed to a lower-case extension, so the checks below
                // pass only if the set is found under the lower-case names.
                File.Move(path + ext, path + ext.ToLowerInvariant());
            }

            Assert.Equal(new List<string> { "NAME", "POP", "HEIGHT" }, ShapeInfo.GetShapeInfo(path + ".shp", Encoding.GetEncoding(932)).Fields);
            using (var reader = new ShapeReader(path))
            {
                Assert.Equal(new List<string> { "Sapporo", "1973000", "29.10" }, reader.Read<ShpPoint>().Attributes);
            }
        }

        [Fact]
        public void ChecksThrowShapeExceptionWithTheirMessage()
        {
            // A base path with no .SHP file makes the constructor throw, and ShapeMessage names
            // the missing file with an upper-case extension.
            var missing = Assert.Throws<ShapeException>(() => new ShapeReader(Path.Combine(dir, "none")));
            Assert.Equal("none.SHP が存在しません。", missing.ShapeMessage);

            // The writer is not in a using block, holds no records when Terminate is called, and
            // is closed by hand at the end.
            var writer = new ShapeWriter(Path.Combine(dir, "empty"), ShapeTypes.Polygon, Setting());
            // Writing a point to a polygon writer throws, and the rejected point is not counted as
            // data, as the next check shows.
            var wrongType = Assert.Throws<ShapeException>(() => writer.Write(new ShpPoint(new Coordinate(139.7, 35.6))));
            Assert.Equal("illegal shape type.", wrongType.ShapeMessage);

            var empty = Assert.Throws<ShapeException>(() => writer.Terminate());
            Assert.Equal("data does not exist.", empty.ShapeMessage);
            // Close runs after the failed Terminate, so the writer is shut before Dispose deletes
            // the folder.
            writer.Close();
        }
    }
}
