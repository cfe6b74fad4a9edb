/*
 * Describes sign-in through three serializable classes. SignInAutoLogonSettings holds an
 * auto-logon type, either a SAML configuration name or inline SignInSamlSettings, and
 * SignInTotpSettings for the TOTP enrollment app. All fields are readonly, and every convenience
 * constructor forwards to the JSON constructor, which Newtonsoft.Json also uses when
 * deserializing.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	[Serializable]
	public class SignInAutoLogonSettings
	{
		private readonly ADM_WEBUI_AUTOLOGONTYPE_ENUM logonType;
		private readonly string configurationName;
		private readonly SignInSamlSettings samlSettings;
		private readonly SignInTotpSettings totpSettings;

		/// <summary>
		/// Takes the logon type alone and leaves SAML data null; TOTP gets a new settings object,
		/// which is disabled.
		/// </summary>
		public SignInAutoLogonSettings(ADM_WEBUI_AUTOLOGONTYPE_ENUM logonType) : this(
			logonType, null, null, new SignInTotpSettings()) { }

		/// <summary>
		/// Fixes the type to SAML with inline settings and no configuration name.
		/// </summary>
		public SignInAutoLogonSettings(SignInSamlSettings samlSettings) : this(
			ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_BYSAML, null, samlSettings, new SignInTotpSettings()) { }

		/// <summary>
		/// Fixes the type to SAML and refers to the configuration by name only, leaving inline SAML
		/// settings null.
		/// </summary>
		public SignInAutoLogonSettings(string configurationName) : this(
			ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_BYSAML, configurationName, null, new SignInTotpSettings()) { }

		/// <summary>
		/// Sets the logon type to NONE and stores the given TOTP settings unchecked, so a null
		/// argument leaves TotpSettings null.
		/// </summary>
		public SignInAutoLogonSettings(SignInTotpSettings totpSettings) : this(
			ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_NONE, null, null, totpSettings) { }

		/// <summary>
		/// Nothing is validated here, so any combination of type, name and SAML settings is
		/// accepted as given.
		/// </summary>
		[JsonConstructor]
		public SignInAutoLogonSettings(
			ADM_WEBUI_AUTOLOGONTYPE_ENUM logonType,
			string configurationName,
			SignInSamlSettings samlSettings,
			SignInTotpSettings totpSettings)
		{
			this.logonType = logonType;
			this.configurationName = configurationName;
			this.samlSettings = samlSettings;
			this.totpSettings = totpSettings;
		}

		public ADM_WEBUI_AUTOLOGONTYPE_ENUM LogonType
		{
			get { return logonType; }
		}

		public string ConfigurationName
		{
			get { return configurationName; }
		}

		public SignInSamlSettings SamlSettings
		{
			get { return samlSettings; }
		}

		public SignInTotpSettings TotpSettings
		{
			get { return totpSettings; }
		}
	}

	[Serializable]
	public class SignInSamlSettings
	{
		private readonly string entityId;
		private readonly string providerEntityId;
		private readonly string providerSignInUrl;
		private readonly string providerSignOutUrl;
		private readonly string providerCertificate;

		[JsonConstructor]
		public SignInSamlSettings(string entityId, string providerEntityId, string providerSignInUrl, string providerSignOutUrl, string providerCertificate)
		{
			this.entityId = entityId;
			this.providerEntityId = providerEntityId;
			this.providerSignInUrl = providerSignInUrl;
			this.providerSignOutUrl = providerSignOutUrl;
			this.providerCertificate = providerCertificate;
		}

		public string EntityId
		{
			get { return entityId; }
		}

		public string ProviderEntityId
		{
			get { return providerEntityId; }
		}

		public string ProviderSignInUrl
		{
			get { return providerSignInUrl; }
		}

		public string ProviderSignOutUrl
		{
			get { return providerSignOutUrl; }
		}

		/// <summary>
		/// Left out of the JSON when Newtonsoft.Json serializes this object.
		/// </summary>
		[JsonIgnore]
		public string ProviderCertificate
		{
			get { return providerCertificate; }
		}
	}

	[Serializable]
	public class SignInTotpSettings
	{
		private readonly bool enabled;
		private readonly ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication;

		/// <summary>
		/// Disabled, with the enum's zero value as the application.
		/// </summary>
		public SignInTotpSettings() : this(false, 0) { }

		[JsonConstructor]
		public SignInTotpSettings(bool enabled, ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication)
		{
			this.enabled = enabled;
			this.totpApplication = totpApplication;
		}

		public bool Enabled
		{
			get { return enabled; }
		}

		public ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication
		{
			get { return totpApplication; }
		}
	}
}
