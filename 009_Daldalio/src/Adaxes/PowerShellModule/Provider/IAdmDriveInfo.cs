using Daldalio.Adaxes.PowerShellModule.Core;

namespace Daldalio.Adaxes.PowerShellModule.Provider;

/// <summary>
/// Defines a wrapper interface for AdmDriveInfo class.
/// </summary>
interface IAdmDriveInfo : IDriveInfo
{
    /// <summary>
    /// Gets the desired ADS specifier format currently set with
    /// -PathFormat parameter.
    /// </summary>
    PathFormat PathFormat { get; }

    /// <summary>
    /// Gets the information about the specified server.
    /// </summary>
    /// <param name="server"></param>
    /// <returns></returns>
    ServerInfo GetServerInfo(string server);

    /// <summary>
    /// Performs canonical to X500 specifier name translation.
    /// </summary>
    /// <param name="canonicalName"></param>
    /// <param name="server"></param>
    /// <returns></returns>
    string TranslateCanonicalNameToDN(string canonicalName, string server);
}
