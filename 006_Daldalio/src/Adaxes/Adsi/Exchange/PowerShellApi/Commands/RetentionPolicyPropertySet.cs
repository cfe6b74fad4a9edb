/*
 * Adds the retention policy's tag links to the configuration-object properties as one string-array
 * entry, converted with StringsConverter.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class RetentionPolicyPropertySet : ConfigurationObjectPropertySet
{
private const string RetentionPolicyTagLinksName = "RetentionPolicyTagLinks";

	public RetentionPolicyPropertySet()
	{
		Properties.Add(RetentionPolicyTagLinksName, new PSProperty(RetentionPolicyTagLinksName, PrimitivesPSPropertyConverter.StringsConverter));
	}

	/// <summary>
	/// This property has no setter.
	/// </summary>
	public string[] RetentionPolicyTagLinks
	{
		get { return Properties[RetentionPolicyTagLinksName].GetValueAs<string[]>(); }
	}
}
