/*
 * Reads a shapefile set record by record. The .shx index gives each record's position in the .shp,
 * and the .dbf supplies that record's attributes in the same order. The constructor opens the
 * streams, then Init reads the .shp and DBF headers and leaves each stream just past its header.
 * Each Read<T> call therefore consumes the next index entry and the next DBF record together.
 * Disposing closes every stream.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ShapeLib.Entity;
using System.IO;

namespace ShapeLib
{
    public class ShapeReader : IDisposable
    {
        #region ローカル変数
        /// <summary>
        /// ファイルパス
        /// </summary>
        private String filePath;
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
        #endregion

        #region プロパティ
        /// <summary>
        /// DBFヘッダーオブジェクト
        /// </summary>
        public DbfHeader DbfHead { get; set; }
        /// <summary>
        /// shpファイルの有効バイト数
        /// </summary>
        public Int32 FileLength { get; set; }
        /// <summary>
        /// shp形状タイプ
        /// </summary>
        public ShapeTypes ShpType { get; set; }
        /// <summary>
        /// 属性用エンコード
        /// </summary>
        public Encoding DbfEnc { get; set; } = Encoding.GetEncoding(932);
        #endregion

        #region メソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ShapeReader(string path)
        {
            this.filePath = path;
            // Open must run before Init, since Init seeks within all four streams. On a failure the
            // streams already open are closed, as no instance is returned to dispose.
            try
            {
                Open(path);
                Init();
            }
            catch
            {
                Close();
                throw;
            }
        }
        /// <summary>
        /// ストリームオープン
        /// </summary>
        public void Open(string path)
        {
            // The path is passed without an extension and upper-case extensions are appended, or
            // lower-case ones where only those exist; all four files must exist or ShapeException
            // is thrown.
            fsshp = OpenFile(path + ".SHP");
            fsshx = OpenFile(path + ".SHX");
            fsdbf = OpenFile(path + ".DBF");
            fsprj = OpenFile(path + ".PRJ");
        }
        /// <summary>
        /// ファイルのオープン
        /// </summary>
        private FileStream OpenFile(string filePath)
        {
            // Only the extension is lower-cased: for "data/Roads.SHP" the fallback is
            // "data/Roads.shp", and the base name keeps its case.
            var lowerPath = System.IO.Path.ChangeExtension(filePath, System.IO.Path.GetExtension(filePath).ToLowerInvariant());
            if (!System.IO.File.Exists(filePath) && System.IO.File.Exists(lowerPath))
            {
                filePath = lowerPath;
            }
            // Checking existence first turns a missing file into ShapeException naming it, rather
            // than the FileNotFoundException FileStream would raise.
            if (!System.IO.File.Exists(filePath))
            {
                var fileName = System.IO.Path.GetFileName(filePath);
                throw new Exception.ShapeException()
                {
                    ShapeMessage = string.Format("{0} が存在しません。", fileName)
                };
            }
            return new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        }
        /// <summary>
        /// ストリームクローズ
        /// </summary>
        public void Close()
        {
            // The null-conditional calls let Close run after a partial Open, when later streams
            // were never assigned.
            fsshp?.Close();
            fsshx?.Close();
            fsdbf?.Close();
            fsprj?.Close();
        }
        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            //各ファイルポインタをヘッダーレコード以降に移動
            //shpファイル
            FileLength = ReadFileLength();
            // The shape type decides which record reader Read<T> uses.
            ShpType = ReadShpShapeType();
            //dbfファイル
            DbfHead = ReadDbfHeader();
            // InitShp and InitDbf must follow the header reads, which move the stream positions;
            // InitDbf also needs DbfHead.HeaderBytes to know where records begin.
            InitShp();
            InitDbf();
            //shxファイル
            InitShx();
            //prjファイル
            InitPrj();
        }
        /// <summary>
        /// 終了処理
        /// </summary>
        public void Terminate()
        {
            Close();
        }
        /// <summary>
        /// １レコード読み込む
        /// </summary>
        /// <returns>図形がなければnull</returns>
        public T Read<T>() where T : ShpObject, new()
        {
            // Null comes only when ShpType is neither Point nor Polygon or the record is not a T;
            // past the last index entry, the index read throws ShapeException.
            var ret = default(T);
            if (ShpType == ShapeTypes.Point)
            {
                ret = ReadPoint() as T;
            }
            else if (ShpType == ShapeTypes.Polygon)
            {
                ret = ReadPolygon() as T;
            }

            return ret;
        }
        /// <summary>
        /// ポイント情報を読み込む
        /// </summary>
        private ShpPoint ReadPoint()
        {
            //shxファイルからオフセットとコンテンツの長さを取得
            var offset = ReadShxOffset() * 2;
            // The index stores offsets in 16-bit words, doubled above into bytes: 50 words is byte
            // 100, the first record. The content length is read only to move the .shx stream to
            // the next 8-byte entry; its value is discarded.
            ReadShxContentLength();

            /* SHPファイルのオフセット位置に移動 */
            var point = ReadShpRecordHeader<ShpPoint>(offset);
            // After the record header, point content is the shape type, then X and Y, all
            // little-endian.
            point.Type = (ShapeTypes)ReadInt(fsshp, 0, Endian.EndianType.Little);

            /* X,Yを読み込む */
            var x = ReadDouble(fsshp, 0, Endian.EndianType.Little);
            var y = ReadDouble(fsshp, 0, Endian.EndianType.Little);
            point.Point = new Entity.Coordinate(x, y);

            // The DBF stream is read sequentially, so these attributes belong to this shape only
            // while records are read in index order from the first.
            point.Attributes = ReadDbfFields();

            return point;
        }
        private ShpPolygon ReadPolygon()
        {
            //shxファイルからオフセットとコンテンツの長さを取得
            var offset = ReadShxOffset() * 2;
            // As in ReadPoint, only the offset is used; the length just advances the index.
            ReadShxContentLength();

            /* SHPファイルのオフセット位置に移動 */
            var polygon = ReadShpRecordHeader<ShpPolygon>(offset);
            polygon.Type = (ShapeTypes)ReadInt(fsshp, 0, Endian.EndianType.Little);

            polygon.Xmin = ReadDouble(fsshp, 0, Endian.EndianType.Little);
            polygon.Ymin = ReadDouble(fsshp, 0, Endian.EndianType.Little);
            polygon.Xmax = ReadDouble(fsshp, 0, Endian.EndianType.Little);
            polygon.Ymax = ReadDouble(fsshp, 0, Endian.EndianType.Little);

            polygon.NumParts = ReadInt(fsshp, 0, Endian.EndianType.Little);
            polygon.NumPoints = ReadInt(fsshp, 0, Endian.EndianType.Little);

            // Parts holds the starting index into Points of each ring; with Parts [0, 5], points
            // 0-4 form the first ring and the rest the second.
            polygon.Parts = new List<Int32>();
            for (int cnt = 0; cnt < polygon.NumParts; cnt++)
            {
                var part = ReadInt(fsshp, 0, Endian.EndianType.Little);
                polygon.Parts.Add(part);
            }

            polygon.Points = new List<Entity.Coordinate>();
            // Each point is two doubles, so 10 points consume 160 bytes.
            for (int cnt = 0; cnt < polygon.NumPoints; cnt++)
            {
                var x = ReadDouble(fsshp, 0, Endian.EndianType.Little);
                var y = ReadDouble(fsshp, 0, Endian.EndianType.Little);
                var c = new Entity.Coordinate(x, y);
                polygon.Points.Add(c);
            }

            //属性
            polygon.Attributes = ReadDbfFields();

            return polygon;
        }
        /// <summary>
        /// shpファイルの準備
        /// </summary>
        private void InitShp()
        {
            //ポインタをヘッダーレードの最終から
            fsshp.Seek(100, SeekOrigin.Begin);
        }
        /// <summary>
        /// 全体ファイル長さ(2バイト単位)
        /// shpヘッダーから取得
        /// </summary>
        private Int32 ReadFileLength()
        {
            //ポインタをファイル長のところに移動
            fsshp.Seek(24, SeekOrigin.Begin);

            //4バイトをint型に変換 

            return ReadInt(fsshp, 0, Endian.EndianType.Big);
        }
        /// <summary>
        /// 図形タイプの読み込み
        /// </summary>
        private ShapeTypes ReadShpShapeType()
        {
            //ポインタを図形タイプに移動
            fsshp.Seek(32, SeekOrigin.Begin);
            //4バイトをInt32型に変換
            // Values outside the enum are cast through unchanged rather than rejected.
            return (ShapeTypes)ReadInt(fsshp, 0, Endian.EndianType.Little);
        }
        /// <summary>
        /// shpレコードヘッダー読み込み
        /// </summary>
        /// <param name="offset">読み込みオフセット</param>
        /// <returns>T</returns>
        private T ReadShpRecordHeader<T>(int offset) where T : ShpObject, new()
        {
            var record = new T();

            //OFFSET値に移動
            fsshp.Seek(offset, SeekOrigin.Begin);

            //レコード番号と単位をバイトに(2バイト単位)
            record.RecordNo = ReadInt(fsshp, 0, Endian.EndianType.Big);
            // Record number and content length are big-endian, unlike the content; the length is
            // in 16-bit words, so 10 becomes 20 bytes.
            record.ContentsLength = ReadInt(fsshp, 0, Endian.EndianType.Big) * 2;

            return record;
        }
        /// <summary>
        /// DBFファイルの準備
        /// </summary>
        private void InitDbf()
        {
            //ポインタをヘッダーレードの最終から
            fsdbf.Seek(DbfHead.HeaderBytes, SeekOrigin.Begin);
        }
        /// <summary>
        /// DBFヘッダーの取得
        /// </summary>
        /// <returns>DBFヘッダー</returns>
        public DbfHeader ReadDbfHeader()
        {
            // Only record count, header size, record size and field descriptors are filled; the
            // flag and date bytes are not read.
            var dbfHed = new DbfHeader();
            // Each reader seeks absolutely, so the only ordering need is that HeaderBytes is known
            // before the descriptors are read.
            dbfHed.RecordCnt = ReadDbfRecordCnt();
            dbfHed.HeaderBytes = ReadDbfHeaderBytes();
            dbfHed.RecordBytes = ReadDbfRecordBytes();
            dbfHed.FieldHed = ReadDbfFieldHeader(dbfHed.HeaderBytes);

            return dbfHed;
        }
        /// <summary>
        /// DBFフィールドレコードヘッダーの取得
        /// </summary>
        /// <returns>DBFフィールドレコードヘッダーのリスト</returns>
        public List<DbfFieldHed> ReadDbfFieldHeader(ushort headerSize)
        {
            var fields = new List<DbfFieldHed>();

            var fieldIndex = 32;
            var fieldLength = 32;
            // HeaderBytes 129 gives fieldEnd 96, so descriptors at 32, 64 and 96 are read: three
            // fields, stopping before the terminator byte.
            var fieldEnd = headerSize - fieldLength - 1;

            fsdbf.Seek(fieldIndex, SeekOrigin.Begin);

            int cnt = fieldIndex;

            while (cnt <= fieldEnd)
            {
                //　フィールド名を取得
                var bytes = Read(fsdbf, 0, fieldLength);
                // DbfEnc is used here during construction, so assigning it afterwards changes how
                // attribute values are decoded, but not the field names.
                var nameStr = DbfEnc.GetString(bytes, 0, 11);
                var typeStr = DbfEnc.GetString(bytes, 11, 1);
                // In each descriptor byte 11 is the type letter, byte 16 the field length and byte
                // 17 the decimal count.
                var fieldHed = new DbfFieldHed()
                {
                    FieldName = nameStr.TrimEnd('\0').TrimEnd(),
                    FieldType = ToAttributeType(typeStr),
                    FieldLength = bytes[16],
                    DecimalLength = bytes[17]
                };
                fields.Add(fieldHed);

                cnt += fieldLength;
            }
            return fields;
        }
        /// <summary>
        /// 属性種類(文字列)を属性タイプ(enum)に変換
        /// </summary>
        /// <param name="type">属性種類文字列</param>
        /// <returns>属性タイプ(enum)</returns>
        public AttributeType ToAttributeType(string type)
        {
            // A type letter matching none of these labels falls back to CHAR, so such fields are
            // still read as text of their stored length.
            var list = new AttributeType[] { AttributeType.CHAR, AttributeType.DATE, AttributeType.FLOAT, AttributeType.NUMBER, AttributeType.LOGICAL, AttributeType.MEMO };

            var ret = AttributeType.CHAR;

            foreach (var at in list)
            {
                if (CharLabeledEnumAttribute.GetLabel(at).ToString().Equals(type))
                {
                    ret = at;
                    break;
                }
            }

            return ret;
        }
        /// <summary>
        /// dbfファイルからレコード数を読み込む
        /// </summary>
        /// <returns></returns>
        public Int32 ReadDbfRecordCnt()
        {
            // DBF header bytes 4-7 hold the record count.
            fsdbf.Seek(4, SeekOrigin.Begin);

            return ReadInt(fsdbf, 0, Endian.EndianType.Little);
        }
        /// <summary>
        /// dbfファイルからヘッダーバイト数を読み込む
        /// </summary>
        private UInt16 ReadDbfHeaderBytes()
        {
            // This size covers the whole header including the terminator, and is also where the
            // first record starts.
            fsdbf.Seek(8, SeekOrigin.Begin);
            return ReadUShort(fsdbf, 0, Endian.EndianType.Little);
        }
        /// <summary>
        /// dbfファイルからレコード単位バイト数を読み込む
        /// </summary>
        private UInt16 ReadDbfRecordBytes()
        {
            // The record size includes the one-byte deletion flag.
            fsdbf.Seek(10, SeekOrigin.Begin);
            return ReadUShort(fsdbf, 0, Endian.EndianType.Little);
        }
        /// <summary>
        /// 属性の読み込み
        /// </summary>
        /// <returns></returns>
        private List<string> ReadDbfFields()
        {
            var ret = new List<string>();

            //1バイト削除マークのスキップ
            Read(fsdbf, 0, 1);
            // The flag byte just read is discarded, so records marked deleted come back like any
            // other. Fields are then read back to back in descriptor order, each decoded whole and
            // trimmed at both ends, so right-aligned numbers lose their leading spaces.
            foreach (var dhed in DbfHead.FieldHed)
            {
                var len = dhed.FieldLength;
                var bytes = Read(fsdbf, 0, len);
                string line = DbfEnc.GetString(bytes);
                ret.Add(line.Trim());
            }
            return ret;
        }

        /// <summary>
        /// shx関係
        /// </summary>
        private void InitShx()
        {
            //ポインタをヘッダーレードの最終から
            fsshx.Seek(100, SeekOrigin.Begin);
        }
        /// <summary>
        /// shxファイルのオフセットを読み込む
        /// </summary>
        private Int32 ReadShxOffset()
        {
            // Each .shx entry is eight bytes: this big-endian offset in 16-bit words, then the
            // content length, so the two reads must stay paired.
            return ReadInt(fsshx, 0, Endian.EndianType.Big);
        }
        /// <summary>
        /// shxファイルのコンテンツを読み込む
        /// </summary>
        private Int32 ReadShxContentLength()
        {
            return ReadInt(fsshx, 0, Endian.EndianType.Big);
        }
        /// <summary>
        /// 座標系指定ファイルの準備
        /// </summary>
        private void InitPrj()
        {
        }
        #endregion

        #region ユーティリティ
        private static UInt16 ReadUShort(FileStream fs, int offset, Endian.EndianType en)
        {
            // offset is the position in the fresh buffer, not in the file; every caller passes 0
            // and reads from the stream's current position.
            return Endian.ToUShort(Read(fs, offset, 2), en);
        }

        private static int ReadInt(FileStream fs, int offset, Endian.EndianType en)
        {
            return Endian.ToInt(Read(fs, offset, 4), en);
        }

        private static double ReadDouble(FileStream fs, int offset, Endian.EndianType en)
        {
            return Endian.ToDouble(Read(fs, offset, 8), en);
        }

        private static byte[] Read(FileStream fs, int offset, int length)
        {
            byte[] bytes = new byte[length];
            // One Read call must fill the buffer; any shorter result, including 0 at end of file,
            // becomes ShapeException.
            var rSize = fs.Read(bytes, offset, length);
            if (rSize != length)
            {
                var se = new Exception.ShapeException();
                se.ShapeMessage = string.Format("read size error. (file:{0}, offset:{1}, expected:{2}, actual:{3})", fs.Name, offset, length, rSize);
                throw se;
            }
            return bytes;
        }

        #endregion

        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls close the streams only once.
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
