using Autofac.Core;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using System.ComponentModel.Design;
using System.Net;
using System.Runtime.CompilerServices;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
	/// <summary>
	/// Provides access to Adaxes directory objects without any user binding.
	/// </summary>
	[ServiceRegistration]
	public class NoCredentialDirectoryObjectProvider : DirectoryObjectProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NoCredentialDirectoryObjectProvider"/> class.
		/// </summary>
		/// <param name="objectCreator">
		/// An <see cref="IAdmTopAdapterCreator"/> object used by <see cref="AdmTopAdapterContext"/>
		/// to create children objects.
		/// </param>
		/// <param name="contextCreator">
		/// A delegate to an <see cref="AdmTopAdapterContext"/> object.
		/// </param>
		/// <param name="adsiConvert">An <see cref="IAdsiConvert"/> object.</param>
		/// <param name="serviceProvider">An <see cref="IAdaxesService"/> provider.</param>
		/// <exception cref="ArgumentNullException"><paramref name="objectCreator"/></exception>
		/// <exception cref="ArgumentNullException"><paramref name="contextCreator"/></exception>
		/// <exception cref="ArgumentNullException"><paramref name="adsiConvert"/></exception>
		/// <exception cref="ArgumentNullException"><paramref name="serviceProvider"/></exception>
		public NoCredentialDirectoryObjectProvider(IAdmTopAdapterCreator objectCreator,
			Func<IAdaxesService, IDirectoryObjectProvider, AdmTopAdapterContext> contextCreator, IAdsiConvert adsiConvert,
			Func<IAdaxesService> serviceProvider)
			: base(objectCreator, contextCreator, adsiConvert)
		{
			// The service is resolved through this delegate on each call rather than captured
			// once, so each bind gets the current service.
			if (serviceProvider == null)
			{
				throw new ArgumentNullException(nameof(serviceProvider));
			}

			this.serviceProvider = serviceProvider;
		}

		/// <inheritdoc/>
		protected override IAdaxesService GetAdaxesService()
		{
			try
			{
				// A resolution failure is unwrapped so callers see the underlying cause instead of
				// the container's wrapper exception.
				return serviceProvider();
			}
			catch (DependencyResolutionException e)
			{
				throw e.GetReasonException();
			}
		}

		/// <inheritdoc/>
		protected override IAdmTop OpenObject(string path, IAdaxesService adaxesService, bool useFastBind)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(path, nameof(path));
			if (adaxesService == null)
			{
				throw new ArgumentNullException(nameof(adaxesService));
			}

			// A null credential opens the object with the service's own access, not a user's.
			return adaxesService.OpenObject(path, (NetworkCredential)null, useFastBind);
		}

		/// <inheritdoc/>
		protected override async Task<IAdmTop> OpenObjectAsync(string path, IAdaxesService adaxesService)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(path, nameof(path));
			if (adaxesService == null)
			{
				throw new ArgumentNullException(nameof(adaxesService));
			}

			// Same as the synchronous path: a null credential means the service's own access.
			return await adaxesService.OpenObjectAsync(path, (NetworkCredential)null);
		}

		private readonly Func<IAdaxesService> serviceProvider;
	}
}
