/*
 * Declares the settings of an O365 properties editor: visibility and enabled flags for each
 * section, toggles for the button panel and Save button, a tenant name, a license filter and a
 * location property pattern.
 */
namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.O365
{
	public interface IO365PropertiesEditor
	{
		bool ShowButtonPanel { get; set; }
		bool ShowSaveButton { get; set; }
		string TenantDisplayName { get; set; }
		bool TenantVisible { get; set; }
		bool LocationVisible { get; set; }
		bool LicensesVisible { get; set; }
		bool SignInStatusVisible { get; set; }
		bool DisplayOnlySpecificLicenses { get; set; }
		string[] VisibleLicenses { get; set; }
		bool LocationEnabled { get; set; }
		bool LicensesEnabled { get; set; }
		bool SignInStatusEnabled { get; set; }
		PropertyPatternItemInfo LocationPropertyPattern { get; set; }
	}
}
