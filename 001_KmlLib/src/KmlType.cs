/*
 * Declares an enumeration with two values, Kml and Kmz.
 */
namespace KmlLib
{
    public enum KmlType
    {
        /// <summary>
        /// As the first member, Kml has value 0 and is the default.
        /// </summary>
        Kml,
        Kmz,
    }
}
