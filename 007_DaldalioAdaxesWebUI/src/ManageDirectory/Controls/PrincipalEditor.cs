using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Control representing editor for <see cref="SecurityPrincipal"/> values
	/// - the underlying type of certain directory object properties in AD.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.PrincipalEditor")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/PrincipalEditor.js")]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class PrincipalEditor : DialogTextBox
	{
		private string displayValue;

		[RequiredProperty]
		[UrlProperty]
		[DefaultValue("")]
		[ClientProperty]
		[ClientPropertyName("dialogPage")]
		public string DialogPage
		{
			get { return ViewStateAccessor.GetValue("DialogPage", String.Empty); }
			set { ViewStateAccessor.SetValue("DialogPage", value); }
		}

		/// <summary>
		/// Gets or sets the name of the domain which scope
		/// is being searched for the principals.
		/// This property is used in
		/// the <see cref="SinglePropertyEditor"/> when the editor
		/// is used in online mode.
		/// </summary>
		/// <value>A domain NetBIOS or DNS name</value>
		[ClientPropertyName("domain")]
		[ClientProperty]
		[DefaultValue("")]
		public string Domain
		{
			get { return ViewStateAccessor.GetValue("Domain", String.Empty); }
			set { ViewStateAccessor.SetValue("Domain", value); }
		}

		/// <remarks>
		/// This flag can turnable for temp fix if AD DS didn't return
		/// any principal objects outside the current domain.
		/// </remarks>
		[ClientPropertyName("searchOnlyInDomainForest")]
		[ClientProperty]
		[DefaultValue(false)]
		public bool SearchOnlyInDomainForest
		{
			get { return ViewStateAccessor.GetValue("SearchOnlyInDomainForest", false); }
			set { ViewStateAccessor.SetValue("SearchOnlyInDomainForest", value); }
		}

		/// <summary>
		/// Gets the text which will be rendered in the control as a string representation
		/// of the value of the property. It may differ from the value;
		/// for example, for non-renamable well-known security principals,
		/// trusteeName is returned instead of the sid value.
		/// </summary>
		protected override string DisplayValue
		{
			get
			{
				// The resolved name is cached until Value changes to a different SID; an empty
				// Value always shows as empty text.
				if (string.IsNullOrEmpty(displayValue))
				{
					if (string.IsNullOrEmpty(Value))
					{
						return string.Empty;
					}

					displayValue = GetObjectFullName(Value, Context);
				}

				return displayValue;
			}
		}

		public override string Value
		{
			get
			{
				return base.Value;
			}

			set
			{
				string old = Value;
				base.Value = value;
				// The new value may contain lowercase 's's and 'd's as well as uppercase ones
				if (!StringComparer.OrdinalIgnoreCase.Equals(old, Value))
				{
					displayValue = null;
				}
			}
		}

		/// <summary>
		/// Returns the full name of the object with the specified sid.
		/// </summary>
		/// <param name="sidSddl">The sid of the object for which to get the name.</param>
		/// <param name="context">A context for the method.</param>
		/// <exception cref="ArgumentNullException"><paramref name="sidSddl"/>
		/// or <paramref name="context"/> is <c>null</c>.</exception>
		public static string GetObjectFullName(string sidSddl, HttpContext context)
		{
			// Resolution order: malformed input is returned unchanged, then well-known SIDs get
			// fixed names, and only then is the service queried.
			ExceptionHelper.ThrowIfNullOrEmpty(sidSddl, "sidSddl");
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			Sid sid;
			try
			{
				sid = new Sid(sidSddl);
			}
			catch (ArgumentException)
			{
				return sidSddl;
			}

			// If the principal is Everyone. Well-known group, sid SID_EVERYONE
			if (sid.IsWellKnown(WellKnownSidType.WorldSid))
			{
				return ManageDirectoryStrings.Everyone;
			}

			if (sid.IsWellKnown(WellKnownSidType.AuthenticatedUserSid))
			{
				return ManageDirectoryStrings.AuthenticatedUsers;
			}

			if (sid.IsWellKnown(WellKnownSidType.SelfSid))
			{
				return ManageDirectoryStrings.Self;
			}

			// The lookup goes by SID alone through the "Adaxes" path; a SID the service doesn't
			// know is shown as its raw string.
			AdsPath path = new AdsPath("Adaxes", null, sid);

			// Search an object in Adaxes database by sid
			IHttpContext httpContext = HttpContextImpl.GetCurrent(context);

			IAdmTop adaxesObj;
			try
			{
				adaxesObj = AdmObjectFactory.GetObject<IAdmTop>(path, httpContext, 0);
				return AdsiHelper.GetObjectFullName(new AdsPath(adaxesObj.ADsPath));
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return sidSddl; // Return sid, if Adaxes database doesn't hold the sid
			}
		}

		/// <summary>
		/// A null postback value becomes an empty string, so Value is never null after a postback.
		/// </summary>
		protected override string ConvertPostBackValue(string value)
		{
			if (String.IsNullOrEmpty(value))
			{
				return String.Empty;
			}
			return value;
		}
	}
}
