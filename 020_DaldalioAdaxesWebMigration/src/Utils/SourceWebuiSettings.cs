/*
 * Holds what was read from one legacy web interface folder for the migrator: the opened Web.config
 * configuration, the folder's name, and the raw logo and favicon bytes. Only the configuration and
 * the name are required; either image may be null when its file is missing.
 */
using System.Configuration;
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Web.Migration.Utils
{
	using Configuration = System.Configuration.Configuration;
	public class SourceWebuiSettings
	{
		private string sourceConfigName;
		private byte[] companyLogo;
		private byte[] favicon;
		private Configuration configuration;

		public SourceWebuiSettings(string sourceConfigName, Configuration configuration, byte[] companyLogo, byte[] favicon)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(sourceConfigName, "directoryName");

			if (configuration == null)
				throw new ArgumentNullException("configuration");

			this.sourceConfigName = sourceConfigName;
			this.companyLogo = companyLogo;
			this.favicon = favicon;
			this.configuration = configuration;
		}

		public byte[] CompanyLogo { get { return companyLogo; } }
        public string SourceConfigName { get { return sourceConfigName; } }
		public byte[] Favicon { get { return favicon; } }
		public Configuration WebUIConfiguration { get { return configuration; } }
	}
}
