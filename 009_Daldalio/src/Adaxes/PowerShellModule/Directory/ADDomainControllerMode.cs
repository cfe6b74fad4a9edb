namespace Daldalio.Adaxes.PowerShellModule.Directory;

/// <summary>
/// Lists the possible Active Directory domain controller mode values.
/// </summary>
public enum ADDomainControllerMode
{
    /// <summary>
    /// Windows 2000 domain controller mode.
    /// </summary>
    Windows2000 = 0,

    /// <summary>
    /// Windows Server 2003 domain controller mode.
    /// </summary>
    Windows2003 = 2,

    /// <summary>
    /// Windows Server 2008 domain controller mode.
    /// </summary>
    Windows2008 = 3,

    /// <summary>
    /// Windows Server 2008 R2 domain controller mode.
    /// </summary>
    Windows2008R2 = 4,

    /// <summary>
    /// Windows Server 2012 domain controller mode.
    /// </summary>
    Windows2012 = 5,

    /// <summary>
    /// Windows Server 2012 R2 domain controller mode.
    /// </summary>
    Windows2012R2 = 6,

    /// <summary>
    /// Windows Server 2016 domain controller mode.
    /// </summary>
    Windows2016 = 7,

    /// <summary>
    /// Unknown domain controller mode not listed among the known modes.
    /// </summary>
    Unknown = 8,
}
