/*
 * Reports whether directory error messages should name the server, read from the cached service
 * configuration on each access.
 */
using global::Daldalio.Adaxes.Management;

#nullable disable
namespace Daldalio.Adaxes.Adsi;

internal class ServiceConfigDirectoryErrorExceptionBuilderSettings : IDirectoryErrorExceptionBuilderSettings
{
    public bool IncludeServerInErrorMessage
    {
        get
        {
            return (bool)ConfigurationParameterCache.Instance.GetParameter("Adsi.ShowServerInErrorMessages");
        }
    }
}
