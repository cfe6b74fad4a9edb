/*
 * Drives one migration of a legacy web interface folder into a destination web UI configuration.
 * Migrate first gathers the source: it rewrites the folder's Web.config so its section types
 * resolve to the legacy configuration classes in this assembly, opens that file, and loads the
 * optional logo and favicon. The result goes to WebUITypeConfigurationMigrator, and the
 * destination object is saved only after the migrator returns.
 */
using System;
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Migration.Migrators;

namespace Daldalio.Adaxes.Web.Migration.Utils
{
	public class MigrationProcessor
	{
		private string sourceConfigPath;
		private string sourceConfigName;

		private IAdmWebUITypeConfiguration destConfig;
		private IAdmWebUIConfigurationContainer webUIConfigContainer;

		public MigrationProcessor(string sourceConfigPath, string sourceConfigName,
			IAdmWebUITypeConfiguration destConfig, IAdmWebUIConfigurationContainer webUIConfigContainer)
		{
			// An empty path is rejected as well as a null one.
			if (string.IsNullOrEmpty(sourceConfigPath))
				throw new ArgumentNullException("sourceConfigPath");

			if (destConfig == null)
				throw new ArgumentNullException("destConfig");

			if (webUIConfigContainer == null)
				throw new ArgumentNullException("webUIConfigContainer");

			this.sourceConfigPath = sourceConfigPath;
			this.sourceConfigName = sourceConfigName;
			this.destConfig = destConfig;
			this.webUIConfigContainer = webUIConfigContainer;
		}

		public void Migrate()
		{
			SourceWebuiSettings src = GetSourceWebuiSettings();			
			var webUiMigrator = new WebUITypeConfigurationMigrator(sourceConfigName, destConfig, webUIConfigContainer);
			// The migrator's changes to destConfig are committed by the SetInfo call that follows.
			webUiMigrator.Migrate(src);
			((IADs)destConfig).SetInfo();
		}

		private SourceWebuiSettings GetSourceWebuiSettings()
		{
			//
			// WebUI configuration.
			//
            string webConfigFileName = Path.Combine(sourceConfigPath, "Web.config");
			// Must run before the file is opened, so the type names the configuration system
			// resolves already point at the migration assembly. This overwrites Web.config in the
			// source folder.
			PatchWebConfigNamespace(webConfigFileName);

            var webConfigFileMap = new ExeConfigurationFileMap { ExeConfigFilename = webConfigFileName } ;

			var configuration = ConfigurationManager.OpenMappedExeConfiguration(webConfigFileMap, ConfigurationUserLevel.None);

			//
			// Company logo.
			//
			string logoPath = Path.Combine(sourceConfigPath, "company.logo.png");
			byte[] companyLogo = null;
			// A missing file leaves the logo or favicon null instead of failing.
			if (File.Exists(logoPath))
				companyLogo = File.ReadAllBytes(logoPath);

			//
			// Favicon.
			//
			string faviconPath = Path.Combine(sourceConfigPath, "favicon.ico");
			byte[] favicon = null;
			if (File.Exists(faviconPath))
				favicon = File.ReadAllBytes(faviconPath);

			return new SourceWebuiSettings(sourceConfigName, configuration, companyLogo, favicon);
		}

		private void PatchWebConfigNamespace(string fileName)
		{
			string content = File.ReadAllText(fileName);

            // The regex runs first because it also swaps the assembly name after the comma. If the
            // plain Replace below ran first, it would change the section type's namespace, the
            // regex would find nothing, and the old assembly name would stay.
            Regex regex = new Regex(@"Daldalio\.Adaxes\.Web\.Configuration\.WebInterfaceSection,\s*Daldalio.Adaxes.Web");
            content = regex.Replace(content, @"Daldalio.Adaxes.Web.Migration.LegacyConfiguration.WebInterfaceSection, Daldalio.Adaxes.Web.Migration");
            // Rewrites every other type attribute that starts with the old
            // Daldalio.Adaxes.Web.Configuration. namespace, changing only the namespace.
            content = content.Replace("type=\"Daldalio.Adaxes.Web.Configuration.", "type=\"Daldalio.Adaxes.Web.Migration.LegacyConfiguration.");

			File.WriteAllText(fileName, content);
		}
	}
}
