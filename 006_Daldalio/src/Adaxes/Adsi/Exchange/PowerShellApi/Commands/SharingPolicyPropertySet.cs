/*
 * Adds three read-only sharing-policy values to the configuration-object properties: Enabled and
 * Default without a converter, and Domains with StringsConverter.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class SharingPolicyPropertySet : ConfigurationObjectPropertySet
{
private const string EnabledName = "Enabled";
private const string DefaultName = "Default";
private const string DomainsName = "Domains";

	public SharingPolicyPropertySet()
	{
		Properties.Add(EnabledName, new PSProperty(EnabledName));
		Properties.Add(DefaultName, new PSProperty(DefaultName));
		Properties.Add(DomainsName, new PSProperty(DomainsName, PrimitivesPSPropertyConverter.StringsConverter));
	}

	public bool? Enabled
	{
		// Reads Value with a direct cast rather than GetValueAs, so a stored value of another type
		// throws InvalidCastException.
		get { return (bool?)Properties[EnabledName].Value; }
	}

	public bool? Default
	{
		get { return (bool?)Properties[DefaultName].Value; }
	}

	public string[] Domains
	{
		get { return (string[])Properties[DomainsName].Value; }
	}
}
