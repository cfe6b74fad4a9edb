using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using IAdaxesService = Daldalio.Adaxes.Web.Core.Common.IAdaxesService;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Daldalio.Adaxes.Web.Infrastructure.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
	/// <summary>
	/// Provides means to access Adaxes directory objects.
	/// </summary>
	public abstract class DirectoryObjectProvider : IDirectoryObjectProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectProvider"/> class.
		/// </summary>
		/// <param name="objectCreator">
		/// An <see cref="IAdmTopAdapterCreator"/> object used by <see cref="AdmTopAdapterContext"/>
		/// to create children objects.
		/// </param>
		/// <param name="contextCreator">
		/// A delegate to an <see cref="AdmTopAdapterContext"/> object.
		/// </param>
		/// <param name="adsiConvert">An <see cref="IAdsiConvert"/> object.</param>
		/// <exception cref="ArgumentNullException"><paramref name="objectCreator"/></exception>
		/// <exception cref="ArgumentNullException"><paramref name="contextCreator"/></exception>
		/// <exception cref="ArgumentNullException"><paramref name="adsiConvert"/></exception>
		protected DirectoryObjectProvider(IAdmTopAdapterCreator objectCreator,
			Func<IAdaxesService, IDirectoryObjectProvider, AdmTopAdapterContext> contextCreator, IAdsiConvert adsiConvert)
		{
			// All three dependencies are checked here, so derived providers only need to check
			// their own extra arguments.
			this.objectCreator = objectCreator ?? throw new ArgumentNullException(nameof(objectCreator));
			this.contextCreator = contextCreator ?? throw new ArgumentNullException(nameof(contextCreator));
			this.adsiConvert = adsiConvert ?? throw new ArgumentNullException(nameof(adsiConvert));
		}

		/// <summary>
		/// Gets <see cref="IDirectoryObject"/> of the backend server using user credentials.
		/// </summary>
		/// <param name="key">The <see cref="DirectoryObjectKey" /> object.</param>
		/// <returns><see cref="IDirectoryObject"/> representing Adaxes directory object.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="key"/></exception>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public IDirectoryObject GetObject(DirectoryObjectKey key)
		{
			return GetObject<IDirectoryObject>(key);
		}

		/// <summary>
		/// Gets <see cref="IDirectoryObject"/> of the backend server using user credentials.
		/// </summary>
		/// <param name="key">The <see cref="DirectoryObjectKey" /> object.</param>
		/// <param name="domain">Domain of the directory object.</param>
		/// <returns><see cref="IDirectoryObject"/> representing Adaxes directory object.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="key"/></exception>
		/// <exception cref="ArgumentNullException"><paramref name="domain"/> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentException"><paramref name="domain"/> is an empty string or consists only of white-space characters.</exception>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public IDirectoryObject GetObject(DirectoryObjectKey key, string domain)
		{
			return GetObject<IDirectoryObject>(key, domain);
		}

		/// <summary>
		/// Gets <typeparamref name="T"/> representing directory object.
		/// </summary>
		/// <param name="key">The <see cref="DirectoryObjectKey" /> object.</param>
		/// <typeparam name="T">Type of <see cref="IDirectoryObject"/> to get.</typeparam>
		/// <returns><typeparamref name="T"/> representing directory object.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="key"/></exception>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public T GetObject<T>(DirectoryObjectKey key)
			where T : IDirectoryObject
		{
			ExceptionHelper.ThrowIfNull(key, nameof(key));

			// A null host lets the key build its path without a server part; the domain overload
			// passes the domain in its place.
			return GetObjectCore<T>(key, null);
		}

		/// <summary>
		/// Gets <typeparamref name="T"/> representing directory object.
		/// </summary>
		/// <param name="key">The <see cref="DirectoryObjectKey" /> object.</param>
		/// <param name="domain">Domain of the directory object.</param>
		/// <typeparam name="T">Type of <see cref="IDirectoryObject"/> to get.</typeparam>
		/// <returns><typeparamref name="T"/> representing directory object.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="key"/></exception>
		/// <exception cref="ArgumentNullException"><paramref name="domain"/> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentException"><paramref name="domain"/> is an empty string or consists only of white-space characters.</exception>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public T GetObject<T>(DirectoryObjectKey key, string domain)
			where T : IDirectoryObject
		{
			ExceptionHelper.ThrowIfNull(key, nameof(key));
			// The domain becomes the host of the path, so an empty domain is rejected rather than
			// silently falling back to the no-host path.
			ExceptionHelper.ThrowIfNullOrEmpty(domain, nameof(domain));

			return GetObjectCore<T>(key, domain);
		}

		/// <summary>
		/// Gets <see cref="IDirectoryObject"/> of the backend server using user credentials.
		/// </summary>
		/// <param name="key">The <see cref="DirectoryObjectKey" /> object.</param>
		/// <returns><see cref="IDirectoryObject"/> representing Adaxes directory object.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="key"/></exception>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public Task<IDirectoryObject> GetObjectAsync(DirectoryObjectKey key)
		{
			return GetObjectAsync<IDirectoryObject>(key);
		}

		/// <summary>
		/// Gets <typeparamref name="T"/> of the backend server using user credentials.
		/// </summary>
		/// <param name="key">The <see cref="DirectoryObjectKey" /> object.</param>
		/// <typeparam name="T">Type of <see cref="IDirectoryObject"/> to get.</typeparam>
		/// <returns><typeparamref name="T"/> representing Adaxes directory object.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="key"/></exception>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public Task<T> GetObjectAsync<T>(DirectoryObjectKey key)
			where T : IDirectoryObject
		{
			// The key is checked before the service is resolved, so a null key fails fast without
			// touching the service.
			ExceptionHelper.ThrowIfNull(key, nameof(key));

			var adaxesService = GetAdaxesService();
			var path = GetDirectoryObjectPath(key, null, adaxesService);
			return BindToObjectAsync<T>(path, adaxesService);
		}

		/// <summary>
		/// Gets an <see cref="IDirectoryObject"/> of the backend server using user credentials.
		/// Does not validate object existence and does not update its properties.
		/// Therefore, it can be used only in limited scenarios.
		/// </summary>
		/// <param name="key">The <see cref="DirectoryObjectKey" /> object.</param>
		/// <returns>An <see cref="IDirectoryObject"/> representing the specified Adaxes directory object.
		/// Returns <see langword="null"></see> if <paramref name="key"/> refers to a non-existing directory object.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="key"/></exception>
		public IDirectoryObject GetObjectFast(DirectoryObjectKey key)
		{
			// Fast bind returns a reference without loading properties, so a missing object is not
			// reported here and the result may refer to nothing.
			if (key == null) throw new ArgumentNullException(nameof(key));

			var adaxesService = GetAdaxesService();
			var path = GetDirectoryObjectPath(key, null, adaxesService);
			return BindToObject<IDirectoryObject>(path, true, adaxesService);
		}

		/// <summary>
		/// Gets <see cref="IDirectoryObject"/> of a well-known Active Directory object.
		/// </summary>
		/// <param name="alias"><see cref="WellKnownDirectoryObject"/> value.</param>
		/// <returns><see cref="IDirectoryObject"/> of the requested well-known Active Directory object.</returns>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public IDirectoryObject GetWellKnownObject(WellKnownDirectoryObject alias)
		{
			return GetWellKnownObject<IDirectoryObject>(alias);
		}

		/// <summary>
		/// Gets <typeparamref name="T"/> of a well-known Active Directory object.
		/// </summary>
		/// <param name="alias"><see cref="WellKnownDirectoryObject"/> value.</param>
		/// <returns><typeparamref name="T"/> of the requested well-known Active Directory object.</returns>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public T GetWellKnownObject<T>(WellKnownDirectoryObject alias)
			where T : IDirectoryObject
		{
			var adaxesService = GetAdaxesService();
			var path = GetWellKnownPathObject(alias, adaxesService);
			// Well-known objects are bound normally, so a missing object surfaces as
			// DirectoryObjectNotFoundException from the bind.
			return BindToObject<T>(path, false, adaxesService);
		}

		/// <summary>
		/// Gets <see cref="IDirectoryObject"/> of a well-known Active Directory object.
		/// </summary>
		/// <param name="alias"><see cref="WellKnownDirectoryObject"/> value.</param>
		/// <returns><see cref="IDirectoryObject"/> of the requested well-known Active Directory object.</returns>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public Task<IDirectoryObject> GetWellKnownObjectAsync(WellKnownDirectoryObject alias)
		{
			return GetWellKnownObjectAsync<IDirectoryObject>(alias);
		}

		/// <summary>
		/// Gets <typeparamref name="T"/> of a well-known Active Directory object.
		/// </summary>
		/// <param name="alias"><see cref="WellKnownDirectoryObject"/> value.</param>
		/// <returns><typeparamref name="T"/> of the requested well-known Active Directory object.</returns>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public Task<T> GetWellKnownObjectAsync<T>(WellKnownDirectoryObject alias)
			where T : IDirectoryObject
		{
			var adaxesService = GetAdaxesService();
			var path = GetWellKnownPathObject(alias, adaxesService);
			return BindToObjectAsync<T>(path, adaxesService);
		}

		/// <summary>
		/// Gets <see cref="IDirectoryObject"/> of a well-known Active Directory object.
		/// Does not validate object existence and does not update its properties.
		/// Therefore, it can be used only in limited scenarios.
		/// </summary>
		/// <param name="alias"><see cref="WellKnownDirectoryObject"/> value.</param>
		/// <returns><see cref="IDirectoryObject"/> of the requested well-known Active Directory object.</returns>
		public IDirectoryObject GetWellKnownObjectFast(WellKnownDirectoryObject alias)
		{
			var adaxesService = GetAdaxesService();
			var path = GetWellKnownPathObject(alias, adaxesService);
			return BindToObject<IDirectoryObject>(path, true, adaxesService);
		}

		/// <summary>
		/// Gets <see cref="IDirectoryObject"/> of the backend server using backend server credentials.
		/// </summary>
		/// <param name="key">The <see cref="DirectoryObjectKey" /> object.</param>
		/// <returns><see cref="IDirectoryObject"/> representing Adaxes directory object.</returns>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public IDirectoryObject GetBackendObject(DirectoryObjectKey key)
		{
			return GetBackendObject<IDirectoryObject>(key);
		}

		/// <summary>
		/// Gets <typeparamref name="T"/> of the backend server using backend server credentials.
		/// </summary>
		/// <param name="key">The <see cref="DirectoryObjectKey" /> object.</param>
		/// <typeparam name="T">Type of <see cref="IDirectoryObject"/> to get.</typeparam>
		/// <returns><typeparamref name="T"/> representing Adaxes directory object.</returns>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public T GetBackendObject<T>(DirectoryObjectKey key) where T : IDirectoryObject
		{
			// The key is not null-checked here, unlike GetObject; the host is the backend server,
			// so the path targets that server directly.
			var adaxesService = GetAdaxesService();
			var path = GetDirectoryObjectPath(key, adaxesService.BackendServer, adaxesService);
			return BindToObject<T>(path, false, adaxesService);
		}

		/// <summary>
		/// Gets <see cref="IDirectoryObject"/> of the backend server using backend server credentials.
		/// </summary>
		/// <param name="key">The <see cref="DirectoryObjectKey" /> object.</param>
		/// <returns><see cref="IDirectoryObject"/> representing Adaxes directory object.</returns>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public Task<IDirectoryObject> GetBackendObjectAsync(DirectoryObjectKey key)
		{
			return GetBackendObjectAsync<IDirectoryObject>(key);
		}

		/// <summary>
		/// Gets <typeparamref name="T"/> of the backend server using backend server credentials.
		/// </summary>
		/// <param name="key">The <see cref="DirectoryObjectKey" /> object.</param>
		/// <typeparam name="T">Type of <see cref="IDirectoryObject"/> to get.</typeparam>
		/// <returns><typeparamref name="T"/> representing Adaxes directory object.</returns>
		/// <exception cref="DirectoryObjectNotFoundException">Object not found.</exception>
		public Task<T> GetBackendObjectAsync<T>(DirectoryObjectKey key)
			where T : IDirectoryObject
		{
			var adaxesService = GetAdaxesService();
			var path = GetDirectoryObjectPath(key, adaxesService.BackendServer, adaxesService);
			return BindToObjectAsync<T>(path, adaxesService);
		}

		/// <summary>
		/// Gets the distinguished name of a well-known Active Directory object.
		/// </summary>
		/// <param name="alias"><see cref="WellKnownDirectoryObject"/> object.</param>
		/// <returns>The distinguished name of the requested well-known Active Directory object.</returns>
		public string GetWellKnownObjectDN(WellKnownDirectoryObject alias)
		{
			// Only the DN part of the resolved path is returned, and no bind is performed, so the
			// object's existence is not checked.
			var path = new AdsPath(GetWellKnownPathObject(alias, GetAdaxesService()));
			return path.DN;
		}

		/// <summary>
		/// Gets an instance of <see cref="IAdaxesService"/>.
		/// </summary>
		protected abstract IAdaxesService GetAdaxesService();

		/// <summary>
		/// Gets an instance of <see cref="IAdmTop"/>.
		/// </summary>
		/// <param name="adaxesService">The <see cref="IAdaxesService"/> object.</param>
		/// <param name="path">An object's full ADsPath.</param>
		/// <param name="useFastBind">Sets fast binding mode if object`s Global Catalog (GC) is used.
		/// In a network environment, setting this flag forces ADsOpenObject to return references
		/// to objects in a GC rather than to domains that hold the real objects.
		/// The provider simply returns a reference to a GC object; it does not establish a connection
		/// with an actual domain controller (DC) or load the object's properties.
		/// In non-GC cases, setting this flag has no effect.
		/// </param>
		/// <returns><see cref="IAdmTop"/> object.</returns>
		protected abstract IAdmTop OpenObject(string path, IAdaxesService adaxesService, bool useFastBind);

		/// <summary>
		/// Gets an instance of <see cref="IAdmTop"/> asynchronously.
		/// </summary>
		/// <param name="adaxesService">The <see cref="IAdaxesService"/> object.</param>
		/// <param name="path">An object's full ADsPath.</param>
		/// <returns><see cref="IAdmTop"/> object.</returns>
		protected abstract Task<IAdmTop> OpenObjectAsync(string path, IAdaxesService adaxesService);

		/// <summary>
		/// Gets an instance of <see cref="IAdsiConvert"/>.
		/// </summary>
		protected IAdsiConvert AdsiConvert => adsiConvert;

		/// <summary>
		/// Shared by both synchronous GetObject overloads; host is either null or a non-empty
		/// domain.
		/// </summary>
		private T GetObjectCore<T>(DirectoryObjectKey key, string host)
			where T : IDirectoryObject
		{
			var adaxesService = GetAdaxesService();
			var path = GetDirectoryObjectPath(key, host, adaxesService);
			return BindToObject<T>(path, false, adaxesService);
		}

		private static string GetDirectoryObjectPath(DirectoryObjectKey key, string host,
			IAdaxesService adaxesService)
		{
			// An invalid key is reported as not found before any path is built, so no bind is
			// attempted for it.
			if (key is InvalidDirectoryObjectKey)
			{
				throw new DirectoryObjectNotFoundException(Strings.ObjectNotExist);
			}

			// Well-known keys ignore the host and resolve through the service, so the domain and
			// backend overloads do not change their path.
			if (key is WellKnownDirectoryObjectKey wellKnow)
			{
				return GetWellKnownPathObject(wellKnow.WellKnownDirectoryObject, adaxesService);
			}

			return key.ToAdsPath(host).ToString();
		}

		private static string GetWellKnownPathObject(WellKnownDirectoryObject alias, IAdaxesService adaxesService)
		{
			switch (alias)
			{
				case WellKnownDirectoryObject.BackendRootDse:
					// RootDSE is built locally against the backend server; every other alias is
					// looked up from the service by name.
					return new AdsPath(adaxesService.BackendServer, "RootDSE").ToString();
				case WellKnownDirectoryObject.PropertyPatternsContainer:
					return adaxesService.GetWellKnowObjectPath("PropertyPatterns");
				case WellKnownDirectoryObject.BusinessUnitsContainer:
					return adaxesService.GetWellKnowObjectPath("BusinessUnits");
				case WellKnownDirectoryObject.BusinessUnitQueries:
					return adaxesService.GetWellKnowObjectPath("BusinessUnitQueries");
				case WellKnownDirectoryObject.WebUIConfigurationContainer:
					return adaxesService.GetWellKnowObjectPath("WebUIConfigurationContainer");
				case WellKnownDirectoryObject.ManagedDomains:
					return adaxesService.GetWellKnowObjectPath("ManagedDomains");
				case WellKnownDirectoryObject.CloudServicesM365:
					return adaxesService.GetWellKnowObjectPath("CloudServicesO365");
				case WellKnownDirectoryObject.ConfigurationSetSettings:
					return adaxesService.GetWellKnowObjectPath("ConfigurationSetSettings");
				case WellKnownDirectoryObject.ServiceSettings:
					return adaxesService.GetWellKnowObjectPath("ServiceSettings");
				case WellKnownDirectoryObject.WebUISetting:
					return adaxesService.GetWellKnowObjectPath("WebUISetting");
				case WellKnownDirectoryObject.Reports:
					return adaxesService.GetWellKnowObjectPath("Reports");
				case WellKnownDirectoryObject.ReportOverviews:
					return adaxesService.GetWellKnowObjectPath("ReportOverviews");
				case WellKnownDirectoryObject.ReportRoot:
					return adaxesService.GetWellKnowObjectPath("ReportsRoot");
				case WellKnownDirectoryObject.ReplicatedPartition:
					return adaxesService.GetWellKnowObjectPath("ReplicatedPartition");
				case WellKnownDirectoryObject.ApprovalRequests:
					return adaxesService.GetWellKnowObjectPath("ApprovalRequests");
				case WellKnownDirectoryObject.ConfigurationRoot:
					return adaxesService.GetWellKnowObjectPath("ConfigurationRoot");
				case WellKnownDirectoryObject.CustomCommands:
					return adaxesService.GetWellKnowObjectPath("CustomCommands");
				case WellKnownDirectoryObject.ServiceLog:
					return adaxesService.GetWellKnowObjectPath("ServiceLog");
				case WellKnownDirectoryObject.SecurityRoles:
					return adaxesService.GetWellKnowObjectPath("AccessControlRoles");
				case WellKnownDirectoryObject.ClientAppContainer:
					return adaxesService.GetWellKnowObjectPath("ClientAppsContainer");
				case WellKnownDirectoryObject.HiddenUserObjectsRootContainer:
					return adaxesService.GetWellKnowObjectPath("HiddenUserObjectsRootContainer");
				// An unlisted enum value throws instead of producing an empty path; a new alias
				// needs its own case here.
				default:
					throw new ArgumentOutOfRangeException(nameof(alias));
			}
		}

		private T BindToObject<T>(string path, bool useFastBind, IAdaxesService adaxesService)
			where T : IDirectoryObject
		{
			IAdmTop top;

			try
			{
				// Only COM failures from opening are normalized; the adapter creation below runs
				// outside the try, so its failures propagate unchanged.
				top = OpenObject(path, adaxesService, useFastBind);
			}
			catch (COMException e)
			{
				throw NormalizeOpenObjectException(e, path);
			}

			// A fresh context is made for each bind, tied to the service used for this call and to
			// this provider.
			var context = contextCreator.Invoke(adaxesService, this);
			return objectCreator.Create<T>(top, context);
		}

		private async Task<T> BindToObjectAsync<T>(string path, IAdaxesService adaxesService)
			where T : IDirectoryObject
		{
			IAdmTop top;

			try
			{
				top = await OpenObjectAsync(path, adaxesService);
			}
			catch (COMException e)
			{
				throw NormalizeOpenObjectException(e, path);
			}

			var context = contextCreator.Invoke(adaxesService, this);
			return objectCreator.Create<T>(top, context);
		}

		private Exception NormalizeOpenObjectException(COMException e, string path)
		{
			// Both Win32 codes 8202 and 8240 are mapped to not-found; any other COM error goes
			// through the general converter.
			if (e.HResult == ComHresult.FromWin32(8202) || e.HResult == ComHresult.FromWin32(8240))
			{
				// Distinct the error message based on
				// whether ADS_PATH_FILE was not found or the object exists but user has no 'List Object' permission
				var error = new AdsPath(path).PathType == AdsPathType.File
					? e.Message
					: Strings.ObjectNotExist;

				return new DirectoryObjectNotFoundException(error, e.InnerException);
			}

			return adsiConvert.NormalizeException(e);
		}

		private readonly IAdmTopAdapterCreator objectCreator;
		private readonly Func<IAdaxesService, IDirectoryObjectProvider, AdmTopAdapterContext> contextCreator;
		private readonly IAdsiConvert adsiConvert;
	}
}
