/*
 * Wraps one web interface configuration, held as a System.Configuration.Configuration, and splits
 * it into an authorization part, a custom-section part and the reference to the interop assembly.
 * Setting ConfigurationObject must come first: it passes the authorization section and the custom
 * section to the two child settings objects. Load then loads both children, builds the object type
 * image list from the loaded object type settings, and reads the interop assembly reference from
 * the compilation section. Save writes both children and then sets that reference's version to the
 * version of the interop assembly that is currently loaded. Save reads the stored configuration
 * without a null check, so it also needs ConfigurationObject to be set.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web.Configuration;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

using WebInterfaceConfigurationType = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	internal class WebInterfaceConfiguration : WebInterfaceSettingsImpl
	{
		internal const string ConfigSectionName = "daldalio.adaxes/web.ui";
		internal const string AuthorizationSectionName = "system.web/authorization";
		internal const string CompilationSection = "system.web/compilation";
		internal const string IdentitySection = "system.web/identity";

		private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
		private static readonly CultureInfo ic = CultureInfo.InvariantCulture;
		/// <summary>
		/// Names of the standard configuration types, used to put a type name that matches one of
		/// them, ignoring case, into its declared casing before the resource lookup.
		/// </summary>
		private static readonly string[] standardNames = Enum.GetNames(typeof(WebInterfaceConfigurationType));

		private ObjectTypeImageList objectTypeImageList;
		private System.Configuration.Configuration configuration;
		private WebInterfaceAuthorizationSettings authorizationSettings;
		private WebInterfaceConfigurationSettings configurationSettings;
		/// <summary>
		/// Stays null until Load finds, in the compilation section, a reference whose simple name
		/// matches the interop assembly.
		/// </summary>
		private AssemblyName adaxesAssemblyName;

		public WebInterfaceConfiguration(string configurationType)
			: base(configurationType)
		{
			authorizationSettings = new WebInterfaceAuthorizationSettings(configurationType);
			configurationSettings = new WebInterfaceConfigurationSettings(configurationType);
			objectTypeImageList = new ObjectTypeImageList();
		}

		#region public instance properties

		public AssemblyName AdaxesAssembly
		{
			get { return adaxesAssemblyName; }
		}

		public WebInterfaceAuthorizationSettings AuthorizationSettings
		{
			get { return authorizationSettings; }
		}

		public WebInterfaceConfigurationSettings ConfigurationSettings
		{
			get { return configurationSettings; }
		}

		public ObjectTypeImageList ObjectTypeImageList
		{
			get { return objectTypeImageList; }
		}

		public string Title
		{
			get
			{
				// Passes every known configuration type, so a localized title that equals another
				// configuration's type name is disambiguated.
				var configs = WebInterfaceConfigurationManager.Instance.Configurations.Select(c => c.ConfigurationType).ToList();
				return GetConfigurationTitle(ConfigurationType, configs);
			}
		}

		public override string ToString()
		{
			return Title;
		}

		#endregion

		#region public static methods

		/// <summary>
		/// Gives the localized title for a type, with the type appended if that title equals,
		/// ignoring case, one of the configuration types. For example, if the resource for type "X"
		/// is "Y" and "Y" is also a configuration type, the result is "Y (X)".
		/// </summary>
		public static string GetConfigurationTitle(string type, List<string> configTypes)
		{
			string standardType = standardNames.FirstOrDefault(
				n => cmp.Equals(type, n)
			);
			if (!String.IsNullOrEmpty(standardType))
			{
				type = standardType;
			}
			// A missing or empty resource makes the type name itself the title, and the collision
			// check is skipped.
			string title = Strings.ResourceManager.GetString("WebUITitle_" + type);
			if (String.IsNullOrEmpty(title))
			{
				return type;
			}

			var configs = new List<string>();
			// A null or empty list falls back to the types registered with the manager.
			if (configTypes == null || configTypes.Count < 1)
			{
				configs.AddRange(
					WebInterfaceConfigurationManager.Instance.Configurations.Select(c => c.ConfigurationType)
				);
			}
			else
			{
				configs.AddRange(configTypes);
			}

			if (configs.Contains(title, cmp))
			{
				return String.Format(ic, "{0} ({1})", title, type);
			}

			return title;
		}

		#endregion

		#region private methods

		private void LoadAdaxesAssemblyInfo()
		{
			if (configuration == null)
			{
				return;
			}
			System.Web.Configuration.CompilationSection compilationSection = configuration.GetSection(CompilationSection)
				as System.Web.Configuration.CompilationSection;

			if (compilationSection == null)
			{
				return;
			}

			// Only the simple name is compared, so a reference with any version, culture or key
			// still matches.
			AssemblyName adaxesInteropAdsiAssemblyName = typeof(IAdmTop).Assembly.GetName();

			foreach (AssemblyInfo assemblyInfo in compilationSection.Assemblies)
			{
				AssemblyName assemblyName = new AssemblyName(assemblyInfo.Assembly);
				if (cmp.Equals(assemblyName.Name, adaxesInteropAdsiAssemblyName.Name))
				{
					adaxesAssemblyName = assemblyName;
					// The first matching reference wins, and later ones are ignored.
					return;
				}
			}
		}
		private void SaveAdaxesAssemblyInfo()
		{
			System.Web.Configuration.CompilationSection compilationSection = configuration.GetSection(CompilationSection)
			  as System.Web.Configuration.CompilationSection;

			if (compilationSection == null)
			{
				return;
			}

			AssemblyName newAdaxesInteropAdsiAssemblyName =
				typeof(IAdmTop).Assembly.GetName();

			foreach (AssemblyInfo assemblyInfo in compilationSection.Assemblies)
			{
				AssemblyName assemblyName = new AssemblyName(assemblyInfo.Assembly);
				// Case-insensitive match, the same as in LoadAdaxesAssemblyInfo, so a reference
				// that is read on load is also rewritten on save.
				if (cmp.Equals(assemblyName.Name,
					newAdaxesInteropAdsiAssemblyName.Name))
				{
					// Only the version changes, so the name, culture and public key token read
					// from the existing reference are kept in the rewritten entry.
					assemblyName.Version = newAdaxesInteropAdsiAssemblyName.Version;
					AssemblyInfo newAssemblyInfo = new AssemblyInfo(assemblyName.FullName);
					// The old entry is removed by its full assembly string and replaced with the
					// new one, because the entry is rebuilt rather than edited in place.
					compilationSection.Assemblies.Remove(assemblyInfo.Assembly);
					compilationSection.Assemblies.Add(newAssemblyInfo);
					// Leaves the loop at once, right after the collection being enumerated was
					// changed.
					break;
				}
			}
		}

		#endregion

		#region internal methods

		internal string GetFolderPath()
		{
			string configPath = WebInterfaceConfigurationManager.GetConfigurationPath(ConfigurationType);
			return configPath;
		}

		/// <summary>
		/// Returns -1 when the configuration path lookup or the IIS helper throws any exception.
		/// </summary>
		public long GetSiteId()
		{
			try
			{
				string folderPath = GetFolderPath();
				long siteId = AuthSettingIISHelper.GetSiteId(folderPath);
				return siteId;
			}
			catch (Exception)
			{
				return -1;
			}
		}

		#endregion

		#region WebInterfaceSettings overridden methods

		public override object ConfigurationObject
		{
			set
			{
				configuration = value as System.Configuration.Configuration;
				// A value that is not a Configuration is reported through the helper before any
				// section reaches the children.
				if(configuration == null)
				{
					ExceptionThrowHelper
					.ThrowConfigElementInvalidCastException(typeof(System.Configuration.Configuration));
					return;
				}
				// Each child settings object receives only its own section of the same
				// configuration.
				authorizationSettings.ConfigurationObject = configuration.GetSection(AuthorizationSectionName);
				configurationSettings.ConfigurationObject = configuration.GetSection(ConfigSectionName);
			}

			get { return configuration; }
		}

		public override object DefaultConfigurationObject
		{
			set
			{
				System.Configuration.Configuration defaultConfiguration = value as System.Configuration.Configuration;
				if (defaultConfiguration == null)
				{
					ExceptionThrowHelper
					.ThrowConfigElementInvalidCastException(typeof(System.Configuration.Configuration));
					throw new InvalidOperationException();
				}
				authorizationSettings.DefaultConfigurationObject =
					defaultConfiguration.GetSection(AuthorizationSectionName);
				configurationSettings.DefaultConfigurationObject =
					defaultConfiguration.GetSection(ConfigSectionName);
				// The base class stores the raw value only after both children have their default
				// sections.
				base.DefaultConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			// The configuration counts as modified when either child is, and the assembly
			// reference does not take part.
			return authorizationSettings.IsModified()
				|| configurationSettings.IsModified();
		}

		public override void Load()
		{
			authorizationSettings.Load();
			configurationSettings.Load();

			// Runs after configurationSettings.Load, so the image list is built from the freshly
			// loaded object type settings.
			objectTypeImageList.Initialize(configurationSettings.ConfigurationType,
				configurationSettings.ObjectTypesSettings);

			LoadAdaxesAssemblyInfo();
		}

		public override void Save()
		{
			authorizationSettings.Save();
			configurationSettings.Save();

			// Runs after both children have saved, and like them it changes the same shared
			// configuration object.
			SaveAdaxesAssemblyInfo();
		}

		public override void CopyTo(object copy)
		{

		}

		#endregion
	}
}
