using System.Xml.Linq;

namespace KmlLib.Node
{
    /// <summary>
    /// KMLノードの基底クラス
    /// </summary>
    public abstract class KmlNodeBase
    {
        /// <summary>
        /// 指定した名前空間で要素を作成
        /// </summary>
        /// <param name="xns">要素の名前空間</param>
        public abstract XElement GetElement(XNamespace xns);

        /// <summary>
        /// 名前空間付きの要素名
        /// </summary>
        /// <param name="xns">名前空間</param>
        /// <param name="name">要素名</param>
        protected XName CreateXName(XNamespace xns, string name)
        {
            return xns + name;
        }
    }
}
