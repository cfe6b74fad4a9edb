using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	/// <summary>
	/// Represents grid view containing directory objects.
	/// </summary>
	public interface IDirectoryGridView : IGridView
	{
        IAdmTop BaseObject { get; }
        string BaseObjectPath { get; }
        bool RetrieveWellKnownSidsObject { get; }

        /// <summary>
        /// Represents LDAP search filter
        /// </summary>
		string SearchFilter { get; set; }
        /// <summary>
        /// Builds the search filter asynchronously instead of supplying it as a fixed string.
        /// </summary>
        AsyncFilterBuilder SearchFilterAsyncBuilder { get; set; }
        ADS_SCOPEENUM SearchScope { get; }

        /// <summary>
        /// The search cookie lets a paged search resume where it stopped on a later request.
        /// </summary>
        byte[] LoadSearchCookie();
        void SaveSearchCookie(byte[] value);
	}
}
