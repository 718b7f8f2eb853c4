/// <summary>
/// Output mode
/// </summary>
public enum OutputMode
{
    /// <summary>
    /// SHP file (Shapefile binary format)
    /// </summary>
    Spatialdata,
    /// <summary>
    /// CSV file (Comma seperated text mode)
    /// </summary>
    CSVExport,
}
