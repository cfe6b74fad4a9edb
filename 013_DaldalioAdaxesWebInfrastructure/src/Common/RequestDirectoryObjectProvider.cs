using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Infrastructure.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
	/// <summary>
	/// Provides access to Adaxes directory objects with user credentials.
	/// </summary>
	[ServiceRegistration]
	public class RequestDirectoryObjectProvider : DirectoryObjectProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RequestDirectoryObjectProvider"/> class.
		/// </summary>
		/// <param name="objectCreator">
		/// An <see cref="IAdmTopAdapterCreator"/> object used by <see cref="AdmTopAdapterContext"/>
		/// to create children objects.
		/// </param>
		/// <param name="contextCreator">
		/// A delegate to an <see cref="AdmTopAdapterContext"/> object.
		/// </param>
		/// <param name="adsiConvert">An <see cref="IAdsiConvert"/> object.</param>
		/// <param name="requestState">An instance of <see cref="HttpRequestState"/>.</param>
		/// <exception cref="ArgumentNullException"><paramref name="objectCreator"/></exception>
		/// <exception cref="ArgumentNullException"><paramref name="contextCreator"/></exception>
		/// <exception cref="ArgumentNullException"><paramref name="adsiConvert"/></exception>
		/// <exception cref="ArgumentNullException"><paramref name="requestState"/></exception>
		public RequestDirectoryObjectProvider(IAdmTopAdapterCreator objectCreator,
			Func<IAdaxesService, IDirectoryObjectProvider, AdmTopAdapterContext> contextCreator, IAdsiConvert adsiConvert,
			HttpRequestState requestState)
			: base(objectCreator, contextCreator, adsiConvert)
		{
			// Only the request state is checked here; the other arguments are checked by the base
			// constructor.
			if (requestState == null)
			{
				throw new ArgumentNullException(nameof(requestState));
			}

			this.requestState = requestState;
		}

		/// <inheritdoc/>
		protected override IAdaxesService GetAdaxesService()
		{
			// The service comes from the current request's state, so it is whatever was set up for
			// that request.
			return requestState.AdaxesService;
		}

		/// <inheritdoc/>
		protected override IAdmTop OpenObject(string path, IAdaxesService adaxesService, bool useFastBind)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(path, nameof(path));
			if (adaxesService == null)
			{
				throw new ArgumentNullException(nameof(adaxesService));
			}

			// Without a signed-in principal there is no logon session to bind with, so the bind is
			// refused rather than falling back to service access.
			if (requestState.Principal == null)
			{
				throw new UnauthorizedAccessException();
			}

			// The user's logon session is passed, so the directory applies that user's
			// permissions.
			return adaxesService.OpenObject(path, requestState.Principal.LogonSession, useFastBind);
		}

		/// <inheritdoc/>
		protected override async Task<IAdmTop> OpenObjectAsync(string path, IAdaxesService adaxesService)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(path, nameof(path));
			if (adaxesService == null)
			{
				throw new ArgumentNullException(nameof(adaxesService));
			}

			// Same rule as the synchronous path: no principal, no bind.
			if (requestState.Principal == null)
			{
				throw new UnauthorizedAccessException();
			}

			return await adaxesService.OpenObjectAsync(path, requestState.Principal.LogonSession);
		}

		private readonly HttpRequestState requestState;
	}
}
