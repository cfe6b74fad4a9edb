/*
 * Form section kinds; value 5 has no member, so ExchangeProperties is 6 and AzureGroupSettings is
 * 10.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews
{
	public enum SectionType	// WI_SECTIONTYPE_ENUM
	{
		Unknown = 0,
		Properties,
		AdditionalProperties,
		MemberOf,
		Members,
		ExchangeProperties = 6,
		M365Properties,
		ChildObjects,
		MembershipType,
		AzureGroupSettings
	}
}
