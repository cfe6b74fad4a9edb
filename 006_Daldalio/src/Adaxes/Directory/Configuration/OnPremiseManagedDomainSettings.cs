/*
 * Adds the SSL usage setting to the common managed-domain settings, read either from the
 * configuration object or from explicit values.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Configuration;

internal class OnPremiseManagedDomainSettings : ManagedDomainSettings
{
	private readonly SslUsage sslUsage;

	public SslUsage SslUsage => sslUsage;

	public OnPremiseManagedDomainSettings(IAdmManagedDomain admManagedDomain)
		: base(admManagedDomain)
	{
		// The interop value is cast directly to SslUsage, with no range check.
		sslUsage = (SslUsage)admManagedDomain.SslUsage;
	}

	internal OnPremiseManagedDomainSettings(long lastKnownUsnChanged, string displayName, string[] sourceAnchors, SslUsage sslUsage)
		: base(lastKnownUsnChanged, displayName, sourceAnchors)
	{
		this.sslUsage = sslUsage;
	}
}
