/*
 * Reads and writes the signed-in user's interface preferences as XML documents kept in the user's
 * own directory properties. Culture, start page and log expand mode go into a per-configuration
 * property, WebUISettings plus "." plus the configuration name. On load, the plain WebUISettings
 * property is the fallback. The theme goes into UserUISettings, which is shared by every
 * configuration. Loading turns a missing user object into all-default settings, while saving turns
 * any failure into an unsuccessful OperationResult. The nested classes define both XML shapes and
 * map older forms of the log expand mode.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.MySettings.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System.ComponentModel;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.Web.App.MySettings
{
	[ServiceRegistration(typeof(IMySettingsPersist))]
	public class MySettingsPersist: IMySettingsPersist
	{
		private const string propAppSettings = "WebUISettings";
		private const string propUserSpecificSettings = "UserUISettings";
		private const string propSeparator = ".";

		private readonly IAuthenticatedUserInfoProvider authUserProvider;

		public MySettingsPersist(IAuthenticatedUserInfoProvider authUserProvider)
		{
			ExceptionHelper.ThrowIfNull(authUserProvider, "authUserProvider");

			this.authUserProvider = authUserProvider;
		}

		public MySettingsDto LoadSettings(string configName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(configName, "configName");

			// A user object that cannot be found comes back as null here, so loading gives an
			// all-default DTO instead of throwing.
			var userProps = GetAuthUserOwnProps(suppressException: true);
			var res = new MySettingsDto();

			if (userProps == null)
			{
				return res;
			}

			var appSpecificPropName = BuildAppSpecificPropertyName(configName);

			// The configuration-specific property wins; only when it gives null is the shared
			// WebUISettings property read. For configName "Main" the first name tried is
			// "WebUISettings.Main".
			var appSettingsDoc = userProps.GetXmlSerializedProperty<AppSpecificSettingsDocument>(appSpecificPropName)
				?? userProps.GetXmlSerializedProperty<AppSpecificSettingsDocument>(propAppSettings);

			if (appSettingsDoc != null)
			{
				res.CultureName = appSettingsDoc.CultureName;
				res.StartPage = appSettingsDoc.StartPage;
				res.LogExpandMode = appSettingsDoc.LogExpandMode;
			}

			var userSpecificSettingsDoc = userProps
				.GetXmlSerializedProperty<UserSpecificSettingsDocument>(propUserSpecificSettings);

			if (userSpecificSettingsDoc != null)
			{
				// Every stored theme value except the dark member, including light and an unset 0,
				// reads back as false.
				res.DarkTheme = (ADM_THEMING_MODE_ENUM)userSpecificSettingsDoc.AppTheme == ADM_THEMING_MODE_ENUM.ADM_DARK;
			}

			return res;
		}

		public OperationResult SaveSettings(MySettingsDto value, string configName)
		{
			ExceptionHelper.ThrowIfNull(value, "value");
			ExceptionHelper.ThrowIfNullOrEmpty(configName, "configName");

			try
			{
				// Unlike loading, a missing user throws here and the catch below turns it into a
				// failed result.
				var userProps = GetAuthUserOwnProps(suppressException: false);

				var appSettingsDoc = new AppSpecificSettingsDocument()
				{
					CultureName = value.CultureName,
					LogExpandMode = value.LogExpandMode,
					StartPage = value.StartPage
				};

				var appSettingsPropName = BuildAppSpecificPropertyName(configName);

				userProps.SetXmlSerializedProperty(appSettingsPropName, appSettingsDoc);

				var userSpecificSettingsDoc = new UserSpecificSettingsDocument()
				{
					AppTheme = (int)(value.DarkTheme != false? ADM_THEMING_MODE_ENUM.ADM_DARK : ADM_THEMING_MODE_ENUM.ADM_LIGHT)
				};

				userProps.SetXmlSerializedProperty(propUserSpecificSettings, userSpecificSettingsDoc);

				// Called once, after both documents have been set on the properties object.
				userProps.WriteProperties();

				return new OperationResult(OperationResultType.Success, null, null, null);
			}
			catch (Exception exc)
			{
				// Any exception from resolving, serializing or writing becomes a failed result
				// instead of propagating to the caller.
				return new OperationResult(exc);
			}
		}

		/// <summary>
		/// Only DirectoryObjectNotFoundException can be suppressed, and only when asked; every
		/// other error propagates. ReadProperties runs only after the user object has been
		/// resolved.
		/// </summary>
		private IUserOwnProperties GetAuthUserOwnProps(bool suppressException)
		{
			IUserOwnProperties userProps;
			try
			{
				userProps = authUserProvider
				.GetAuthUser()
				.As<IUserOwnProperties>();
			}
			catch (DirectoryObjectNotFoundException)
			{
				if (suppressException)
				{
					return null;
				}
				throw;
			}

			userProps.ReadProperties();

			return userProps;
		}

		private static string BuildAppSpecificPropertyName(string configName)
		{
			return propAppSettings + propSeparator + configName;
		}

		[XmlRoot("uiSettings")]
		public class AppSpecificSettingsDocument
		{
			[XmlElement("cultureName"), DefaultValue("")]
			public string CultureName { get; set; }

			[XmlElement("defaultState")]
			public AppStartPage StartPage { get; set; }

			[XmlIgnore]
			public ExecutionLogExpandMode? LogExpandMode { get; set; }

			[XmlElement("doNotShowExecutionLogForSucceededOperation"), DefaultValue(null)]
			public bool? DoNotShowExecutionLogForSucceededOperation
			{
				get { return null; }
				set
				{
					if (value.HasValue)
					{
						LogExpandMode = value.GetValueOrDefault() == false
							? ExecutionLogExpandMode.Always
							: ExecutionLogExpandMode.ErrorOrWarning;
					}
				}
			}

			[XmlElement("executionLogExpandMode")]
			// For backward compatibility with the old version
			public string LogExpandModeInternal
			{
				// A null mode writes an empty string, which reads back as null.
				get { return LogExpandMode.ToString(); }
				// Any non-empty text goes through ParseExpandMode and so never yields null; both
				// "Never" and "ADM_WEBUI_EXECUTIONLOGEXPANDMODE_NEVER" give Never.
				set { LogExpandMode = string.IsNullOrEmpty(value) ? (ExecutionLogExpandMode?)null : ParseExpandMode(value); }
			}

			private static ExecutionLogExpandMode ParseExpandMode(string strExpandMode)
			{
				ExecutionLogExpandMode expandModeEnum;

				// Enum.TryParse here is case-sensitive on member names and also accepts any
				// numeric string, even one with no defined member, so such text is returned as is
				// and never reaches the switch.
				if (Enum.TryParse(strExpandMode, out expandModeEnum))
				{
					return expandModeEnum;
				}

				switch (strExpandMode)
				{
					case "ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ALWAYS":
						return ExecutionLogExpandMode.Always;
					case "ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ERRORWARNING":
						return ExecutionLogExpandMode.ErrorOrWarning;
					case "ADM_WEBUI_EXECUTIONLOGEXPANDMODE_NEVER":
						return ExecutionLogExpandMode.Never;
					default:
						// Unknown text defaults to Always rather than failing.
						return ExecutionLogExpandMode.Always;
				}
			}
		}

		[XmlRoot("userSettings")]
		public class UserSpecificSettingsDocument
		{
			/// <summary>
			/// Stored as an int; 0 becomes whichever ADM_THEMING_MODE_ENUM member has that value.
			/// </summary>
			[XmlAttribute("appTheme")]
			public int AppTheme { get; set; }
		}
	}
}
