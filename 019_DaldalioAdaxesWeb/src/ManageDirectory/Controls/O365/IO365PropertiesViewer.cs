/*
 * Settings of an O365 properties viewer: section visibility flags, tenant name, license filter and
 * an Edit button toggle, with no enabled flags.
 */
namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.O365
{
	public interface IO365PropertiesViewer
	{
		bool ShowEditButton { get; set; }
		string TenantDisplayName { get; set; }
		bool TenantVisible { get; set; }
		bool LocationVisible { get; set; }
		bool LicensesVisible { get; set; }
		bool SignInStatusVisible { get; set; }
		bool DisplayOnlySpecificLicenses { get; set; }
		string[] VisibleLicenses { get; set; }
	}
}
