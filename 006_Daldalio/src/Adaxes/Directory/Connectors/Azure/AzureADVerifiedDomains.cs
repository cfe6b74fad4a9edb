/*
 * Plain holder of a domain name array plus default and initial names, marked [Serializable] so
 * instances can go through binary serialization.
 */
using System;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

[Serializable]
internal class AzureADVerifiedDomains
{
    public string[] AllDomains { get; }

    public string DefaultDomain { get; }

    public string InitialDomain { get; }

    public AzureADVerifiedDomains(string[] allDomains, string defaultDomain, string initialDomain)
    {
        AllDomains = allDomains;
        DefaultDomain = defaultDomain;
        InitialDomain = initialDomain;
    }
}
