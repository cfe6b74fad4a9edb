namespace Daldalio.Adaxes.PowerShellModule.Directory;

/// <summary>
/// Lists the possible Active Directory forest mode values.
/// </summary>
public enum ADForestMode
{
    /// <summary>
    /// Windows 2000 forest mode.
    /// </summary>
    Windows2000Forest = 0,

    /// <summary>
    /// Windows Server 2003 interim forest mode.
    /// </summary>
    Windows2003InterimForest = 1,

    /// <summary>
    /// Windows Server 2003 forest mode.
    /// </summary>
    Windows2003Forest = 2,

    /// <summary>
    /// Windows Server 2008 forest mode.
    /// </summary>
    Windows2008Forest = 3,

    /// <summary>
    /// Windows Server 2008 R2 forest mode.
    /// </summary>
    Windows2008R2Forest = 4,

    /// <summary>
    /// Windows Server 2012 forest mode.
    /// </summary>
    Windows2012Forest = 5,

    /// <summary>
    /// Windows Server 2012 R2 forest mode.
    /// </summary>
    Windows2012R2Forest = 6,

    /// <summary>
    /// Windows Server 2016 forest mode.
    /// </summary>
    Windows2016Forest = 7,

    /// <summary>
    /// Unknown forest mode not listed among the known modes.
    /// </summary>
    UnknownForest = 8,
}
