namespace Daldalio.Adaxes.PowerShellModule.Directory;

/// <summary>
/// Lists the possible Active Directory domain mode values.
/// </summary>
public enum ADDomainMode
{
    /// <summary>
    /// Windows 2000 domain mode.
    /// </summary>
    Windows2000Domain = 0,

    /// <summary>
    /// Windows Server 2003 interim domain mode.
    /// </summary>
    Windows2003InterimDomain = 1,

    /// <summary>
    /// Windows Server 2003 domain mode.
    /// </summary>
    Windows2003Domain = 2,

    /// <summary>
    /// Windows Server 2008 domain mode.
    /// </summary>
    Windows2008Domain = 3,

    /// <summary>
    /// Windows Server 2008 R2 domain mode.
    /// </summary>
    Windows2008R2Domain = 4,

    /// <summary>
    /// Windows Server 2012 domain mode.
    /// </summary>
    Windows2012Domain = 5,

    /// <summary>
    /// Windows Server 2012 R2 domain mode.
    /// </summary>
    Windows2012R2Domain = 6,

    /// <summary>
    /// Windows Server 2016 domain mode.
    /// </summary>
    Windows2016Domain = 7,

    /// <summary>
    /// Unknown domain mode not listed among the known modes.
    /// </summary>
    UnknownDomain = 8,
}
