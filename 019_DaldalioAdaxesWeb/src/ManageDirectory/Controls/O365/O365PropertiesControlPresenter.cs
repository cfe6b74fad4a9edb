/*
 * Drives a control that shows and edits a user's Office 365 tenant, location, licenses and sign-in
 * status. On Load it hides the control for missing targets, non-user objects or accounts without a
 * tenant, applies access restrictions and sets the tenant name. On PreRender it pushes a pattern
 * for the country property into the editor. DataBind must run before Load for its editability
 * values to replace the permission lookup. AddModifications turns the edited values into update or
 * clear entries in the caller's map, touching only fields the editor both shows and enables.
 */
using System.Globalization;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.O365
{
	public class O365PropertiesControlPresenter : AuthenticatedUserPresenter<O365PropertiesControlPresenter._IO365PropertiesControl>
	{
		/// <summary>
		/// Set by DataBind. When true, ApplyAccessControlRestrictions keeps the editability
		/// DataBind supplied instead of querying the target's allowed operations.
		/// </summary>
		private bool accessConfigured;

		public O365PropertiesControlPresenter(_IO365PropertiesControl view)
			: base(view)
		{
			View.Load += View_Load;

			View.PreRender += View_PreRender;
		}

		public bool ContainsEditableControls
		{
			get
			{
				// True when at least one of location, licenses or sign-in status is both visible
				// and enabled in the editor. For example, with location hidden and licenses
				// visible and enabled, the result is true.
				if (!View.Editor.LocationVisible || !View.Editor.LocationEnabled)
				{
					if (!View.Editor.LicensesVisible || !View.Editor.LicensesEnabled)
					{
						if (!View.Editor.SignInStatusVisible || !View.Editor.SignInStatusEnabled)
						{
							return false;
						}
					}
				}
				return true;
			}
		}

		public void AddModifications(IDictionary<string, PropertyModification> modificationMap)
		{
			if (modificationMap == null)
				throw new System.ArgumentNullException("modificationMap");

			O365Properties attribsToModify = View.O365Properties;
			if (attribsToModify == null)
				return;

			// Without an Office 365 account interface on the target there is nothing to modify, so
			// the map is left unchanged.
			IAdmO365Account admO365Account = View.TargetObject.AdmObject as IAdmO365Account;
			if (admO365Account == null)
				return;

			try
			{
				// A failed ping is reported as the feature being unsupported, and the original
				// exception is replaced.
				admO365Account.PingIAdmO365Account();
			}
			catch (System.Exception)
			{
				throw FeatureNotSupportedException.Create(View.Context);
			}

			// Edits are applied on top of the account's current properties fetched from the
			// service.
			AdmO365AccountProperties properties = AdmO365AccountProperties.ToAdmO365AccountProperties(admO365Account.GetOffice365Properties());

			if (View.Editor.LocationEnabled && View.Editor.LocationVisible)
			{
				// An empty location name is stored as null.
				properties.Location = string.IsNullOrEmpty(attribsToModify.LocationName) ? null : attribsToModify.LocationName;
				if (attribsToModify.CreatingNewAccount)
				{
					properties.LocationModificationEnabled = true;
				}
			}

			if (View.Editor.SignInStatusEnabled && View.Editor.SignInStatusVisible)
			{
				properties.SignInBlocked = attribsToModify.SignInBlocked;
				if (attribsToModify.CreatingNewAccount)
				{
					properties.SignInBlockedModificationEnabled = true;
				}
			}

			if (View.Editor.LicensesEnabled && View.Editor.LicensesVisible)
			{
				foreach (IAdmO365License license in properties.Licenses)
				{
					// Licenses are matched by SKU part number; a license with no matching info in
					// the view keeps its current assignment.
					O365LicenseInfo licInfo = attribsToModify.GetLicenseInfo(license.Sku.SkuPartNumber);
					if(licInfo != null)
					{
						license.Assigned = licInfo.Assigned;
						if (attribsToModify.CreatingNewAccount)
						{
							license.AssignedModificationEnabled = true;
						}
					}
				}
			}

			AdmSerializablePropertyList properties2 = new AdmSerializablePropertyList();
			// Only entries whose control code is update or clear become modifications, and other
			// operations are skipped. Add throws if the map already holds an entry under the same
			// property name.
			properties.SaveToPropertyList(properties2, true);
			for (int i = 0; i < properties2.PropertyCount; i++)
			{
				IADsPropertyEntry propEntry = (IADsPropertyEntry)properties2.Item(i);
				if (propEntry.ControlCode == Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
				{
					modificationMap.Add(
						propEntry.Name,
						new PropertyModification(
							propEntry.Name,
							Adsi.AdsPropertyEntry.ExtractRawValues<object>(propEntry, false)
						)
					);
				}
				else if (propEntry.ControlCode == Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
				{
					// A clear is represented as a modification with a null value collection.
					modificationMap.Add(
						propEntry.Name,
						new PropertyModification(
							propEntry.Name,
							(ICollection<object>)null
						)
					);
				}
			}
		}

		public void Configure(Adaxes.Web.Configuration.O365.O365PropertiesElement configElement)
		{
			if (configElement == null)
				throw new System.ArgumentNullException("configElement");

			// Visibility is overwritten only when the config limits the fields shown; otherwise
			// the view's defaults stay. Viewer and editor get identical settings.
			if (configElement.DisplayOnlySpecificFields)
			{
				View.Viewer.TenantVisible = configElement.TenantEnabled;
				View.Editor.TenantVisible = configElement.TenantEnabled;
				View.Viewer.LocationVisible = configElement.LocationEnabled;
				View.Editor.LocationVisible = configElement.LocationEnabled;
				View.Viewer.LicensesVisible = configElement.Licenses.Enabled;
				View.Editor.LicensesVisible = configElement.Licenses.Enabled;
				View.Viewer.DisplayOnlySpecificLicenses = configElement.Licenses.ShowSpecified;
				View.Editor.DisplayOnlySpecificLicenses = configElement.Licenses.ShowSpecified;
				View.Viewer.SignInStatusVisible = configElement.SignInStatusEnabled;
				View.Editor.SignInStatusVisible = configElement.SignInStatusEnabled;

				// The configured license names are copied into one array that both the viewer and
				// the editor receive.
				string[] visibleLicenses = new string[configElement.Licenses.VisibleLicenses.Count];
				for (int i = 0; i < visibleLicenses.Length; i++)
				{
					visibleLicenses[i] = configElement.Licenses.VisibleLicenses[i];
				}

				View.Viewer.VisibleLicenses = visibleLicenses;
				View.Editor.VisibleLicenses = visibleLicenses;
			}

			// If specific fields are requested but none is enabled, the whole control is hidden.
			if (configElement.DisplayOnlySpecificFields
				&& !(
				configElement.TenantEnabled
				|| configElement.LocationEnabled
				|| configElement.Licenses.Enabled
				|| configElement.SignInStatusEnabled
				))
			{
				View.Visible = false;
			}
		}

		public void DataBind(IDictionary<string, PropertyInfo> properties)
		{
			if (properties == null)
				throw new System.ArgumentNullException("properties");

			PropertyInfo propertyInfo;
			// Each editability flag changes only when its property appears in the map; an absent
			// property leaves the editor's current setting.
			if (properties.TryGetValue("adm-O365AccountLocation", out propertyInfo))
			{
				View.Editor.LocationEnabled = propertyInfo.Editable;
			}

			PropertyInfo propertyInfo2;
			if (properties.TryGetValue("adm-O365AccountLicenses", out propertyInfo2))
			{
				View.Editor.LicensesEnabled = propertyInfo2.Editable;
			}

			PropertyInfo propertyInfo3;
			if (properties.TryGetValue("adm-O365AccountBlocked", out propertyInfo3))
			{
				View.Editor.SignInStatusEnabled = propertyInfo3.Editable;
			}

			PropertyInfo propertyInfoC;
			// The country property "c" supplies the pattern for the location field.
			if (properties.TryGetValue("c", out propertyInfoC))
			{
				View.Editor.LocationPropertyPattern = propertyInfoC.PropertyPatternItemInfo;
			}

			accessConfigured = true;
		}

		private void View_Load(object sender, System.EventArgs eventArgs)
		{
			// A control that is already hidden, for example by Configure, skips all loading.
			if (!View.Visible)
				return;

			if (View.TargetObject == null)
			{
				View.Visible = false;
				return;
			}

			if (!System.StringComparer.OrdinalIgnoreCase.Equals(View.TargetObject.ObjectType, "user")
				&& !System.StringComparer.OrdinalIgnoreCase.Equals(View.TargetObject.ObjectType, "inetOrgPerson"))
			{
				View.Visible = false;
				return;
			}

			// Access restrictions are applied only to bound targets, and the no-account message
			// differs between bound and unbound targets.
			if (View.TargetObject.IsObjectBound)
			{
				ApplyAccessControlRestrictions();
				View.NoAccountMessage = Strings.UserDoesNotHaveO365Account;
			}
			else
			{
				View.NoAccountMessage = Strings.CreateO365AccountForNewUser;
			}

			IAdmO365Account admO365Account = View.TargetObject.AdmObject as IAdmO365Account;
			if(null == admO365Account)
			{
				View.Visible = false;
				return;
			}

			try
			{
				// If the ping fails, an error naming the nearest service's DNS host is shown and
				// the tenant name stays unset, while the control remains visible.
				admO365Account.PingIAdmO365Account();
			}
			catch (System.Exception)
			{
				IAdmService connectedService = AdaxesServiceFactory.Instance.GetNearestService(View.Context);
				string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, connectedService.DnsHostName);
				View.ErrorMessage = msg;
				return;
			}

			string associatedTenantDN = admO365Account.AssociatedTenantDN;
			if (string.IsNullOrEmpty(associatedTenantDN))
			{
				View.Visible = false;
				return;
			}

			// The tenant's name is taken from its DN and given to both the viewer and the editor.
			string accountTenantName = Utils.AdsiHelper.ExtractObjectName(new Ldap.DN(associatedTenantDN));
			View.Viewer.TenantDisplayName = accountTenantName;
			View.Editor.TenantDisplayName = accountTenantName;
		}

		private void View_PreRender(object sender, System.EventArgs eventArgs)
		{
			// A pattern already set on the view takes priority. Otherwise one is looked up for the
			// target's "c" property for edit operations, and the editor keeps its current pattern
			// when neither exists.
			PropertyPatternItemInfo countryPropertyPattern = View.LocationPropertyPattern;
			if (countryPropertyPattern == null)
			{
				countryPropertyPattern = Utils.PropertyPatternHelper.GetPropertyPattern(View.TargetObject.AdmObject,
					"c", View.Context, OperationType.Edit);
			}
			if (countryPropertyPattern != null)
			{
				View.Editor.LocationPropertyPattern = countryPropertyPattern;
			}
		}

		private void ApplyAccessControlRestrictions()
		{
			if (!accessConfigured)
			{
				DirectoryObjectAllowedOperationsInfo allowedOperationsInfo = View.TargetObject.AllowedOperationsInfo;

				View.Editor.LocationEnabled = allowedOperationsInfo.CanPropertyBeModified("adm-O365AccountLocation");
				View.Editor.LicensesEnabled = allowedOperationsInfo.CanPropertyBeModified("adm-O365AccountLicenses");
				View.Editor.SignInStatusEnabled = allowedOperationsInfo.CanPropertyBeModified("adm-O365AccountBlocked");
			}

			// When no field is both visible and enabled, the edit button and account creation are
			// turned off; this is the same test as ContainsEditableControls.
			if (!View.Editor.LocationVisible || !View.Editor.LocationEnabled)
			{
				if (!View.Editor.LicensesVisible || !View.Editor.LicensesEnabled)
				{
					if (!View.Editor.SignInStatusVisible || !View.Editor.SignInStatusEnabled)
					{
						View.Viewer.ShowEditButton = false;
						View.CreateAccountEnabled = false;
					}
				}
			}
		}

		public interface _IO365PropertiesControl
			: IView2, Common.Controls.IControl
		{
			BoundDirectoryObjectInfo TargetObject { get; set; }

			string ErrorMessage { get; set; }

			string NoAccountMessage { get; set; }

			bool EditOnly { get; }

			bool CreateAccountEnabled { get; set; }

			IO365PropertiesViewer Viewer { get; }

			IO365PropertiesEditor Editor { get; }

			O365Properties O365Properties { get; set; }

			PropertyPatternItemInfo LocationPropertyPattern { get; set; }
		}
	}
}
