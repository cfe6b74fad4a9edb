/*
 * Lists the contexts a directory grid can be used in and extends the base directory grid with what
 * a directory search needs: a base object and its path, an LDAP filter set directly or through an
 * async builder, an ADSI search scope, and a byte-array search cookie that is loaded and saved as
 * a pair.
 */
using Daldalio.Adaxes.Interop.Adsi;
using System.Web.UI;
using Daldalio.Adaxes.Web.Configuration;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	#region DirectoryGridViewUsage

	public enum DirectoryGridViewUsage
	{
		/// <summary>
		/// Unspecified is 0, the enum's default value.
		/// </summary>
		Unspecified,
		BrowseActiveDirectory,
		BusinessUnitViewer,
		SearchComponent,
		ReportsComponent,
		FavoritesComponent,
		BasketComponent,
		MyTeamComponent,
		MyDepartmentComponent,
		MyManagedObjectsComponent,
		GroupMembersSection,
		ParentGroupSection,
		SelectObjectControl
	}

	#endregion

	#region IDirectoryGridView

	public interface IDirectoryGridView : IDirectoryGridViewBase
	{
		IAdmTop BaseObject { get; }
		string BaseObjectPath { get; }
		bool RetrieveWellKnownSidsObject { get; }
		string SearchFilter { get; set; }
		AsyncFilterBuilder SearchFilterAsyncBuilder { get; set; }
		ADS_SCOPEENUM SearchScope { get; }

		byte[] LoadSearchCookie();
		void SaveSearchCookie(byte[] value);
	}

	#endregion
}
