/*
 * Shows people from the signed-in user's department on a MyObjectsPage. On load it reads the
 * user's department and company. If a department is set, it gives MyObjectsControl an LDAP filter
 * for people in that department and, when a company is set, in that company. Without a department
 * it shows a message instead, with a link to the user's edit page when the user may modify the
 * department property. If the user's directory object is missing, an error result and a no-objects
 * message are shown and nothing else runs.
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
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls;
	using Daldalio.Adaxes.Web.Common.Pages;
	using Daldalio.Adaxes.Web.Common.UserControls;
	using Daldalio.Adaxes.Web.Configuration;
	using System.Configuration;
	using System.Text;
	using Daldalio.Adaxes.Ldap;
	using System.Globalization;
	using Daldalio.Adaxes.Web.Utils;
	using global::Resources;
	using Daldalio.Adaxes.Utils;

	/// <summary>
	/// Contains methods for interacting with MyDepartment.aspx web form.
	/// Web form displays the user's department.
	/// </summary>
	public class MyDepartment : Daldalio.Adaxes.Web.UI.Common.Pages.MyObjectsPage
	{
		protected Daldalio.Adaxes.Web.UI.Common.UserControls.SimpleNavigationPanel Submenu;
		protected Daldalio.Adaxes.Web.UI.Common.UserControls.MyObjectsControl MyObjectsControl;

		/// <summary>
		/// Listens to the Load event of MyDepartment.aspx.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );
			MyObjectsControl.SetIconUrl( CommonImages.BuildImageUrl( @"mydepartment.big.png" ) );

			IHttpContext httpContext = HttpContextImpl.GetCurrent( Context );
			AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo( httpContext );
			// With no AdmObject there is nothing to read from, so the method returns before any
			// cast or property read below.
			if ( userInfo.AdmObject == null )
			{
				OperationResult opResult = new OperationResult( Strings.NotAllowedToReadProperties,
					OperationResultType.Error );

				DisplayResult( opResult );
				MyObjectsControl.ShowMessagePanel( new LiteralControl( Strings.NoObjectsFound ) );

				return;
			}

			IADsUser userObjectLiveLink = (IADsUser)userInfo.AdmObject;
			// GetInfoEx loads just department and company into the object's property cache before
			// the single-value reads below. The same AdmObject is then read through
			// IAdmPropertyList.
			userObjectLiveLink.GetInfoEx( new object[] { "department", "company" }, 0 );
			IAdmPropertyList userPropertyListLiveLink = (IAdmPropertyList)userInfo.AdmObject;

			string department = AdsiHelper.GetSinglePropertyValue<string>( userPropertyListLiveLink, "department" );
			string company = AdsiHelper.GetSinglePropertyValue<string>( userPropertyListLiveLink, "company" );

			if ( !string.IsNullOrEmpty( department ) )
			{
				// Builds an AND filter of the person term, the department term and, if present,
				// the company term. For example, department Sales with an empty company gives "(&"
				// plus the objectCategory and department terms plus ")", so people in Sales at any
				// company match.
				StringBuilder ldapFilter = new StringBuilder();
				ldapFilter.Append( @"(&" );
				ldapFilter.Append( FilterBuilder.Create( @"objectCategory", @"person" ) );
				ldapFilter.Append( FilterBuilder.Create( @"department", department ) );
				if ( !string.IsNullOrEmpty( company ) )
				{
					ldapFilter.Append( FilterBuilder.Create( @"company", company ) );
				}

				ldapFilter.Append( @")" );

				MyObjectsControl.SearchFilter = ldapFilter.ToString();
			}
			else
			{
				StringBuilder message = new StringBuilder();
				message.Append( Strings.CanNotDisplayDepartment );
				message.Append( @"<br/>" );

				// The department is empty, so the code checks whether the user may set it; the
				// check ignores case and stops at the first match.
				IAdmAllowedOperationsInfo allowedInfo = (IAdmAllowedOperationsInfo)userInfo.AdmObject;
				string[] allowedProperties = (string[])allowedInfo.PropertiesAllowedToModify;
				bool wasFound = false;
				for ( int i = 0; i < allowedProperties.Length; ++i )
				{
					if ( StringComparer.OrdinalIgnoreCase.Equals( allowedProperties[i], "department" ) )
					{
						wasFound = true;
						break;
					}
				}

				if ( wasFound )
				{
					// The link opens the edit page with the user's ADsPath as the path parameter
					// and the organization anchor. ResolveUrl turns the "~/" path into a client
					// URL before it goes into the localized template.
					string objUrl = UrlBuilder.BuildUrl( @"~/EditObject.aspx", @"path", userObjectLiveLink.ADsPath );
					string specifyUrl = objUrl + "#organization";

					message.AppendFormat( CultureInfo.CurrentCulture, Strings.SpecifyYourDepartmentTemplate,
						ResolveUrl( specifyUrl ) );
				}
				else
				{
					message.Append( Strings.YourDepartmentNotSpecified );
				}

				// The message, including any link markup, goes into a LiteralControl, which writes
				// its text into the page without encoding.
				MyObjectsControl.ShowMessagePanel( new LiteralControl( message.ToString() ) );
			}
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			Title = String.Format( CultureInfo.CurrentCulture, Strings.TitleTemplate,
				Strings.MyDepartment );

			Submenu.Name = Strings.MyDepartment;
			MyObjectsControl.DisplayName = Strings.MyDepartment;
			MyObjectsControl.Description = Strings.MyDepartmentDescription;
		}

		/// <summary>
		/// Configuration element for the page.
		/// </summary>
		/// <remarks>
		/// Returns the corresponding configuration element from the web interface configuration section.
		/// </remarks>
		public override Daldalio.Adaxes.Web.Configuration.ComponentElement CurrentPageComponentConfigElement
		{
			get { return WebInterfaceSection.ReadOnlyInstance.MyDepartmentComponent; }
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
