/*
 * Lifetime choices for service registrations; PerDependency is 0 and the default.
 */
namespace Daldalio.Adaxes.Web.Core.Utils.DI
{
	public enum ServiceRegistrationScope
	{
		PerDependency,
		SingleInstance,
		PerLifetimeScope
	}
}
