/// <summary>
/// Indicates the load status.
/// </summary>
public enum LoadFlag
{
    /// <summary>
    /// Load success.
    /// </summary>
    SUCCESS = 1,

    /// <summary>
    /// Corresponding data does not exist.
    /// </summary>
    NODATA = -1,

    /// <summary>
    /// It has already been loaded.
    /// </summary>
    LOADED = -2,

    /// <summary>
    /// Inheritance conflict.
    /// </summary>
    DISABLECON = -3
}
