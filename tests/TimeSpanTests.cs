/*
 * Tests that KmlLib.Node.TimeSpan writes its times as begin and end child elements, both through
 * Write with an XmlWriter and through GetElement, and that the text stays the same under other
 * cultures. Span gives each test a new object with fixed times.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    public class TimeSpanTests
    {
        private static KmlLib.Node.TimeSpan Span()
        {
            // These DateTimes have no kind, yet the expected text keeps the hours as given and
            // ends in Z.
            return new KmlLib.Node.TimeSpan { Begin = new DateTime(2024, 5, 1, 9, 30, 0), End = new DateTime(2024, 5, 2, 18, 0, 15) };
        }

        [Fact]
        public void WriteGivesBeginAndEnd()
        {
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                Span().Write(writer);
            }
            // Write puts no namespace on the elements, and OmitXmlDeclaration keeps the
            // declaration out of the compared string.
            Assert.Equal("<TimeSpan><begin>2024-05-01T09:30:00Z</begin><end>2024-05-02T18:00:15Z</end></TimeSpan>", sb.ToString());
        }

        [Fact]
        public void GetElementPlacesEveryElementInTheNamespace()
        {
            XNamespace kml = "http://www.opengis.net/kml/2.2";
            var element = Span().GetElement(kml);
            // The element and both of its children must carry the namespace, because Element
            // matches the full name, including the namespace.
            Assert.Equal(kml + "TimeSpan", element.Name);
            Assert.Equal("2024-05-01T09:30:00Z", (string)element.Element(kml + "begin"));
            Assert.Equal("2024-05-02T18:00:15Z", (string)element.Element(kml + "end"));
        }

        [Fact]
        public void ValuesKeepTheGregorianYearAndColonsInAnyCulture()
        {
            // th-THは仏暦、fi-FIは時刻の区切りが'.'
            var culture = CultureInfo.CurrentCulture;
            try
            {
                foreach (var name in new[] { "th-TH", "fi-FI" })
                {
                    // Each culture is set before both Write and GetElement run, so both paths are
                    // checked under it, and the finally block restores the original culture.
                    CultureInfo.CurrentCulture = new CultureInfo(name);
                    var sb = new StringBuilder();
                    using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    {
                        Span().Write(writer);
                    }
                    Assert.Contains("<begin>2024-05-01T09:30:00Z</begin>", sb.ToString());
                    // XNamespace.None gives unqualified names, so Element("end") finds the child
                    // by its local name alone.
                    Assert.Equal("2024-05-02T18:00:15Z", (string)Span().GetElement(XNamespace.None).Element("end"));
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
