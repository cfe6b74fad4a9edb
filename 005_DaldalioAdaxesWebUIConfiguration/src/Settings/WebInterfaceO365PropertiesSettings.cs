/*
 * Holds an editable copy of an Office 365 properties element: flags for which fields are shown,
 * and a license list. The constructor seeds these values from a freshly built element. Assigning
 * ConfigurationObject binds the element that Load reads from, IsModified compares against and Save
 * writes back to. CopyTo moves the editable values to another instance without changing its
 * binding, and GetError reports when field restriction is on but nothing would be shown.
 */
using System;
using System.Linq;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.O365.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// The settings of o365properties.
	/// </summary>
	internal class WebInterfaceO365PropertiesSettings : WebInterfaceSettingsImpl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WebInterfaceO365PropertiesSettings"/> class.
		/// </summary>
		/// <param name="configurationType">
		/// Type of the configuration.
		/// </param>
		public WebInterfaceO365PropertiesSettings(string configurationType)
			: base(configurationType)
		{
			Initialize();
		}

		internal bool DisplayOnlySpecificFields { get; set; }
		internal bool TenantEnabled { get; set; }
		internal bool LocationEnabled { get; set; }
		internal bool SignInStatusEnabled { get; set; }
		internal bool LicensesEnabled { get; set; }
		internal bool ShowSpecified { get; set; }
		internal string[] Licenses { get; set; }

		private Web.Configuration.O365.O365PropertiesElement configElement;

		/// <summary>
		/// Gets or sets the configuration object.
		/// </summary>
		/// <value>
		/// The configuration object.
		/// </value>
		public override object ConfigurationObject
		{
			get { return configElement; }
			set
			{
				configElement = value as Web.Configuration.O365.O365PropertiesElement;
				if (configElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(Web.Configuration.O365.O365PropertiesElement));
				}
			}
		}

		/// <summary>
		/// Starting values come from a newly constructed element, so an instance that is not yet
		/// bound still has every property set, Licenses included.
		/// </summary>
		private void Initialize()
		{
			var element = new Web.Configuration.O365.O365PropertiesElement();
			DisplayOnlySpecificFields = element.DisplayOnlySpecificFields;
			TenantEnabled = element.TenantEnabled;
			LocationEnabled = element.LocationEnabled;
			SignInStatusEnabled = element.SignInStatusEnabled;
			LicensesEnabled = element.Licenses.Enabled;
			ShowSpecified = element.Licenses.ShowSpecified;
			Licenses = element.Licenses.VisibleLicenses.Cast<string>().ToArray();
		}

		/// <summary>
		/// Determines whether this instance is modified.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is modified; otherwise, <c>false</c>.
		/// </returns>
		public override bool IsModified()
		{
			var obj = configElement;
			if (obj == null)
			{
				return true;
			}
			if (DisplayOnlySpecificFields != obj.DisplayOnlySpecificFields)
			{
				return true;
			}
			// When the restriction is off on both sides, the remaining flags and licenses are not
			// compared, so differences in them do not count as a modification.
			if (DisplayOnlySpecificFields == false)
			{
				return false;
			}
			if (TenantEnabled != obj.TenantEnabled)
			{
				return true;
			}
			if (LocationEnabled != obj.LocationEnabled)
			{
				return true;
			}
			if (SignInStatusEnabled != obj.SignInStatusEnabled)
			{
				return true;
			}

			var licenses = obj.Licenses;
			if (licenses == null)
			{
				return true;
			}
			if (licenses.VisibleLicenses == null)
			{
				return true;
			}
			if (LicensesEnabled != licenses.Enabled)
			{
				return true;
			}
			if (ShowSpecified != licenses.ShowSpecified)
			{
				return true;
			}
			var visibleLicenses = licenses.VisibleLicenses.Cast<string>().ToArray();
			// The length check gives a quick answer. SequenceEqual then compares in order, so the
			// same licenses in another order, such as [A, B] against [B, A], count as modified.
			if (Licenses.Length != visibleLicenses.Length)
			{
				return true;
			}
			if (Licenses.SequenceEqual(visibleLicenses) == false)
			{
				return true;
			}

			return false;
		}

		public override void Load()
		{
			// ConfigurationObject must be bound before Load, because values are read straight from
			// it and from its Licenses child.
			var instance = ConfigurationObject as Web.Configuration.O365.O365PropertiesElement;
			DisplayOnlySpecificFields = instance.DisplayOnlySpecificFields;
			TenantEnabled = instance.TenantEnabled;
			LocationEnabled = instance.LocationEnabled;
			SignInStatusEnabled = instance.SignInStatusEnabled;
			Licenses = instance.Licenses.VisibleLicenses.Cast<string>().ToArray();
			LicensesEnabled = instance.Licenses.Enabled;
			ShowSpecified = instance.Licenses.ShowSpecified;
		}

		public override void Save()
		{
			// When nothing is bound, a new element is assigned to the field directly, bypassing
			// the setter, and becomes the element this instance writes to.
			if (configElement == null)
			{
				configElement = new Web.Configuration.O365.O365PropertiesElement();
			}

			var instance = (Web.Configuration.O365.O365PropertiesElement)ConfigurationObject;

			if (instance.Licenses == null)
			{
				instance.Licenses = new Web.Configuration.O365.O365LicensesElement();
			}

			var licenses = instance.Licenses;
			instance.DisplayOnlySpecificFields = DisplayOnlySpecificFields;
			instance.TenantEnabled = TenantEnabled;
			instance.LocationEnabled = LocationEnabled;
			instance.SignInStatusEnabled = SignInStatusEnabled;
			// The stored list is replaced wholesale and keeps the order of Licenses, which
			// IsModified relies on.
			licenses.VisibleLicenses.Clear();
			licenses.VisibleLicenses.AddRange(Licenses);
			licenses.Enabled = LicensesEnabled;
			licenses.ShowSpecified = ShowSpecified;
		}

		public override void CopyTo(object copy)
		{
			var instance = copy as WebInterfaceO365PropertiesSettings;
			if (instance == null)
			{
				return;
			}
			instance.DisplayOnlySpecificFields = DisplayOnlySpecificFields;
			instance.TenantEnabled = TenantEnabled;
			instance.LocationEnabled = LocationEnabled;
			instance.SignInStatusEnabled = SignInStatusEnabled;
			instance.LicensesEnabled = LicensesEnabled;
			instance.ShowSpecified = ShowSpecified;
			// ToArray gives the target its own array, so later changes to either license array
			// stay separate.
			instance.Licenses = Licenses.ToArray();
		}

		public override void ResetToDefault()
		{
			DefaultConfigurationObject = new Web.Configuration.O365.O365PropertiesElement();
			base.ResetToDefault();
		}

		/// <summary>
		/// Builds an instance and applies ResetToDefault, which sets a new element as the default
		/// configuration object before the base reset runs.
		/// </summary>
		internal static WebInterfaceO365PropertiesSettings CreateDefault(string configurationType)
		{
			var instance = new WebInterfaceO365PropertiesSettings(configurationType);
			instance.ResetToDefault();
			return instance;
		}

		/// <summary>
		/// Returns null when the restriction is off or at least one field would show. Licenses
		/// count only when they are enabled, limited to the specified ones, and the list is
		/// non-empty. For example, restriction on, tenant, location and sign-in off, and licenses
		/// enabled with ShowSpecified false yields the no-licenses error.
		/// </summary>
		public IErrorInfo GetError()
		{
			if (DisplayOnlySpecificFields == false)
			{
				return null;
			}
			if (TenantEnabled)
			{
				return null;
			}
			if (LocationEnabled)
			{
				return null;
			}
			if (SignInStatusEnabled)
			{
				return null;
			}
			if (LicensesEnabled && ShowSpecified && Licenses.Length > 0)
			{
				return null;
			}
			var error = ErrorInfo.CreateError(string.Empty, Strings.SectionErrorTitle_NoLicensesSelected, Strings.SectionErrorText_NoLicensesSelected);
			return error;
		}
	}
}
