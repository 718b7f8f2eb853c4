/// <summary>
/// Typoe of ShapeType
/// </summary>
public enum ShapeTypes
{
    /// <summary>
    /// Null shape
    /// </summary>
    NullShape = 0,
    /// <summary>
    /// Point
    /// </summary>
    Point = 1,
    /// <summary>
    /// Polyline
    /// </summary>
    Polyline = 3,
    /// <summary>
    /// Polygon
    /// </summary>
    Polygon = 5,
    /// <summary>
    /// MultiPoint
    /// </summary>
    MultiPoint = 8,
    /// <summary>
    /// PointZ
    /// </summary>
    PointZ = 11,
    /// <summary>
    /// PolyLineZ
    /// </summary>
    PolyLineZ = 13,
    /// <summary>
    /// PolygonZ
    /// </summary>
    PolygonZ = 15,
    /// <summary>
    /// MultiPointZ
    /// </summary>
    MultiPointZ = 18,
    /// <summary>
    /// PointM
    /// </summary>
    PointM = 21,
    /// <summary>
    /// PolyLineM
    /// </summary>
    PolyLineM = 23,
    /// <summary>
    /// PolygonM
    /// </summary>
    PolygonM = 25,
    /// <summary>
    /// MultiPointM
    /// </summary>
    MultiPointM = 28,
    /// <summary>
    /// MultiPatch
    /// </summary>
    MultiPatch = 31,
}
