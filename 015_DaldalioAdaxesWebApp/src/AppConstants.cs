/*
 * Shared route strings: the configuration API prefix, the logo and favicon routes, and the
 * route-value key for the configuration name.
 */
namespace Daldalio.Adaxes.Web.App;

public static class AppConstants
{
    public const string ConfigurationRoutePrefix = "api/configurations";

    public const string LogoRoute = "logo";

    public const string FaviconRoute = "favicon";

    public const string ConfigurationNameRouteValueName = "configurationName";
}
