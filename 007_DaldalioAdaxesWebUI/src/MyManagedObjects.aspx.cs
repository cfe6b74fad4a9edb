namespace Daldalio.Adaxes.Web.UI
{
	using System;
	using System.Linq;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Cache;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls;
	using Daldalio.Adaxes.Web.Common.Pages;
	using Daldalio.Adaxes.Web.Common.UserControls;
	using Daldalio.Adaxes.Web.Configuration;
	using System.Configuration;
	using System.Globalization;
	using global::Resources;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Web.Utils;

	/// <summary>
	/// Contains methods for interacting with MyManagedObjects.aspx web form.
	/// Web form displays objects under user's management.
	/// </summary>
	public class MyManagedObjects : Daldalio.Adaxes.Web.UI.Common.Pages.MyObjectsPage
	{
		protected Daldalio.Adaxes.Web.UI.Common.UserControls.SimpleNavigationPanel Submenu;
		protected Daldalio.Adaxes.Web.UI.Common.UserControls.MyObjectsControl MyObjectsControl;

		/// <summary>
		/// Listens to the Load event of MyManagedObjects.aspx.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );
			MyObjectsControl.SetIconUrl( CommonImages.BuildImageUrl( @"mymanagedobjects.big.png" ) );

			IHttpContext httpContext = HttpContextImpl.GetCurrent( Context );
			AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo( httpContext );
			// A null directory object means the user's properties cannot be read, so an error and
			// an empty message are shown instead of a search.
			if ( userInfo.AdmObject == null )
			{
				OperationResult opResult = new OperationResult( Strings.NotAllowedToReadProperties,
					OperationResultType.Error );

				DisplayResult( opResult );
				MyObjectsControl.ShowMessagePanel( new LiteralControl( Strings.NoObjectsFound ) );

				return;
			}

			// The filter for managed objects is built asynchronously from the user's object and
			// the request context rather than as a fixed LDAP string.
			MyObjectsControl.SearchAsyncFilterBuilder = new ManagedObjectsAsyncFilterBuilder(
				(IAdmTop)userInfo.AdmObject, httpContext );
			// Shown when the search finds nothing.
			MyObjectsControl.GridEmptyContentMessage = Strings.YouDoNotManageObjects;
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			Title = String.Format( CultureInfo.CurrentCulture, Strings.TitleTemplate,
				Strings.MyManagedObjects );

			Submenu.Name = Strings.MyManagedObjects;
			MyObjectsControl.DisplayName = Strings.MyManagedObjects;
			MyObjectsControl.Description = Strings.MyManagedObjectsDescription;
		}

		/// <summary>
		/// Configuration element for the page.
		/// </summary>
		/// <remarks>
		/// Returns the corresponding configuration element from the web interface configuration section.
		/// </remarks>
		public override Daldalio.Adaxes.Web.Configuration.ComponentElement CurrentPageComponentConfigElement
		{
			get { return WebInterfaceSection.ReadOnlyInstance.MyManagedObjectsComponent; }
		}

		/// <summary>
		/// Gets the master page.
		/// </summary>
		/// <value>The master page.</value>
		public Daldalio.Adaxes.Web.UI.Common.MasterPages.Skeleton Master
		{
			get { return (Daldalio.Adaxes.Web.UI.Common.MasterPages.Skeleton)base.Master; }
		}
	}
}
