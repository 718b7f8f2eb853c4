/*
 * Writes a new shapefile set. Each Write call appends one record to the .shp, its index entry to
 * the .shx and its attributes to the .dbf, numbering records and passing each bounding box to the
 * shared ShpHeader. The constructor creates or truncates five files and moves the .shp, .shx and
 * .dbf streams past their header areas, because the headers depend on totals known only at the
 * end. Terminate, or Dispose, then writes the headers, the fixed .prj text and the .cpg code page
 * before closing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using ShapeLib.Entity;
using System.IO;

namespace ShapeLib
{
    public class ShapeWriter : IDisposable
    {
        #region ローカル変数
        /// <summary>
        /// ファイルパス
        /// </summary>
        private String filePath;
        /// <summary>
        /// shp種類
        /// </summary>
        private ShapeTypes shpType;
        /// <summary>
        /// shapeヘッダー
        /// </summary>
        private ShpHeader shphead { get; set; }
        /// <summary>
        /// dbfヘッダー
        /// </summary>
        private DbfHeader dbfhead { get; set; }
        /// <summary>
        /// shpファイルストリーム
        /// </summary>
        private FileStream fsshp;
        /// <summary>
        /// shxファイルストリーム
        /// </summary>
        private FileStream fsshx;
        /// <summary>
        /// dbfファイルストリーム
        /// </summary>
        private FileStream fsdbf;
        /// <summary>
        /// prjファイルストリーム
        /// </summary>
        private FileStream fsprj;
        /// <summary>
        /// 文字セットファイルストリーム
        /// </summary>
        private StreamWriter swcpg;
        /// <summary>
        /// 図形数
        /// </summary>
        private int objectCount;
        /// <summary>
        /// Shift_jis
        /// </summary>
        static Encoding SjisEnc = Encoding.GetEncoding(932);
        /// <summary>
        /// dbf属性
        /// </summary>
        static Encoding DbfEnc = SjisEnc;
        /// <summary>
        /// prj
        /// </summary>
        static Encoding PrjEnc = SjisEnc;
        #endregion

        #region メソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ShapeWriter(string path, ShapeTypes type, DbfSetting setting)
        {
            this.filePath = path;
            this.shpType = type;
            // Streams must be open before Init seeks past the header areas. On a failure the
            // streams already open are closed, as no instance is returned to dispose.
            try
            {
                this.Open(path);
                this.Init(setting, type);
            }
            catch
            {
                this.Close();
                throw;
            }

        }
        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(DbfSetting setting, ShapeTypes type)
        {
            // InitShp must come before any Write, since it creates the ShpHeader that Write
            // updates; InitDbf builds the DbfHeader whose field list shapes every record.
            InitShp(type);
            InitDbf(setting);
            InitShx();
        }
        /// <summary>
        /// ストリームオープン
        /// </summary>
        public void Open(string path)
        {
            // FileMode.Create overwrites existing files of the same name; upper-case extensions
            // are appended to the extensionless path.
            fsshp = new FileStream(path + ".SHP", FileMode.Create, FileAccess.Write);
            fsshx = new FileStream(path + ".SHX", FileMode.Create, FileAccess.Write);
            fsdbf = new FileStream(path + ".DBF", FileMode.Create, FileAccess.Write);
            fsprj = new FileStream(path + ".PRJ", FileMode.Create, FileAccess.Write);
            // false means overwrite rather than append.
            swcpg = new StreamWriter(path + ".CPG", false);
        }
        /// <summary>
        /// ストリームクローズ
        /// </summary>
        public void Close()
        {
            // The null-conditional calls allow closing after a partial Open.
            fsshp?.Close();
            fsshx?.Close();
            fsdbf?.Close();
            fsprj?.Close();
            swcpg?.Close();
        }
        /// <summary>
        /// 終了処理
        /// </summary>
        public void Terminate()
        {
            // Headers are written last because the file lengths, the bounding box and the record
            // count are known only after all records are written. The streams are closed even when
            // WriteHeader throws, and a later Dispose does not terminate again.
            disposedValue = true;
            try
            {
                // With no records written, WriteHeader throws ShapeException; the finally still
                // closes every stream and the exception reaches the caller.
                WriteHeader();
            }
            finally
            {
                Close();
            }
        }
        /// <summary>
        /// ポリゴンの書き込み
        /// </summary>
        public void Write(ShpPolygon polygon)
        {
            // The type is checked before a record number is taken, so a rejected shape leaves no
            // gap in the numbering.
            if (shpType != ShapeTypes.Polygon)
            {
                throw new Exception.ShapeException() { ShapeMessage = "illegal shape type." };
            }

            // Numbers start at 1 and follow call order; objectCount also becomes the DBF record
            // count at the end.
            polygon.RecordNo = GetRecordNo();

            shphead.SetMinMax(polygon.Xmin, polygon.Ymin, polygon.Xmax, polygon.Ymax);

            // WriteShp must run before WriteShx because it sets Shx.Offset from the .shp position.
            this.WriteShp(polygon);
            this.WriteDbf(polygon, dbfhead);
            this.WriteShx(polygon.Shx);
        }
        /// <summary>
        /// ポイントの書き込み
        /// </summary>
        public void Write(ShpPoint point)
        {
            if (shpType != ShapeTypes.Point)
            {
                throw new Exception.ShapeException() { ShapeMessage = "illegal shape type." };
            }

            point.RecordNo = GetRecordNo();

            shphead.SetMinMax(point.Xmin, point.Ymin, point.Xmax, point.Ymax);

            this.WriteShp(point);
            this.WriteDbf(point, dbfhead);
            this.WriteShx(point.Shx);
        }
        /// <summary>
        /// ヘッダーの書き込み
        /// </summary>
        public void WriteHeader()
        {
            // Headers overwrite the start of each file after the records. The .shx header reuses
            // the .shp header object, and only its FileLength is recomputed from the .shx stream.
            WriteShpHeader(shphead);
            WriteDbfHeader(dbfhead, objectCount);
            WriteShxHeader(shphead);
            WritePrj();
            WriteCpg();
        }
        #endregion

        #region プライベート関数
        /// <summary>
        /// shp
        /// </summary>
        private void InitShp(ShapeTypes type)
        {
            // Creating the header here gives later Write calls the object they pass each bounding
            // box to.
            shphead = new ShpHeader() { ShapeType = type };
            //ポインタをヘッダーレードの最終から
            SeekOffset(fsshp, 100);
        }
        /// <summary>
        /// shpヘッダー情報の書き込み
        /// </summary>
        /// <param name="header">shpヘッダー</param>
        private void WriteShpHeader(ShpHeader header)
        {
            // The guards turn a header write into a no-op when Open or Init did not get this far.
            if (fsshp == null)
            {
                return;
            }

            if (header == null)
            {
                return;
            }

            WriteHeader(fsshp, header);
        }
        /// <summary>
        /// ポリゴンの書き込み
        /// </summary>
        private void WriteShp(ShpPolygon polygon)
        {
            byte[] buf = polygon.ToBytes();

            // The offset is taken before writing, in 16-bit words: the first record at byte 100 is
            // stored as 50.
            polygon.Shx.Offset = (int)fsshp.Position / 2;
            fsshp.Write(buf, 0, buf.Length);
        }
        /// <summary>
        /// ポイントの書き込み
        /// </summary>
        private void WriteShp(ShpPoint point)
        {
            byte[] buf = point.ToBytes();

            point.Shx.Offset = (int)fsshp.Position / 2;
            fsshp.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// 文字セットの書き込み
        /// </summary>
        /// <returns></returns>
        private void WriteCpg()
        {
            // The .cpg holds the code page number as plain text, matching the encoding used for
            // attributes.
            swcpg.Write("932");
        }

        /// <summary>
        /// dbf
        /// </summary>
        private void InitDbf(DbfSetting setting)
        {
            dbfhead = new DbfHeader(setting);
            // This size must equal DbfHeader.HeaderBytes (32 + 32 per field + 1), or records would
            // not start where the header says; two fields give 97.
            int headerSize = GetDbfHeaderSize(dbfhead.FieldHed.Count);

            //ポインタをヘッダーの直後へ
            fsdbf.Seek(headerSize, SeekOrigin.Begin);
        }
        /// <summary>
        /// dbfヘッダーのバイト数
        /// </summary>
        private int GetDbfHeaderSize(int attributeCount)
        {
            return 32 + 32 * attributeCount + 1;
        }
        /// <summary>
        /// dbfヘッダー情報の書き込み
        /// </summary>
        /// <param name="header">dbfヘッダー</param>
        private void WriteDbfHeader(DbfHeader header, int objCount)
        {
            if (fsdbf == null)
            {
                return;
            }

            if (header == null)
            {
                return;
            }

            //オブジェクト数
            dbfhead.RecordCnt = objCount;
            // The header is encoded with the attribute encoding, so field names use the code page
            // written to the .cpg.
            var bytes = header.ToBytes(DbfEnc);

            // Rewinding to 0 overwrites the header area InitDbf left empty; afterwards the stream
            // stays at the end of the header.
            fsdbf.Seek(0, SeekOrigin.Begin);
            fsdbf.Write(bytes, 0, bytes.Length);
        }
        /// <summary>
        /// dbfへの属性書き込み
        /// </summary>
        /// <param name="shp">図形</param>
        /// <param name="header">dbfヘッダー</param>
        private void WriteDbf<T>(T shp, DbfHeader header) where T : ShpObject
        {
            //削除フラグは1バイト
            int destOffset = 1;

            //空バイトで初期化
            var fbytes = Enumerable.Repeat((byte)' ', header.RecordBytes).ToArray();

            //各フィールド属性を書き込み
            for (int count = 0; count < header.FieldHed.Count; count++)
            {
                // Attributes are matched to fields by position, so shp.Attributes must hold at
                // least one value per field, in the order the fields were added.
                var field = header.FieldHed[count];
                byte fLen = field.FieldLength;

                //属性のバイトを取得
                var buf = ToAttributeBytes(shp.Attributes[count], field, DbfEnc);

                //レコードにコピー
                var copyLen = Math.Min(buf.Length, fLen);

                // Values are right-aligned and padded with leading spaces, and a value longer than
                // the field keeps only its first bytes. For an 8-byte field and "123", fillLen is
                // 5, so the bytes land at positions 5-7 of the field.
                int fillLen = fLen - copyLen;
                var copyOffset = destOffset + fillLen;

                // copyOffset is a scratch copy, so BlockCopy advancing it does not disturb
                // destOffset.
                Endian.BlockCopy(buf, Endian.EndianType.Little, 0, fbytes, ref copyOffset, copyLen);

                // Stepping by the field length, not the copied length, keeps each field at its
                // fixed column; byte 0 stays a space, the not-deleted flag.
                destOffset += fLen;
            }

            //レコードを書き込み
            fsdbf.Write(fbytes, 0, fbytes.Length);
        }

        /// <summary>
        /// shx
        /// </summary>
        private void InitShx()
        {
            //ポインタをヘッダーレードの最終から
            SeekOffset(fsshx, 100);
        }
        /// <summary>
        /// shxヘッダー情報の書き込み
        /// </summary>
        /// <param name="header">shxヘッダー</param>
        private void WriteShxHeader(ShpHeader header)
        {
            if (fsshx == null)
            {
                return;
            }

            if (header == null)
            {
                return;
            }

            WriteHeader(fsshx, header);
        }
        /// <summary>
        /// shxファイルの書き込み
        /// </summary>
        private void WriteShx(ShxObject shx)
        {
            byte[] buf = shx.ToBytes();

            fsshx.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// Prjファイルの書き込み
        /// </summary>
        /// <returns>正常:0,異常:-1</returns>
        public int WritePrj()
        {
            // The coordinate system text is fixed, so each .prj is the same whatever coordinates
            // the data holds.
            string sinfo = "GEOGCS[\"JGD2000\",DATUM[\"D_JGD_2000\",SPHEROID[\"GRS_1980\",6378137,298.257222101]],PRIMEM[\"Greenwich\",0],UNIT[\"Degree\",0.017453292519943295]]";

            //特に開始文字等は無し
            byte[] bytes = PrjEnc.GetBytes(sinfo);

            fsprj.Write(bytes, 0, bytes.Length);

            // Always 0; failures surface as exceptions from the stream.
            return 0;
        }

        private void WriteHeader(FileStream fs, ShpHeader header)
        {
            // Saving and restoring the position keeps the header write from moving the stream.
            long position = fs.Position;
            fs.Seek(0, SeekOrigin.End);

            // The length is stored in 16-bit words: a 228-byte file gives 114. Seeking past the
            // header in Init does not extend the file, so a stream with no records has length 0
            // and is rejected.
            header.FileLength = (uint)fs.Position / 2;

            if (header.FileLength == 0)
            {
                //ボディがない場合、エラー
                throw new Exception.ShapeException() { ShapeMessage = "data does not exist." };
            }

            var bytes = header.ToBytes();

            fs.Seek(0, SeekOrigin.Begin);
            fs.Write(bytes, 0, bytes.Length);
            fs.Seek(position, SeekOrigin.Begin);
        }
        private byte[] ToAttributeBytes(string value, DbfFieldHed header, Encoding enc)
        {
            var attribute = ToAttribute(value, header);

            return enc.GetBytes(attribute);
        }
        private string ToAttribute(string value, DbfFieldHed header)
        {
            AttributeType type = header.FieldType;

            if (type == AttributeType.CHAR)
            {
                return value;
            }
            else if (AttributeType.FLOAT == type || AttributeType.NUMBER == type)
            {
                // Fields with decimals are formatted through double, so "3.14159" with 2 decimals
                // becomes "3.14". Without decimals the text must parse as a whole number, so
                // "12.5" throws FormatException.
                if (0 < header.DecimalLength)
                {
                    // Formats the value with exactly DecimalLength digits in the invariant culture,
                    // as DBF numbers use '.'. Parse throws on text that is not numeric.
                    return double.Parse(value, CultureInfo.InvariantCulture).ToString("F" + header.DecimalLength, CultureInfo.InvariantCulture);
                }
                else
                {
                    return long.Parse(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                }
            }

            // DATE, LOGICAL and MEMO values pass through unchanged, like CHAR.
            return value;
        }
        private void SeekOffset(FileStream fs, int offset)
        {
            // Seeks only forward; a stream already past the offset stays where it is.
            if (fs.Position < offset)
            {
                fs.Seek(offset, SeekOrigin.Begin);
            }
        }
        private int GetRecordNo()
        {
            objectCount += 1;
            return objectCount;
        }
        #endregion

        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        /// <summary>
        /// Terminate sets disposedValue itself, so Dispose after an explicit Terminate does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Terminate();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを Dispose(bool disposing) に記述します。
            Dispose(true);
        }
        #endregion
    }
}
