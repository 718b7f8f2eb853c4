using System;
using System.Globalization;
using System.Xml.Linq;

namespace KmlLib.Node
{
    public class TimeSpan : KmlNodeBase
    {
        /// <summary>
        /// The trailing Z is literal text: no UTC conversion happens, so Begin and End should
        /// already hold UTC values or the output mislabels them.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";
        /// <summary>
        /// Write and GetElement build the same begin/end structure, so a change to one must be made
        /// in the other.
        /// </summary>
        private const string Name = "TimeSpan";
        private const string BeginName = "begin";
        private const string EndName = "end";

        /// <summary>
        /// 開始時刻　"yyyy-MM-ddTHH:mm:ssZ"
        /// </summary>
        public DateTime Begin { get; set; }

        /// <summary>
        /// 終了時刻　"yyyy-MM-ddTHH:mm:ssZ"
        /// </summary>
        public DateTime End { get; set; }

        /// <summary>
        /// 出力
        /// </summary>
        /// <param name="writer">出力するライター</param>
        public void Write(System.Xml.XmlWriter writer)
        {
            //TimeSpanタグ(開始)
            writer.WriteStartElement(Name);

            //タグ内部の内容を記入。
            {
                //<begin>開始時刻 </begin>
                writer.WriteStartElement(BeginName);
                // The value is written as preformatted text in the invariant culture, so neither the
                // writer nor the current calendar or time separator changes it.
                writer.WriteValue(Begin.ToString(DateTimeFormat, CultureInfo.InvariantCulture));
                writer.WriteEndElement();

                //<end>終了時刻</end>
                writer.WriteStartElement(EndName);
                writer.WriteValue(End.ToString(DateTimeFormat, CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }

            //TimeSpanタグ(終了)
            writer.WriteEndElement();
        }

        public override XElement GetElement(XNamespace xns)
        {
            // Unlike Write, this places every element in the given namespace.
            return new XElement(CreateXName(xns, Name),
                new XElement(CreateXName(xns, BeginName), Begin.ToString(DateTimeFormat, CultureInfo.InvariantCulture)),
                new XElement(CreateXName(xns, EndName), End.ToString(DateTimeFormat, CultureInfo.InvariantCulture))
            );
        }
    }
}
