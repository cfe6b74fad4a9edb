/*
 * Shows the signed-in user's team on a MyObjectsPage. On load it reads directReports, manager and
 * objectGuid. A user with direct reports gets a filter for those reports, plus the user when the
 * GUID can be read. A user without reports gets a filter for their manager and everyone who has
 * that same manager. With neither, a message says the team can't be shown. If the directory object
 * is missing, an error result and a no-objects message are shown.
 */
namespace Daldalio.Adaxes.Web.UI
{
	using System;
	using System.Linq;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Cache;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Ldap;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls;
	using Daldalio.Adaxes.Web.Common.Pages;
	using Daldalio.Adaxes.Web.Common.UserControls;
	using Daldalio.Adaxes.Web.Configuration;
	using Daldalio.Adaxes.Web.Utils;
	using System.Configuration;
	using System.Text;
	using System.Globalization;
	using global::Resources;

	/// <summary>
	/// Contains methods for interacting with MyTeam.aspx web form.
	/// Web form displays the user's direct reports.
	/// </summary>
	public class MyTeam : Daldalio.Adaxes.Web.UI.Common.Pages.MyObjectsPage
	{
		protected Daldalio.Adaxes.Web.UI.Common.UserControls.SimpleNavigationPanel Submenu;
		protected Daldalio.Adaxes.Web.UI.Common.UserControls.MyObjectsControl MyObjectsControl;

		/// <summary>
		/// Listens to the Load event of MyTeam.aspx.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );

			MyObjectsControl.SetIconUrl( CommonImages.BuildImageUrl( @"myteam.big.png" ) );

			IHttpContext httpContext = HttpContextImpl.GetCurrent( Context );
			AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo( httpContext );
			// With no AdmObject the method returns before any cast or property read below.
			if ( userInfo.AdmObject == null )
			{
				OperationResult opResult = new OperationResult( Strings.NotAllowedToReadProperties,
					OperationResultType.Error );

				DisplayResult( opResult );
				MyObjectsControl.ShowMessagePanel( new LiteralControl( Strings.NoObjectsFound ) );

				return;
			}

			IADsUser userObjectLiveLink = (IADsUser)userInfo.AdmObject;
			// All three properties are loaded in one call, so the reads below use the property
			// cache.
			userObjectLiveLink.GetInfoEx(
				new object[] { "directReports", "manager", "objectGuid" }, 0 );

			IAdmPropertyList userPropertyListLiveLink = (IAdmPropertyList)userObjectLiveLink;
			string[] directReports = AdsiHelper.GetPropertyValues<string>( userPropertyListLiveLink, "directReports" );
			// Any non-null directReports array takes this branch; the manager branch runs only
			// when the value is null.
			if ( directReports != null )
			{
				StringBuilder ldapFilter = new StringBuilder( @"" );
				byte[] objectGuid = AdsiHelper.GetSinglePropertyValue<byte[]>( userPropertyListLiveLink,
					"objectGuid" );

				// The OR wrapper is added only with a GUID, so without one the filter is the
				// reports term alone. For example, two reports and a GUID give "(|" plus the OR of
				// two distinguishedName terms plus the objectGuid term plus ")", which lists the
				// user with the team.
				if ( objectGuid != null )
				{
					ldapFilter.Append( @"(|" );
				}

				ldapFilter.Append( FilterBuilder.CombineWithOr( "distinguishedName", directReports ) );

				if ( objectGuid != null )
				{
					ldapFilter.Append( FilterBuilder.Create( "objectGuid", objectGuid ) );
					ldapFilter.Append( @")" );
				}

				MyObjectsControl.SearchFilter = ldapFilter.ToString();
			}
			else
			{
				string manager = AdsiHelper.GetSinglePropertyValue<string>( userPropertyListLiveLink,
					"manager" );

				// Without reports, the team is the manager and everyone whose manager is the same,
				// which includes the user. For example, manager M gives "(|" plus a
				// distinguishedName term for M plus a manager term for M plus ")".
				if ( !string.IsNullOrEmpty( manager ) )
				{
					StringBuilder ldapFilter = new StringBuilder();
					ldapFilter.Append( @"(|" );
					ldapFilter.Append( FilterBuilder.Create( "distinguishedName", manager ) );
					ldapFilter.Append( FilterBuilder.Create( "manager", manager ) );
					ldapFilter.Append( @")" );

					MyObjectsControl.SearchFilter = ldapFilter.ToString();
				}
				else
				{
					MyObjectsControl.ShowMessagePanel( new LiteralControl( Strings.CanNotDisplayTeam ) );
				}
			}
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			Title = String.Format( CultureInfo.CurrentCulture, Strings.TitleTemplate,
				Strings.MyTeam );

			Submenu.Name = Strings.MyTeam;
			MyObjectsControl.DisplayName = Strings.MyTeam;
			MyObjectsControl.Description = Strings.MyTeamDescription;
		}

		/// <summary>
		/// Configuration element for the page.
		/// </summary>
		/// <remarks>
		/// Returns the corresponding configuration element from the web interface configuration section.
		/// </remarks>
		public override Daldalio.Adaxes.Web.Configuration.ComponentElement CurrentPageComponentConfigElement
		{
			get { return WebInterfaceSection.ReadOnlyInstance.MyTeamComponent; }
		}

		/// <summary>
		/// Gets the master page.
		/// </summary>
		/// <value>The master page.</value>
		public Daldalio.Adaxes.Web.UI.Common.MasterPages.Skeleton Master
		{
			// Hides the base Master with the Skeleton type; the cast throws at run time if the
			// page gets a different master.
			get { return (Daldalio.Adaxes.Web.UI.Common.MasterPages.Skeleton)base.Master; }
		}
	}
}
