namespace Daldalio.Adaxes.Web.Core.Directory.Dto;

/// <summary>
/// Represents the type code for a detailed computer type.
/// </summary>
public enum DirectoryComputerType
{
    /// <summary>
    /// One of these:
    /// DC_ACCOUNT.ACCOUNT_TYPE_SERVER
    /// DC_ACCOUNT.ACCOUNT_TYPE_WORKSTATION
    /// DC_ACCOUNT.ACCOUNT_TYPE_UNKNOWN.
    /// </summary>
    WorkstationOrServer = 0,

    /// <summary>
    /// Represents DC_ACCOUNT.ACCOUNT_TYPE_DOMAIN_CTRL.
    /// </summary>
    DomainController = 1,
}
