/*
 * Defines an action that edits Office 365 properties of a single user. The configuration supplies
 * an O365PropertiesElement that decides which editor sections appear. When all of those sections
 * are switched off and the target is selected automatically, the home page link asks for
 * confirmation. Before the editor opens, ValidateTargetObjects checks that the target is a user or
 * inetOrgPerson, exposes an Office 365 account that can be pinged, and has an associated tenant.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Configuration.O365;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using IAdsiServer = Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService;


namespace Daldalio.Adaxes.Web.Home {
	/// <summary>
	/// Represents an action that modifies Office 365 properties of
	/// an Active Directory user
	/// </summary>
	public class ModifyO365PropertiesHomeAction : TargetObjectHomeAction {
		#region Fields
		private O365PropertiesElement o365PropertiesConfigurationElement;
		#endregion


		#region Constructor(s)
		public ModifyO365PropertiesHomeAction(ModifyO365PropertiesHomeActionElement actionElement,
			IHttpContext context)
			: base(actionElement, context) {
			if (actionElement == null) {
				throw new ArgumentNullException("actionElement");
			}
			if (context == null) {
				throw new ArgumentNullException("context");
			}


			this.o365PropertiesConfigurationElement = actionElement.Parameters;
		}
		#endregion

		#region Overriden properties
		public override string HomePageLinkConfirmation {
			get {
				if (TargetObjectSelectionInfo.IsObjectAutoSelected && IsEditorFormViewEmpty) {
					return Confirmation;
				}
				return null;
			}
		}

		public override string ControlPath {
			get { return "~/Home/UserControls/ModifyO365PropertiesHomeActionControl.ascx"; }
		}
		#endregion


		public override void ValidateTargetObjects(IList<string> targetObjectPaths,
			IHttpContext context) {
			if (targetObjectPaths == null) {
				throw new ArgumentNullException("targetObjectPaths");
			}
			if (context == null) {
				throw new ArgumentNullException("context");
			}
			

			// Only the first path is inspected, which matches the single-target selection below;
			// the object is bound with secure authentication.
			AdsPath targetPath = new AdsPath(targetObjectPaths[0]);
			IAdmTop targetObject = AdmObjectFactory.GetObject<IAdmTop>(targetPath, context, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);

			// The class name is compared without regard to case, so 'User' passes; any other class
			// gets the O365 invalid-target message.
			if (!StringComparer.OrdinalIgnoreCase.Equals(targetObject.Class, "user")
				&& !StringComparer.OrdinalIgnoreCase.Equals(targetObject.Class, "inetOrgPerson")) {
				throw new InvalidTargetObjectException(Strings.O365InvalidTargetObjectMessage);
			}

			// Two cases are handled the same way: an object that cannot be cast to
			// IAdmO365Account, and one whose ping throws. In both, the exception is swallowed and
			// FeatureNotSupportedException is built from the context and thrown.
			var o365Account = targetObject as IAdmO365Account;
			if (o365Account != null) {
				try {
					o365Account.PingIAdmO365Account();
				} catch (Exception) {
					o365Account = null;
				}
			}
			if (o365Account == null) {
				throw FeatureNotSupportedException.Create(context);
			}
			var associatedTenantDn = o365Account.AssociatedTenantDN;
			// An account that can be pinged still fails validation when it has no associated
			// tenant DN.
			if (String.IsNullOrEmpty(associatedTenantDn)) {
				throw new InvalidTargetObjectException(Strings.O365NoAssociatedTenant);
			}
		}

		#region Overriden methods and properties
		public override bool AllowMultipleSelection {
			get { return false; }
		}

		protected override string GetActionSpecificSearchObjectFilter() {
			return FilterBuilder.CreateObjectTypeFilter("user");
		}

		public override string SelectTargetObjectControlTitle {
			get { return Strings.SelectUser; }
		}
		#endregion


		internal bool IsEditorFormViewEmpty {
			get {
				// True only when the configuration limits the view to specific fields and also
				// turns off location, sign-in status, licenses and tenant, which are all four
				// sections checked here.
				return o365PropertiesConfigurationElement.DisplayOnlySpecificFields
					&& !o365PropertiesConfigurationElement.LocationEnabled
					&& !o365PropertiesConfigurationElement.SignInStatusEnabled
					&& !o365PropertiesConfigurationElement.Licenses.Enabled
					&& !o365PropertiesConfigurationElement.TenantEnabled;
			}
		}

		#region Properties
		public O365PropertiesElement O365PropertiesConfigurationElement {
			get {
				return o365PropertiesConfigurationElement;
			}
		}
		#endregion
	}
}
