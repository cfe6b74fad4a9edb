/*
 * Selects a domain or a tenant as the subject of app rights validation.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure;

internal enum EntraIdAppRightsValidationSubject
{
	Domain,
	Tenant
}
