/*
 * Reads the configuration set id from the "daldalio.adaxes/web.ui" section of the application's
 * config file, and gives the text form of Guid.Empty whenever that value is absent, empty or can't
 * be read.
 */
using System;
using System.Configuration;
using System.Globalization;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.AppConfig
{
	/// <summary>
	/// Class gets and sets data from app.config file in settings section.
	/// </summary>
	internal class AppConfigSection : ConfigurationSection
	{
		internal const string SectionName = "daldalio.adaxes/web.ui";

		[ConfigurationProperty("adaxesConfigurationSetId")]
		public string ConfigurationSetId
		{
			get
			{
				string val = (string)this["adaxesConfigurationSetId"];

				// A missing or empty attribute comes back as the Guid.Empty text rather than null
				// or empty.
				if (String.IsNullOrEmpty(val))
					return Guid.Empty.ToString(String.Empty, CultureInfo.InvariantCulture);

				return val;
			}
			set { this["adaxesConfigurationSetId"] = value; }
		}

		public static AppConfigSection ReadOnlyInstance
		{
			get { return (AppConfigSection)System.Configuration.ConfigurationManager.GetSection(AppConfigSection.SectionName); }
		}

		/// <summary>
		/// The whole read sits inside a catch-all, so a missing section, a malformed config file or
		/// an empty value all give the same Guid.Empty text instead of an exception.
		/// </summary>
		internal static string SafeGetConfigurationSetId()
		{
			string defaultConfigurationSetId = Guid.Empty.ToString(String.Empty, CultureInfo.InvariantCulture);

			try
			{
				AppConfigSection appConfigSection = AppConfigSection.ReadOnlyInstance;
				if (appConfigSection == null)
					return defaultConfigurationSetId;

				string configId = appConfigSection.ConfigurationSetId;
				if (string.IsNullOrEmpty(configId))
					return defaultConfigurationSetId;

				return configId;
			}
			catch
			{
				return defaultConfigurationSetId;
			}
		}
	}
}
