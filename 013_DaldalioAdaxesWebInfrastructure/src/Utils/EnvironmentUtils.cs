/*
 * Reports the local computer's fully qualified DNS name, its site and its domain; the site and
 * domain come from native calls, each made with a null argument.
 */
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils;

public class EnvironmentUtils : IEnvironmentUtils
{
    public string GetCurrentComputerHost()
    {
        return AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;
    }

    public string GetCurrentComputerSite()
    {
        return SafeNativeMethods.GetSiteName(null);
    }

    public string GetCurrentComputerDomain()
    {
        return SafeNativeMethods.GetComputerDomainName(null);
    }
}
