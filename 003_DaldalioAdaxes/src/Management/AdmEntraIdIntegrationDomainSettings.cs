/*
 * Per-domain settings: the domain name is fixed at construction, while enabled flags and policy
 * identifiers for Windows and Mac devices can be set later without checks.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management;

[Serializable]
public class AdmEntraIdIntegrationDomainSettings : IAdmEntraIdIntegrationDomainSettings
{
    public AdmEntraIdIntegrationDomainSettings(string domainName)
    {
        this.DomainName = domainName;
    }

    /// <summary>
    /// The setter is private, so only the constructor assigns the domain name.
    /// </summary>
    public string DomainName { get; private set; }

    public bool WinDevicePolicyEnabled { get; set; }

    public string WinDevicePolicyId { get; set; }

    public bool MacDevicePolicyEnabled { get; set; }

    public string MacDevicePolicyId { get; set; }
}
