/*
 * Declares creating an auth configuration provider either by application name or by SAML provider
 * entity ID.
 */
namespace Daldalio.Adaxes.AccessControl.Auth
{
    interface IAuthConfigurationProviderFactory
    {
        AuthConfigurationProvider CreateByApplicationName(string appName);

        AuthConfigurationProvider CreateBySamlProviderEntityId(string providerEntityId);
    }
}
