namespace Daldalio.Adaxes.Web.Common {
	using System.Collections.Specialized;
	using System.Security.Permissions;

	using System.Web;
	using System.Web.Security;
	using System.Web.SessionState;
	using System.Web.Caching;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;

	/// <summary>
	/// Represents an object that can save and load its state
	/// in the query string fo the page being loaded.
	/// </summary>
	[AspNetHostingPermission( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	[AspNetHostingPermission( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	public interface IQueryStringStateClient
	{
		/// <summary>
		/// Gets the key for a part of the control state to
		/// be loaded from and saved to query string.
		/// </summary>
		string QueryStringControlKey { get; }

		/// <summary>
		/// Loads the control state of the object.
		/// </summary>
		/// <param name="state">Specifies the state of the object.</param>
		/// <param name="forAsyncNavigating">
		/// Specifies whether this state should be loaded
		/// for async navigating.
		/// </param>
		void LoadQueryStringState( NameValueCollection state, bool forAsyncNavigating );

		/// <summary>
		/// Saves the control state of the view.
		/// </summary>
		/// <param name="state">Specifies the state of the object.</param>
		/// <param name="forAsyncNavigating">
		/// Specifies whether this state should be saved
		/// for async navigating.
		/// </param>
		void SaveQueryStringState( NameValueCollection state, bool forAsyncNavigating );
	}
}
