using System.Configuration;
using System.IO;
using Daldalio.Adaxes.SpmlWebService.Common;
using Daldalio.Adaxes.SpmlWebService.Configuration;
using Daldalio.Adaxes.SpmlWebService.Resources;
using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Profiles;
using Daldalio.Spml2Library.Profiles.Dsml;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Adaxes.SpmlWebService
{
	/// <summary>
	/// Readies the web service before its first request: the DSML profile and the directory value
	/// converter are registered with the SPML library, and the configuration, schema and capabilities
	/// are loaded. Any failure there is fatal to the service.
	/// </summary>
	public static class Initializer
	{
		private static readonly object initSync = new object();
		private static bool initialized;

		/// <summary>
		/// Runs once; later calls return at once.
		/// </summary>
		/// <exception cref="FatalErrorException">The configuration file is missing or one of the files
		/// it names cannot be read.</exception>
		public static void Init()
		{
			lock (initSync)
			{
				if (initialized)
				{
					return;
				}

				string configFile = ConfigurationProvider.FilePath;
				if (!File.Exists(configFile))
				{
					throw new FatalErrorException(ExceptionHelper.FormatMessage(Strings.ErrorFileNotExist, configFile));
				}

				try
				{
					ObjectFactory.Instance.RegisterProfileRegistrar(new DsmlProfileRegistrar());
					DsmlValueConverter.RegisterConverter(new AdsiTypesValueConverter());

					_ = ConfigurationProvider.WebServiceSection;
					_ = SpmlTargetsInfo.Instance;
				}
				catch (ConfigurationErrorsException ex)
				{
					throw new FatalErrorException(ex.Message, ex);
				}
				catch (InitializationException ex)
				{
					throw new FatalErrorException(ex.Message, ex);
				}

				initialized = true;
			}
		}

		/// <summary>
		/// Takes back what Init registered.
		/// </summary>
		public static void Shutdown()
		{
			lock (initSync)
			{
				if (!initialized)
				{
					return;
				}

				DsmlValueConverter.UnregisterConverters(typeof(AdsiTypesValueConverter));
				ObjectFactory.Instance.UnregisterProfileRegistrars(typeof(DsmlProfileRegistrar));
				initialized = false;
			}
		}
	}
}
