/*
 * Holds how the web interface signs users in automatically, stored as XML attributes, and converts
 * it to and from AutoLogonSettingsDto. The logon type is kept as a nullable value. When it was
 * never set, it is derived from the enabled flag. SAML settings are either held inline or
 * referenced by the name of another configuration to copy from. TOTP settings are created lazily
 * and their values are written as attributes of this element. ToDto chooses what to send by logon
 * type, and FromDto writes back only the parts that type uses.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;

using AdaxesModels = Daldalio.Adaxes.Models;
namespace Daldalio.Adaxes.Management.WebInterface.SignIn
{
	using System.Xml;
	using System.Xml.Serialization;

	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
	using Daldalio.Adaxes.Utils;

	/// <summary>
	/// Auto-logon settings
	/// </summary>
	[XmlRoot("autoLogonSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AutoLogonSettings : ConfigurationSettingsContainer
	{
		private bool enabled;
		private AutoLogonType? autoLogonType;
		private SignInSamlSettings samlSettings;
		private SignInTotpSettings totpSettings;
		private string configurationName;

		/// <summary>
		/// Specifies whether signing in automatically is enabled.
		/// </summary>
		[XmlAttribute("enabled")]
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		/// <summary>
		/// Without an explicit type, enabled true yields Windows and false yields Disabled; once
		/// any type is assigned, the enabled flag no longer affects this value.
		/// </summary>
		[XmlIgnore]
		public AutoLogonType AutoLogonType
		{
			get
			{
				if (!autoLogonType.HasValue)
				{
					return enabled ? AutoLogonType.Windows : AutoLogonType.Disabled;
				}

				return autoLogonType.Value;
			}
			set
			{
				autoLogonType = value;
			}
		}

		[XmlIgnore]
		public SignInSamlSettings SamlSettings
		{
			get =>
				samlSettings;
			set =>
				samlSettings = value;
		}

		[XmlIgnore]
		public string CopySamlSettingsFrom
		{
			get =>
				configurationName;
			set =>
				configurationName = value;
		}

		[XmlIgnore]
		public SignInTotpSettings TotpSettings
		{
			get
			{
				// Created on first read, so callers get an object even when the XML had no TOTP
				// attributes.
				return totpSettings ?? (totpSettings = new SignInTotpSettings());
			}
			set
			{
				totpSettings = value;
			}
		}

		/// <summary>
		/// Serialized form of the nullable type: -1 means unset, and any negative value read back
		/// clears it so the enabled-based fallback applies again.
		/// </summary>
		[XmlAttribute("autoLogonType")]
		public int AutoLogonTypeInternal
		{
			get { return !autoLogonType.HasValue ? -1 : (int)autoLogonType; }
			set
			{
				if (value >= 0)
					autoLogonType = (AutoLogonType)value;
				else autoLogonType = null;
			}
		}

		/// <summary>
		/// TotpSettings is ignored by the serializer, so its flag and application travel as
		/// attributes of this element through these two properties, each creating the settings
		/// object first if needed.
		/// </summary>
		[XmlAttribute("totpEnabled")]
		public bool TotpEnabledInternal
		{
			get
			{
				if (totpSettings == null)
					totpSettings = new SignInTotpSettings();
				return totpSettings.Enabled;
			}
			set
			{
				if (totpSettings == null)
					totpSettings = new SignInTotpSettings();
				totpSettings.Enabled = value;
			}
		}

		[XmlAttribute("totpApplication")]
		public int TotpApplicationInternal
		{
			get
			{
				if (totpSettings == null)
					totpSettings = new SignInTotpSettings();
				return (int)totpSettings.TotpApplication;
			}
			set
			{
				if (totpSettings == null)
					totpSettings = new SignInTotpSettings();
				totpSettings.TotpApplication = (ADM_TOTPENROLLMENTAPPLICATION_ENUM)value;
			}
		}

		public AutoLogonSettingsDto ToDto()
		{
			switch (AutoLogonType)
			{
				case Models.WebApp.WebInterfaceConfiguration.SignIn.AutoLogonType.Disabled:
					return new AutoLogonSettingsDto
					{
						LogonType = AutoLogonType.Disabled,
						TotpSettings = new SignInTotpSettingsDto
						{
							Enabled = TotpSettings.Enabled,
							TotpApplication = TotpSettings.TotpApplication,
						}
					};
				case Models.WebApp.WebInterfaceConfiguration.SignIn.AutoLogonType.Saml:
					// A configuration name takes precedence and the DTO then carries only that
					// name; otherwise it carries the inline SAML values, all null when no SAML
					// settings exist.
					return string.IsNullOrEmpty(CopySamlSettingsFrom) ? new AutoLogonSettingsDto
					{
						LogonType = AutoLogonType.Saml,
						SamlSettings = new SignInSamlSettingsDto
						{
							EntityId = SamlSettings?.EntityId,
							ProviderEntityId = SamlSettings?.ProviderEntityId,
							ProviderSignInUrl = SamlSettings?.ProviderSignInUrl,
							ProviderSignOutUrl = SamlSettings?.ProviderSignOutUrl,
							ProviderCertificate = SamlSettings?.ProviderCertificate,
						}
					}
					: new AutoLogonSettingsDto
					{
						LogonType = AutoLogonType.Saml,
						ConfigurationName = CopySamlSettingsFrom
					};
				default:
					return new AutoLogonSettingsDto
					{
						LogonType = AutoLogonType
					};
			}
		}

		public void FromDto(AutoLogonSettingsDto dto)
		{
			// Referencing another configuration sets only the type and name, leaving stored SAML
			// and TOTP values untouched.
			if (!string.IsNullOrEmpty(dto.ConfigurationName))
			{
				AutoLogonType = dto.LogonType;
				CopySamlSettingsFrom = dto.ConfigurationName;
			}
			else
			{
				CopySamlSettingsFrom = null;
				// Inline SAML values are copied into the existing object or a new one; any other
				// type, or SAML without settings, discards the stored SAML settings.
				if (dto.LogonType == AutoLogonType.Saml && dto.SamlSettings != null)
				{
					if (SamlSettings == null)
						SamlSettings = new SignInSamlSettings();
					SamlSettings.EntityId = dto.SamlSettings.EntityId;
					SamlSettings.ProviderEntityId = dto.SamlSettings.ProviderEntityId;
					SamlSettings.ProviderSignInUrl = dto.SamlSettings.ProviderSignInUrl;
					SamlSettings.ProviderSignOutUrl = dto.SamlSettings.ProviderSignOutUrl;
					SamlSettings.ProviderCertificate = dto.SamlSettings.ProviderCertificate;
				}
				else
				{
					SamlSettings = null;
				}

				if (dto.LogonType == AutoLogonType.Disabled)
				{
					// dto.TotpSettings is dereferenced here, so a Disabled DTO has to carry it; a
					// missing application keeps the current one.
					TotpSettings.Enabled = dto.TotpSettings.Enabled;
					if (dto.TotpSettings.TotpApplication.HasValue)
					{
						TotpSettings.TotpApplication = dto.TotpSettings.TotpApplication.Value;
					}
				}

				AutoLogonType = dto.LogonType;
			}
		}

	}
}
