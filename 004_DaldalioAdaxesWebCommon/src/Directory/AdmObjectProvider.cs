using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;

using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common.Directory.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Implements core logic to provide "wrapped" directory objects.
	/// </summary>
	public abstract class AdmObjectProvider : IAdmObjectProvider
    {
		/// <summary>
		/// The factory that creates appropiate AdmTopWrapper instances.
		/// </summary>
		private IAdmTopWrapperFactory wrapperFactory;

		/// <summary>
		/// The creator of AdmTopWrapperContext instances.
		/// </summary>
		private Func<IAdaxesService, IAdmObjectProvider, AdmTopWrapperContext> wrapperContextCreator;

		/// <summary>
		/// The service that convert COM exceptions into appropiate managed exceptions.
		/// </summary>
		private IAdsiConvert adsiConvert;

		#region Abstract members.

		/// <summary>
		/// Gets the AdaxesService instance that is used by the current operation.
		/// </summary>
		/// <returns>AdaxesService instance that is used by the current operation.</returns>
		protected abstract IAdaxesService GetAdaxesService();

		/// <summary>
		/// Opens an object.
		/// </summary>
		/// <param name="path">The path to the  object.</param>
		/// <param name="adaxesService">The service that provides managment functionality.</param>
		/// <param name="useFastBind">Flag indicates whether the object should be bound in fast manner.</param>
		/// <returns>An instance of IAdmTop.</returns>
        protected abstract IAdmTop OpenObject(string path, IAdaxesService adaxesService, bool useFastBind);

        /// <summary>
        /// Opens an object.
        /// </summary>
        /// <param name="path">The path to the object variant.</param>
        /// <param name="adaxesService">The service that provides application Adaxes functionality.</param>
        /// <returns>An instance of IAdmTop.</returns>
        protected abstract Task<IAdmTop> OpenObjectAsync(string path, IAdaxesService adaxesService);

		#endregion

		#region Constructor.

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmObjectProvider"/> class.
		/// </summary>
		/// <param name="wrapperFactory">The factory that creates appropiate <see cref="AdmTopWrapper"/> instances.</param>
		/// <param name="wrapperContextCreator">Creates <see cref="AdmTopWrapperContext"/> instances.</param>
		/// <param name="adsiConvert">The service that convert to managed exceptions from COM exceptions.</param>
		protected AdmObjectProvider(
			IAdmTopWrapperFactory wrapperFactory,
			Func<IAdaxesService, IAdmObjectProvider, AdmTopWrapperContext> wrapperContextCreator,
			IAdsiConvert adsiConvert)
		{
			// All three dependencies are checked here, so the binding and wrapping code later can
			// use them without null checks.
			if (wrapperFactory == null) {
				throw new ArgumentNullException("wrapperFactory");
			}

			if (wrapperContextCreator == null) {
				throw new ArgumentNullException("wrapperContextCreator");
			}

			if (adsiConvert == null) {
				throw new ArgumentNullException("adsiConvert");
			}

			this.wrapperFactory = wrapperFactory;
			this.wrapperContextCreator = wrapperContextCreator;
			this.adsiConvert = adsiConvert;
		}

		#endregion

		#region IAdmObjectProvider methods.

		/// <summary>
		/// Gets a directory object by specified ADsPath.
		/// </summary>
		/// <param name="key">An identifier of directory object requested.</param>
		/// <returns>The instance of <see cref="IAdmTopWrapper"/> associated with directory object specified.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> equals to <b>null</b>.
		/// </exception>
		public Task<IAdmTopWrapper> GetObjectAsync(DirectoryObjectKey key)
		{
			if (key == null) {
				throw new ArgumentNullException("key");
			}

			// A well-known key resolves to its alias path. Any other key builds an ADsPath with no
			// explicit host.
			string path = this.GetDirectoryObjectPath(key);
            return BindToObjectAsync(path);
        }

		/// <summary>
		/// Gets a directory object by specified ADsPath.
		/// </summary>
		/// <param name="key">An identifier of directory object requested.</param>
		/// <returns>The instance of <see cref="IAdmTopWrapper"/> associated with directory object specified.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> equals to <b>null</b>.
		/// </exception>
		public IAdmTopWrapper GetObject(DirectoryObjectKey key)
		{
			if (key == null) {
				throw new ArgumentNullException("key");
			}

			string path = this.GetDirectoryObjectPath(key);
			// A normal bind yields a full wrapper. GetObjectFast below passes true and gets the
			// fast-bound wrapper kind instead.
			return BindToObject(path, false);
		}

        /// <summary>
        /// Gets a directory object by specified ADsPath performing fast binding.
        /// </summary>
        /// <param name="key">An identifier of directory object requested.</param>
        /// <returns>The instance of <see cref="IAdmTopWrapper" /> associated with directory object specified.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="key" /> equals to <b>null</b>.
        /// </exception>
        public IAdmTopWrapper GetObjectFast(DirectoryObjectKey key)
        {
            if (key == null) {
                throw new ArgumentNullException("key");
            }

            string path = this.GetDirectoryObjectPath(key);
            return BindToObject(path, true);
        }

		/// <summary>
		/// Gets a well known directory object by specified alias.
		/// </summary>
		/// <param name="alias">A well known directory object requested.</param>
		/// <returns>The instance of <see cref="IAdmTopWrapper"/> associated with directory object specified.</returns>
		public Task<IAdmTopWrapper> GetWellKnownObjectAsync(WellKnownDirectoryObject alias)
		{
			string path = GetWellKnownPathObject(alias);
			return BindToObjectAsync(path);
		}

		/// <summary>
		/// Gets a directory object directly from backend server by specified identifier.
		/// </summary>
		/// <param name="key">An identifier of directory object requested.</param>
		/// <returns>The instance of <see cref="IAdmTopWrapper"/> associated with directory object specified.</returns>
		public Task<IAdmTopWrapper> GetBackendObjectAsync(DirectoryObjectKey key)
		{
			// Unlike GetObjectAsync, this does not check key for null. A well-known key still
			// resolves through its alias and ignores the backend host.
			IAdaxesService adaxesService = GetAdaxesService();

			string path = GetDirectoryObjectPath(key, adaxesService.BackendServer);
            return BindToObjectAsync(path);
        }

		/// <summary>
		/// Gets a well known directory object by specified well known entry.
		/// </summary>
		/// <param name="alias">An entry of well known directory object requested.</param>
		/// <returns>The instance of <see cref="IAdmTopWrapper"/> associated with directory object specified.</returns>
		public IAdmTopWrapper GetWellKnownObject(WellKnownDirectoryObject alias)
		{
			string path = GetWellKnownPathObject(alias);
			return BindToObject(path, false);
		}

        /// <summary>
        /// Gets a well known directory object by specified well known entry.
        /// </summary>
        /// <param name="alias">An entry of well known directory object requested.</param>
        /// <returns>The instance of <see cref="IAdmTopWrapper" /> associated with directory object specified.</returns>
        public IAdmTopWrapper GetWellKnownObjectFast(WellKnownDirectoryObject alias)
        {
            string path = this.GetWellKnownPathObject(alias);
            return BindToObject(path, true);
        }

		/// <summary>
		/// Gets the distinguished name of the specified well known directory object.
		/// </summary>
		/// <param name="alias">An entry of well known directory object requested.</param>
		/// <returns>The distinguished name of the specified well known directory object.</returns>
		public string GetWellKnownObjectDN(WellKnownDirectoryObject alias)
		{
			// Only parses the resolved path to take its DN. The object itself is not bound.
			AdsPath objAdsPath = new AdsPath(GetWellKnownPathObject(alias));
			return objAdsPath.DN;
		}

		#endregion

		#region Private helpers.

		/// <summary>
		/// Bind to the dirsectory ojects asynchronous.
		/// </summary>
		/// <param name="path">Path object.</param>
		/// <returns>A Task AdmTopWrapper.</returns>
		private async Task<IAdmTopWrapper> BindToObjectAsync(string path)
        {
            // The service is fetched again in CreateWrapper, so each bind asks the derived
            // provider for it more than once.
            IAdaxesService adaxesService = GetAdaxesService();

            IAdmTop admTop;
            try {
                admTop = await this.OpenObjectAsync(path, adaxesService);
            } catch (COMException ex) {

                // object does not exist?
                if (ex.HResult == ComHresult.FromWin32((int)WinError.ERROR_DS_NO_SUCH_OBJECT)) {
                    // A missing object becomes DirectoryObjectNotFoundException and skips
                    // adsiConvert. The new exception takes the COM error's inner exception, not
                    // the COM error.
                    throw new DirectoryObjectNotFoundException(ex.Message, ex.InnerException);
                }

                // Every other COM failure goes through adsiConvert. Exceptions that are not COM
                // errors pass through unchanged.
                throw adsiConvert.NormalizeException(ex);
            }

            // The async path has no fast-bind option, so it always produces a full wrapper.
            return CreateWrapper(admTop, false);
        }

		/// <summary>
		/// Bind to the dirsectory ojects.
		/// </summary>
		/// <param name="path">Path object.</param>
		/// <param name="useFastBind">Flag indicates whether the object should be bound in fast manner.</param>
		/// <returns>A AdmTopWrapper.</returns>
		private IAdmTopWrapper BindToObject(string path, bool useFastBind)
		{
			IAdaxesService adaxesService = GetAdaxesService();

			IAdmTop admTop;
			try {
				admTop = this.OpenObject(path, adaxesService, useFastBind);
			} catch (COMException ex) {

				// object does not exist?
				if (ex.HResult == ComHresult.FromWin32((int)WinError.ERROR_DS_NO_SUCH_OBJECT)) {
					throw new DirectoryObjectNotFoundException(ex.Message, ex.InnerException);
				}

				// Same mapping as the async path: object-not-found first, then normalization of
				// any other COM failure.
				throw adsiConvert.NormalizeException(ex);
			}

			return CreateWrapper(admTop, useFastBind);
		}

		/// <summary>
		/// Creates the wrapper. 
		/// </summary>
		/// <param name="admTop">Administrative interface.</param>
		/// <param name="useFastBind">Flag indicates whether the object was bound in fast manner.</param>
		/// <returns>A AdmTopWrapper.</returns>
		private IAdmTopWrapper CreateWrapper(IAdmTop admTop, bool useFastBind)
		{
			// Each wrapper gets a new context built from the current service and this provider, so
			// wrappers can open further objects through it.
			IAdaxesService adaxesService = GetAdaxesService();

			// delegate creating a context with characteristics of Adaxes service used
			AdmTopWrapperContext context = this.wrapperContextCreator(adaxesService, this);

			// A fast-bound object must get the matching wrapper kind; the factory chooses the
			// concrete type in both branches.
			if (useFastBind) {
				return this.wrapperFactory.CreateWrapperForFastBound(admTop, context);
			}

			// create appropiate AdmTopWrapper instance
			return this.wrapperFactory.CreateWrapper(admTop, context);
		}

		/// <summary>
		/// Gets the directory object path.
		/// </summary>
		/// <param name="key">Identifier of directory object requested.</param>
		/// <param name="host">A host name which is used to construct a full ADsPath.</param>
		/// <returns>Path object.</returns>
		private string GetDirectoryObjectPath(DirectoryObjectKey key, string host = null)
		{
			// Well-known keys bypass ToAdsPath entirely, so the host argument has no effect on
			// them.
			WellKnownDirectoryObjectKey wellKnownKey = key as WellKnownDirectoryObjectKey;
			if (wellKnownKey != null) {
				return this.GetWellKnownPathObject(wellKnownKey.WellKnownDirectoryObject);
			}

			return key.ToAdsPath(host).ToString();
		}

		/// <summary>
		/// Gets the well known path object. 
		/// </summary>
		/// <param name="alias">Alias.</param>
		/// <returns>Path object.</returns>
		private string GetWellKnownPathObject(WellKnownDirectoryObject alias)
		{
			IAdaxesService adaxesService = GetAdaxesService();
			string wellKnownName;

			switch (alias)
			{
				case WellKnownDirectoryObject.BackendRootDse:
					// The backend RootDSE is the only alias built locally, against the backend
					// server. Every other alias is resolved by the service by name.
					return new AdsPath(adaxesService.BackendServer, "RootDSE").ToString();

				case WellKnownDirectoryObject.PropertyPatternsContainer:
					wellKnownName = "PropertyPatterns";
					break;

				case WellKnownDirectoryObject.BusinessUnitsContainer:
					wellKnownName = "BusinessUnits";
					break;

				case WellKnownDirectoryObject.WebUIConfigurationContainer:
					wellKnownName = "WebUIConfigurationContainer";
					break;

				case WellKnownDirectoryObject.ManagedDomains:
					wellKnownName = "ManagedDomains";
					break;

				case WellKnownDirectoryObject.CloudServicesO365:
					wellKnownName = "CloudServicesO365";
					break;
				case WellKnownDirectoryObject.ConfigurationSetSettings:
					wellKnownName = "ConfigurationSetSettings";
					break;

				case WellKnownDirectoryObject.ServiceSettings:
					wellKnownName = "ServiceSettings";
					break;

				case WellKnownDirectoryObject.WebUISetting:
					wellKnownName = "WebUISetting";
					break;

				case WellKnownDirectoryObject.Reports:
					wellKnownName = "Reports";
					break;

				case WellKnownDirectoryObject.ReportOverviews:
					wellKnownName = "ReportOverviews";
					break;

				case WellKnownDirectoryObject.ReportRoot:
					// The enum member is ReportRoot but the service name is "ReportsRoot"; the
					// string passed to the service is what matters.
					wellKnownName = "ReportsRoot";
					break;

				case WellKnownDirectoryObject.ReplicatedPartition:
					wellKnownName = "ReplicatedPartition";
					break;

				case WellKnownDirectoryObject.ApprovalRequests:
					wellKnownName = "ApprovalRequests";
					break;

				case WellKnownDirectoryObject.ConfigurationRoot:
					wellKnownName = "ConfigurationRoot";
					break;

				case WellKnownDirectoryObject.CustomCommands:
					wellKnownName = "CustomCommands";
					break;

				case WellKnownDirectoryObject.ServiceLog:
					wellKnownName = "ServiceLog";
					break;

				default:
					// An alias with no case here, including any enum member added later, throws
					// ArgumentOutOfRangeException rather than resolving.
					throw new ArgumentOutOfRangeException("alias");
			}

			return adaxesService.GetWellKnowObjectPath(wellKnownName);
		}

		#endregion
	}
}
