/*
 * Two panel content choices; ActiveDirectoryDomains is 0, the default.
 */
namespace Daldalio.Adaxes.Web.Configuration.Home
{
	#region ActiveDirectoryPanelContentType

	public enum ActiveDirectoryPanelContentType
	{
		ActiveDirectoryDomains,
		CustomDirectoryObjects
	}

	#endregion
}
