using System;
using System.Threading.Tasks;

using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Opens directory objects on behalf of the signed-in user, using the logon session of the
	/// current execution context's principal.
	/// </summary>
	public class RequestAdmObjectProvider : AdmObjectProvider
	{
		private ExecutionContext executionContext;


		///<summary>Initializes a new instance of the <see cref="RequestAdmObjectProvider" /> class.</summary>
		///<param name="executionContext">The reference to the Adaxes execution context.</param>
		///<param name="wrapperFactory">The reference to the factory that creates Adm top wrappers.</param>
		///<param name="wrapperContextCreator">Adm top wrapper context creator.</param>
		///<param name="adsiConvert">The reference to the data type conversion object.</param>
		///<exception cref="System.ArgumentNullException">The <paramref name="executionContext" /> is null.
		///-or-
		/// The <paramref name="wrapperFactory" /> is null.
        /// -or-
        /// The <paramref name="wrapperContextCreator" /> is null.
        /// -or-
        /// The <paramref name="adsiConvert" /> is null.</exception>
		public RequestAdmObjectProvider(ExecutionContext executionContext, IAdmTopWrapperFactory wrapperFactory,
            Func<IAdaxesService, IAdmObjectProvider, AdmTopWrapperContext> wrapperContextCreator, IAdsiConvert adsiConvert)
			: base(wrapperFactory, wrapperContextCreator, adsiConvert)
		{
			if (executionContext == null)
			{
				throw new ArgumentNullException("executionContext");
			}
			this.executionContext = executionContext;
		}


		///<summary>Gets the Adaxes service that should be used to perform operations.</summary>
		///<returns>An <see cref="IAdaxesService" /> object that represents Adaxes service.</returns>
		protected override IAdaxesService GetAdaxesService()
		{
			// The service comes from the execution context rather than a service provider, so it
			// follows the current request.
			return executionContext.AdaxesService;
		}

		///<summary>Opens an object from the directory.</summary>
		///<param name="path">The object path.</param>
		///<param name="useFastBind">Specifies whether fast bind mode should be used when attaching to the object.</param>
		///<returns>An <see cref="IAdmTop" /> object that represents the directory object.</returns>
		///<exception cref="System.ArgumentException">The <paramref name="path" /> is null or empty.</exception>
		///<exception cref="System.UnauthorizedAccessException">The Adaxes principal is null.</exception>
		///<exception cref="System.ArgumentNullException">The <paramref name="adaxesService" /> is null.</exception>
		protected override IAdmTop OpenObject(string path, IAdaxesService adaxesService, bool useFastBind)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(path, "path");
			if (adaxesService == null)
			{
				throw new ArgumentNullException("adaxesService");
			}
			// An anonymous request has no principal; failing here stops the object being opened
			// without a session.
			if (executionContext.Principal == null)
			{
				throw new UnauthorizedAccessException();
			}

			// The principal's logon session makes the service apply that user's permissions to the
			// opened object.
			return adaxesService.OpenObject(path, executionContext.Principal.LogonSession, useFastBind);
		}

		///<summary>Opens an object in the directory asynchronously.</summary>
		///<param name="path">The object path.</param>
		///<param name="adaxesService">The Adaxes service to use.</param>
		///<returns>A task object representing the asynchronous operation.</returns>
		///<exception cref="System.ArgumentException">The <paramref name="path"/> is null or empty.</exception>
		///<exception cref="System.ArgumentNullException">The <paramref name="adaxesService"/> is null.</exception>
		///<exception cref="System.UnauthorizedAccessException">The Adaxes principal is null.</exception>
		protected override async Task<IAdmTop> OpenObjectAsync(string path, IAdaxesService adaxesService)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(path, "path");
			if (adaxesService == null)
			{
				throw new ArgumentNullException("adaxesService");
			}
			// Checked before the await so the exception is thrown before any call to the service
			// is made.
			if (executionContext.Principal == null)
			{
				throw new UnauthorizedAccessException();
			}

			return await adaxesService.OpenObjectAsync(path, executionContext.Principal.LogonSession);
		}
	}
}
