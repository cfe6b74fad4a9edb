/*
 * Reads the daldalio/spmlWebService section from a config file that sits beside the executing
 * assembly. The file is read once, on first access to WebServiceSection, and the section is kept
 * for the life of the process.
 */
using System.Configuration;
using System.IO;
using System.Reflection;

namespace Daldalio.Adaxes.SpmlWebService.Configuration
{
	public static class ConfigurationProvider
	{
		private const string configFileName = "Daldalio.Adaxes.SpmlWebService.config";

		/// <summary>
		/// Lazy defers the file read until first use and runs the factory once even under
		/// concurrent access; an exception thrown by the factory is cached and rethrown on later
		/// reads.
		/// </summary>
		private static readonly Lazy<SpmlWebServiceConfigurationSection> webServiceSection = new Lazy<SpmlWebServiceConfigurationSection>(GetWebServiceSection);

		public static string FilePath
		{
			get
			{
				string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

				return Path.Combine(path, configFileName);
			}
		}

		public static SpmlWebServiceConfigurationSection WebServiceSection
		{
			get
			{
				return webServiceSection.Value;
			}
		}

		private static SpmlWebServiceConfigurationSection GetWebServiceSection()
		{
			var fileMap = new ExeConfigurationFileMap
			{
				ExeConfigFilename = FilePath
			};

			var configuration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
			var webServiceSection = (SpmlWebServiceConfigurationSection) configuration.GetSection("daldalio/spmlWebService");

			return webServiceSection;
		}
	}
}
