/*
 * Builds the three form layouts for a user's own account: a read view, a modify form and a rename
 * form. Each layout is an array of property sections, and each section lists directory attribute
 * names in order. The single static method fills three out arrays, creating new objects on every
 * call. It reads no shared state other than the PhoneLinkPrefixDefault value. Section titles are
 * resource keys rather than display text, and each section's Editable flag decides whether its
 * attributes can be changed in that layout.
 */
#nullable enable

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Backend;
internal partial class SelfServiceWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreator
{
    /// <summary>
    /// Assigns all three out parameters unconditionally, so callers can use them straight away;
    /// none is ever null or empty. Every element is a DirectoryPropertiesSectionDto, upcast to the
    /// base section type the signature declares.
    /// </summary>
    private static void CreateFormsAndViewsForMyAccountOnPrem(
		out DirectoryObjectViewSectionDtoBase[] view,
		out DirectoryObjectViewSectionDtoBase[] modify,
		out DirectoryObjectViewSectionDtoBase[] rename)
	{
		// The view layout has seven sections. Three are editable: personal info, telephones and
		// other. Four are read-only: general, organization, address and account. An attribute such
		// as displayName or initials can appear here and also in the rename layout; the arrays are
		// built independently and nothing links their entries.
		view = 
			[
				new DirectoryPropertiesSectionDto {
					// Every section in all three layouts follows the same pattern: Title is a key
					// looked up elsewhere, Description is null, and HiddenByDefault is false. Only
					// Editable and Items vary between sections.
					Title = "Configuration.GeneralSectionTitle",
					Description = null,
					HiddenByDefault = false,

					Editable = false,

					Items = [
						new DirectoryPropertiesSectionItemDto { Name = "displayName" },
						new DirectoryPropertiesSectionItemDto { Name = "description" },
						new DirectoryPropertiesSectionItemDto { Name = "mail" },
					 ],
				 },
				 new DirectoryPropertiesSectionDto {
					Title = "Configuration.PersonalInfoSectionTitle",
					Description = null,
					HiddenByDefault = false,

					Editable = true,

					Items = [
						new DirectoryPropertiesSectionItemDto {
							// This is the only view item that uses the primary/secondary
							// parameters. The modify layout has no such parameters and lists
							// wWWHomePage and Url as two separate plain items instead.
							Name = "wWWHomePage",
							Parameters = new DirectoryPropertiesSectionItemPrimarySecondaryParamsDto() {
								DisplaySecondaryProperty = true,
							}
						 },
						new DirectoryPropertiesSectionItemDto { Name = "personalTitle" },
						new DirectoryPropertiesSectionItemDto { Name = "carLicense" },
						new DirectoryPropertiesSectionItemDto { Name = "homePostalAddress" },
					 ],
				 },
				 new DirectoryPropertiesSectionDto {
					Title = "Configuration.TelephonesSectionTitle",
					Description = null,
					HiddenByDefault = false,

					Editable = true,

					Items = [
						new DirectoryPropertiesSectionItemDto {
							// The six phone attributes from telephoneNumber to ipPhone each get
							// their own phone parameter object, all with the secondary flag set
							// and the shared PhoneLinkPrefixDefault link prefix. The info item
							// that closes the section has no parameters. In the modify layout,
							// each of these six is followed by its matching other-prefixed
							// attribute, for example telephoneNumber then otherTelephone.
							Name = "telephoneNumber",
							Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto() {
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault
							}
						 },
						new DirectoryPropertiesSectionItemDto {
							Name = "homePhone",
							Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto() {
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault
							}
						 },
						new DirectoryPropertiesSectionItemDto {
							Name = "mobile",
							Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto() {
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault
							}
						 },
						new DirectoryPropertiesSectionItemDto {
							Name = "facsimileTelephoneNumber",
							Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto() {
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault
							}
						 },
						new DirectoryPropertiesSectionItemDto {
							Name = "pager",
							Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto() {
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault
							}
						 },
						new DirectoryPropertiesSectionItemDto {
							Name = "ipPhone",
							Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto() {
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault
							}
						 },
						new DirectoryPropertiesSectionItemDto { Name = "info" },
					],
				 },
				 new DirectoryPropertiesSectionDto {
					Title = "Configuration.OrganizationSectionTitle",
					Description = null,
					HiddenByDefault = false,

					Editable = false,

					Items = [
						new DirectoryPropertiesSectionItemDto { Name = "title" },
						new DirectoryPropertiesSectionItemDto { Name = "department" },
						new DirectoryPropertiesSectionItemDto { Name = "physicalDeliveryOfficeName" },
						new DirectoryPropertiesSectionItemDto { Name = "company" },
						new DirectoryPropertiesSectionItemDto { Name = "manager" },
						new DirectoryPropertiesSectionItemDto { Name = "assistant" },
						new DirectoryPropertiesSectionItemDto { Name = "secretary" },
						new DirectoryPropertiesSectionItemDto { Name = "employeeType" },
						new DirectoryPropertiesSectionItemDto { Name = "employeeID" },
					 ],
				 },
				 new DirectoryPropertiesSectionDto {
					Title = "Configuration.AddressSectionTitle",
					Description = null,
					HiddenByDefault = false,

					Editable = false,

					Items = [
						new DirectoryPropertiesSectionItemDto { Name = "wkfield-address" },
						new DirectoryPropertiesSectionItemDto { Name = "postOfficeBox" },
					 ],
				 },
				 new DirectoryPropertiesSectionDto {
					Title = "Configuration.AccountSectionTitle",
					Description = null,
					HiddenByDefault = false,

					Editable = false,

					Items = [
						new DirectoryPropertiesSectionItemDto { Name = "userPrincipalName" },
						new DirectoryPropertiesSectionItemDto { Name = "sAMAccountName" },
						new DirectoryPropertiesSectionItemDto { Name = "accountExpires" },
						new DirectoryPropertiesSectionItemDto { Name = "wkfield-passwordExpiration" },
						new DirectoryPropertiesSectionItemDto { Name = "logonHours" },
						new DirectoryPropertiesSectionItemDto { Name = "homeDirectory" },
					 ],
				 },
				 new DirectoryPropertiesSectionDto {
					Title = "Configuration.OtherSectionTitle",
					Description = null,
					HiddenByDefault = false,

					Editable = true,

					Items = [
						new DirectoryPropertiesSectionItemDto { Name = "initials" },
						new DirectoryPropertiesSectionItemDto { Name = "middleName" },
						new DirectoryPropertiesSectionItemDto { Name = "generationQualifier" },
						new DirectoryPropertiesSectionItemDto { Name = "seeAlso" },
						new DirectoryPropertiesSectionItemDto { Name = "whenCreated" },
					 ],
				 },
				];
		// The modify layout has four sections, and every one is editable, including organization,
		// which is read-only in the view. It carries over only part of the view's attributes.
		// Organization keeps just physicalDeliveryOfficeName, assistant and secretary, and other
		// drops initials and whenCreated. The address and account sections are left out entirely.
		// None of the modify items sets Parameters.
		modify = 
			[
				new DirectoryPropertiesSectionDto {
					// The order differs from the view: personalTitle comes first here, and Url is
					// inserted after wWWHomePage. Reordering items changes only the sequence in
					// which they are listed in this array.
					Title = "Configuration.PersonalInfoSectionTitle",
					Description = null,
					HiddenByDefault = false,

					Editable = true,

					Items = [
						new DirectoryPropertiesSectionItemDto { Name = "personalTitle" },
						new DirectoryPropertiesSectionItemDto { Name = "wWWHomePage" },
						new DirectoryPropertiesSectionItemDto { Name = "Url" },
						new DirectoryPropertiesSectionItemDto { Name = "carLicense" },
						new DirectoryPropertiesSectionItemDto { Name = "homePostalAddress" },
						],
				 },
				 new DirectoryPropertiesSectionDto {
					Title = "Configuration.TelephonesSectionTitle",
					Description = null,
					HiddenByDefault = false,

					Editable = true,

					Items = [
						new DirectoryPropertiesSectionItemDto { Name = "telephoneNumber" },
						new DirectoryPropertiesSectionItemDto { Name = "otherTelephone" },
						new DirectoryPropertiesSectionItemDto { Name = "homePhone" },
						new DirectoryPropertiesSectionItemDto { Name = "otherHomePhone" },
						new DirectoryPropertiesSectionItemDto { Name = "mobile" },
						new DirectoryPropertiesSectionItemDto { Name = "otherMobile" },
						new DirectoryPropertiesSectionItemDto { Name = "facsimileTelephoneNumber" },
						new DirectoryPropertiesSectionItemDto { Name = "otherFacsimileTelephoneNumber" },
						new DirectoryPropertiesSectionItemDto { Name = "pager" },
						new DirectoryPropertiesSectionItemDto { Name = "otherPager" },
						new DirectoryPropertiesSectionItemDto { Name = "ipPhone" },
						new DirectoryPropertiesSectionItemDto { Name = "otherIpPhone" },
						new DirectoryPropertiesSectionItemDto { Name = "info" },
					],
				 },
				 new DirectoryPropertiesSectionDto {
					Title = "Configuration.OrganizationSectionTitle",
					Description = null,
					HiddenByDefault = false,

					Editable = true,

					Items = [
						new DirectoryPropertiesSectionItemDto { Name = "physicalDeliveryOfficeName" },
						new DirectoryPropertiesSectionItemDto { Name = "assistant" },
						new DirectoryPropertiesSectionItemDto { Name = "secretary" },
					],
				 },
				 new DirectoryPropertiesSectionDto {
					Title = "Configuration.OtherSectionTitle",
					Description = null,
					HiddenByDefault = false,

					Editable = true,

					Items = [
						new DirectoryPropertiesSectionItemDto { Name = "middleName" },
						new DirectoryPropertiesSectionItemDto { Name = "generationQualifier" },
						new DirectoryPropertiesSectionItemDto { Name = "seeAlso" },
					 ],
				 },
				];
		// The rename layout has two editable sections. The first holds only cn. The second holds
		// six attributes: givenName, sn, initials, displayName, userPrincipalName and
		// sAMAccountName. Several of these are read-only in the view's general and account
		// sections, so they become editable only through this layout.
		rename = 
			[
				new DirectoryPropertiesSectionDto {
					// This section uses its own rename title key, and its single cn item is kept
					// apart from the related-properties section that follows it.
					Title = "Configuration.RenameSectionTitle",
					Description = null,
					HiddenByDefault = false,

					Editable = true,

					Items = [
						new DirectoryPropertiesSectionItemDto { Name = "cn" },
					],
				 },
				 new DirectoryPropertiesSectionDto {
					Title = "Configuration.RelatedPropertiesSectionTitle",
					Description = null,
					HiddenByDefault = false,

					Editable = true,

					Items = [
						new DirectoryPropertiesSectionItemDto { Name = "givenName" },
						new DirectoryPropertiesSectionItemDto { Name = "sn" },
						new DirectoryPropertiesSectionItemDto { Name = "initials" },
						new DirectoryPropertiesSectionItemDto { Name = "displayName" },
						new DirectoryPropertiesSectionItemDto { Name = "userPrincipalName" },
						new DirectoryPropertiesSectionItemDto { Name = "sAMAccountName" },
					 ],
				 },
				];
		}
}
