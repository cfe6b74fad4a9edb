/*
 * Adds four dial plan values to the configuration-object properties and exposes them read-only.
 * URIType and VoIPSecurity use enum converters that are built once per type and shared by all
 * instances. Getters cast Value directly instead of calling GetValueAs.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class UMDialPlanPropertySet : ConfigurationObjectPropertySet
{
private static readonly EnumPSPropertyConverter UMUriTypeConverter        = new(typeof(UMUriType));
private static readonly EnumPSPropertyConverter UMVoIPSecurityTypeConverter = new(typeof(UMVoIPSecurityType));

private const string PhoneContextName = "PhoneContext";
private const string NumberOfDigitsInExtensionName = "NumberOfDigitsInExtension";
/// <summary>
/// The key string is URIType in capitals, while the C# property is named UriType.
/// </summary>
private const string UriTypeName = "URIType";
private const string VoIPSecurityName = "VoIPSecurity";

	public UMDialPlanPropertySet()
	{
		Properties.Add(PhoneContextName, new PSProperty(PhoneContextName));
		Properties.Add(NumberOfDigitsInExtensionName, new PSProperty(NumberOfDigitsInExtensionName, PrimitivesPSPropertyConverter.IntConverter));
		Properties.Add(UriTypeName, new PSProperty(UriTypeName, UMUriTypeConverter));
		Properties.Add(VoIPSecurityName, new PSProperty(VoIPSecurityName, UMVoIPSecurityTypeConverter));
	}

	public string PhoneContext
	{
		get { return (string)Properties[PhoneContextName].Value; }
	}

	public int? NumberOfDigitsInExtension
	{
		get { return (int?)Properties[NumberOfDigitsInExtensionName].Value; }
	}

	public UMUriType UriType
	{
		// The cast to a non-nullable enum needs Value to hold a boxed value of that enum. A null
		// Value throws on unboxing, unlike the nullable int above.
		get { return (UMUriType)Properties[UriTypeName].Value; }
	}

	public UMVoIPSecurityType VoIPSecurity
	{
		get { return (UMVoIPSecurityType)Properties[VoIPSecurityName].Value; }
	}
}
