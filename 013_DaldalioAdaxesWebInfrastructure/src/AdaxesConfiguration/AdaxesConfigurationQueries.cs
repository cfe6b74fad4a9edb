using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration
{
	/// <summary>
	/// Represents a set of methods for configuration objects retrieving.
	/// </summary>
	[ServiceRegistration(typeof(IAdaxesConfigurationQueries))]
	public class AdaxesConfigurationQueries : BaseAdsiAdapter<IAdmConfigurationQueries>, IAdaxesConfigurationQueries
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdaxesConfigurationQueries" /> class.
		/// </summary>
		/// <param name="adaxesService">The <see cref="IAdaxesService"/> object.</param>
		/// <param name="context">The <see cref="AdsiAdapterContext"/> object.</param>
		/// <param name="customCommandInfoCreator">A <see cref="Func{T,TResult}"/> object that creates
		/// <see cref="ICustomCommandInfo" />.</param>
		/// <exception cref="ArgumentNullException"><paramref name="adaxesService"/> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="customCommandInfoCreator"/> is <see langword="null" />.</exception>
		public AdaxesConfigurationQueries(Lazy<IAdaxesService> adaxesService, AdsiAdapterContext context,
			Func<IAdmCustomCommandInfo, ICustomCommandInfo> customCommandInfoCreator)
			: base(CreateAdaptee(adaxesService), context)
		{
			// The service argument is checked in CreateAdaptee during base construction, before
			// this check runs.
			if (customCommandInfoCreator == null)
			{
				throw new ArgumentNullException(nameof(customCommandInfoCreator));
			}

			this.customCommandInfoCreator = customCommandInfoCreator;
		}

		/// <summary>
		/// Get changes tracker for the custom commands.
		/// </summary>
		/// <returns>Changes tracker for the custom commands or <c>null</c> when changes tracking is not supported.</returns>
		public IDirectoryChangesTracker GetCustomCommandsChangesTracker()
		{
			// Change tracking needs the newer queries interface; without it null is returned
			// rather than an error.
			var queries = Adaptee as IAdmConfigurationQueries2;
			if (queries == null)
			{
				return null;
			}
			return new DirectoryChangesTracker(queries.CustomCommandsChangesTracker, Context.Logger);
		}


		/// <summary>
		/// Gets information on Custom commands available in Active Directory.
		/// </summary>
		/// <param name="onlyEnabledCommands">Include only enabled commands if <e>true</e>. Otherwise all custom commands.</param>
		public ICustomCommandInfo[] GetCustomCommandsInfo(bool onlyEnabledCommands)
		{
			try
			{
				var customCommandsInfo = Adaptee.GetCustomCommandsInfo(onlyEnabledCommands);
				return Array.ConvertAll((object[])customCommandsInfo,
					new Converter<object, ICustomCommandInfo>(item => customCommandInfoCreator((IAdmCustomCommandInfo)item)));
			}
			catch (COMException e)
			{
				// Error 8240 means nothing could be listed, so it is treated as an empty result
				// rather than a failure.
				if (e.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_NO_SUCH_OBJECT))
				{
					return Array.Empty<ICustomCommandInfo>();
				}

				throw;
			}
		}

		/// <summary>
		/// Get changes tracker for the security roles.
		/// </summary>
		/// <returns>Changes tracker for the security roles or <c>null</c> when changes tracking is not supported.</returns>
		public IDirectoryChangesTracker GetSecurityRolesChangesTracker()
		{
			// Same as the custom commands tracker, but security roles need the third version of
			// the queries interface.
			var queries = Adaptee as IAdmConfigurationQueries3;
			if (queries == null)
			{
				return null;
			}
			return new DirectoryChangesTracker(queries.SecurityRolesChangesTracker, Context.Logger);
		}

		private static Lazy<IAdmConfigurationQueries> CreateAdaptee(Lazy<IAdaxesService> adaxesService)
		{
			if (adaxesService == null)
			{
				throw new ArgumentNullException(nameof(adaxesService));
			}

			// The configuration queries object is fetched on first use, so building this adapter
			// does not contact the service.
			return new Lazy<IAdmConfigurationQueries>(() => adaxesService.Value.GetConfigurationQueries());
		}

		private readonly Func<IAdmCustomCommandInfo, ICustomCommandInfo> customCommandInfoCreator;
	}
}
