/*
 * String names used in license data: license type values, element names of the license document,
 * and the name, type and value attributes of a trait.
 */
namespace Daldalio.Adaxes.Licensing;

internal static class AdaxesLicenseConstants
{
	internal const string TraitUserNumber = "user.number";

	internal const string TypeStandard = "Standard";

	internal const string TypeUnlimited = "Unlimited";

	internal const string ElementLicense = "license";

	internal const string ElementDigitalSignature = "digitalsignature";

	internal const string ElementId = "id";

	internal const string ElementType = "type";

	internal const string ElementProductVersion = "productversion";

	internal const string ElementCommercialName = "commercialname";

	/// <summary>
	/// Unlike every other element name here, issueDate uses camel case; keep that exact casing.
	/// </summary>
	internal const string ElementIssueDate = "issueDate";

	internal const string ElementUpgradeProtection = "upgradeprotection";

	internal const string ElementNotAfter = "notafter";

	internal const string ElementOwnerName = "ownername";

	internal const string ElementCompany = "company";

	internal const string ElementEmail = "email";

	internal const string ElementDetails = "details";

	internal const string ElementFeatures = "features";

	internal const string ElementFeature = "feature";

	internal const string AttrTraitName = "name";

	/// <summary>
	/// ElementType and AttrTraitType share the string type; they differ only as element versus
	/// attribute.
	/// </summary>
	internal const string AttrTraitType = "type";

	internal const string AttrTraitValue = "value";
}
