using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Utils;
using UrlBuilder = Daldalio.Adaxes.Web.Utils.UrlBuilder;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Renders controls for choosing directory objects DNs.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.DNEditor")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/DNEditor.js")]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class DNEditor : DialogTextBox
	{
		/// <summary>Gets or sets the dialog page.</summary>
		/// <value>The dialog page.</value>
		[UrlProperty]
		[RequiredProperty]
		public string DialogPage
		{
			get { return ViewStateAccessor.GetValue<string>("DialogPage", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("DialogPage", value); }
		}

		/// <summary>
		/// Fully qualified DNS domain name for restricted search.
		/// </summary>
		public string Domain
		{
			get { return ViewStateAccessor.GetValue<string>("Domain", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("Domain", value); }
		}

		/// <summary>
		/// Gets or sets whether to search only in the domain forest.
		/// </summary>
		/// <value><c>true</c> if search should be performed only in the domain forest; otherwise, <c>false</c>.</value>
		public bool SearchOnlyInDomainForest
		{
			get { return ViewStateAccessor.GetValue<bool>("SearchOnlyInDomainForest", false); }
			set { ViewStateAccessor.SetValue<bool>("SearchOnlyInDomainForest", value); }
		}

		/// <summary>
		/// Combination of flags to be applied to ObjectType property of search page.
		/// </summary>
		public Web.Search.SearchObjectTypes CommonObjectTypes
		{
			get { return ViewStateAccessor.GetValue<Web.Search.SearchObjectTypes>("commonObjectTypes", Web.Search.SearchObjectTypes.None); }
			set { ViewStateAccessor.SetValue<Web.Search.SearchObjectTypes>("commonObjectTypes", value); }
		}

		/// <summary>
		/// An array of object types to be applied to ObjectType multi-valued property of search page.
		/// </summary>
		/// <value>The object types.</value>
		[TypeConverter(typeof(StringArrayConverter))]
		public string[] ObjectTypes
		{
			get { return ViewStateAccessor.GetArrayValue<string>("ObjectTypes"); }
			set { ViewStateAccessor.SetArrayValue<string>("ObjectTypes", value); }
		}

		/// <summary>
		/// Inditator of whether to use rootDSE of the domain in the domain tree view.
		/// </summary>
		public bool DomainRootIsRootDse
		{
			get { return ViewStateAccessor.GetValue<bool>("domainRootIsRootDse", false); }
			set { ViewStateAccessor.SetValue<bool>("domainRootIsRootDse", value); }
		}

		/// <summary>
		/// Defines base container DN to be applied to Base Container property of search page.
		/// </summary>
		public string BaseContainerDN
		{
			get { return ViewStateAccessor.GetValue<string>("baseContainerDN", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("baseContainerDN", value); }
		}

		/// <summary>
		/// Filter of the search request.
		/// </summary>
		public string LdapFilter
		{
			get { return ViewStateAccessor.GetValue<string>("ldapFilter", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("ldapFilter", value); }
		}

		/// <summary>
		/// Gets or sets whether search should be started automatically on the search tab when the search page is loaded.
		/// </summary>
		/// <value><c>true</c> if the search should be started automatically; otherwise, <c>false</c>.</value>
		public bool AutoStartSearch
		{
			get { return ViewStateAccessor.GetValue<bool>("autoStartSearch", false); }
			set { ViewStateAccessor.SetValue<bool>("autoStartSearch", value); }
		}

		#region Overrides

		/// <summary>
		/// Builds the script descriptor.
		/// </summary>
		/// <param name="descriptor"><see cref="ScriptControlDescriptor"/> that contains information about the script control that will be sent to the browser.</param>
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");

			// Resolved here so that an app-relative "~/" path reaches the client as a URL the
			// browser can open.
			descriptor.AddProperty("dialogPage", ResolveUrl(DialogPage));

			// The values are URL-encoded because the client script places them in the dialog
			// page's query string; a DN or LDAP filter holds commas, equals signs and parentheses
			// that would otherwise split or corrupt the query.
			descriptor.AddProperty("domain", HttpUtility.UrlEncode(Domain));
			descriptor.AddProperty("searchOnlyInDomainForest", SearchOnlyInDomainForest);
			// The flags go out in the string form that UrlBuilder produces, not as the numeric
			// enum value.
			descriptor.AddProperty("commonObjectTypes", Web.Utils.UrlBuilder.ConvertEnumToString(CommonObjectTypes));
			descriptor.AddProperty("domainRootIsRootDse", DomainRootIsRootDse);
			descriptor.AddProperty("baseContainerDN", HttpUtility.UrlEncode(BaseContainerDN));
			descriptor.AddProperty("ldapFilter", HttpUtility.UrlEncode(LdapFilter));
			descriptor.AddProperty("autoStartSearch", AutoStartSearch);

			// With an empty array the "objectTypes" property is never sent, so the client keeps
			// its own default rather than receiving an empty list.
			if (ObjectTypes.Length > 0)
			{
				// Each element is encoded into a new array so that the view state array itself
				// keeps the raw type names.
				string[] objectTypes = new string[ObjectTypes.Length];
				for (int i = 0; i < ObjectTypes.Length; i++)
					objectTypes[i] = HttpUtility.UrlEncode(ObjectTypes[i]);

				descriptor.AddProperty("objectTypes", objectTypes);
			}
			// The base descriptor is built after this control's properties have been added.
			base.BuildScriptDescriptor(descriptor);
		}

		#endregion

		/// <summary>
		/// Gets the display value for the DN, i.e. common name or display name (if any).
		/// </summary>
		protected override string DisplayValue
		{
			get
			{
				// An empty or null value shows as empty text, with no DN parsing or directory
				// lookup.
				if (string.IsNullOrEmpty(Value))
					return string.Empty;

				// Text that does not parse as a DN is shown as it stands, so a hand-typed or
				// partial value stays visible to the user.
				try
				{
					Ldap.DN dn = new Ldap.DN(Value);
					return AdsiHelper.GetObjectFullName(dn);
				}
				catch (Ldap.InvalidDNException)
				{
					return Value;
				}
			}
		}
	}
}
