using System;
using System.Net;
using System.Threading.Tasks;

using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Opens directory objects without the signed-in user's session: every open passes a null
	/// credential, so the service's own identity is used.
	/// </summary>
	public class NoCredentialAdmObjectProvider : AdmObjectProvider
	{
		private readonly IAdaxesServiceProvider serviceProvider;


		///<summary>Initializes a new instance of the <see cref="NoCredentialAdmObjectProvider" /> class.</summary>
		///<param name="serviceProvider">The reference to the Adaxes service provider.</param>
		///<param name="wrapperFactory">The reference to the factory that creates Adm top wrappers.</param>
		///<param name="wrapperContextCreator">The creator of Adm top wrapper contexts.</param>
		///<param name="adsiConvert">The reference to the adsi convert object.</param>
		///<exception cref="System.ArgumentNullException">The <paramref name="serviceProvider" /> is null.
		/// -or-
        /// The <paramref name="wrapperFactory" /> is null.
        /// -or-
        /// The <paramref name="wrapperContextCreator" /> is null.
        /// -or-
        /// The <paramref name="adsiConvert" /> is null.</exception>
		public NoCredentialAdmObjectProvider(IAdaxesServiceProvider serviceProvider, IAdmTopWrapperFactory wrapperFactory,
            Func<IAdaxesService, IAdmObjectProvider, AdmTopWrapperContext> wrapperContextCreator, IAdsiConvert adsiConvert)
			: base(wrapperFactory, wrapperContextCreator, adsiConvert)
		{
			// Checked here because the service is resolved lazily on every operation, not at
			// construction.
			if (serviceProvider == null)
			{
				throw new ArgumentNullException("serviceProvider");
			}
			this.serviceProvider = serviceProvider;
		}


		///<summary>Gets the Adaxes service that should be used to perform operations.</summary>
		///<returns>An <see cref="IAdaxesService" /> object that represents Adaxes service.</returns>
		protected override IAdaxesService GetAdaxesService()
		{
			// The nearest service is looked up on each call, so consecutive operations may reach
			// different service instances.
			return serviceProvider.GetNearestService();
		}

		///<summary>Opens an object in the directory.</summary>
		///<param name="path">The object path.</param>
		///<param name="adaxesService">The Adaxes service to use.</param>
		///<param name="useFastBind">Specifies whether fast bind mode should be used when attaching to the object.</param>
		///<returns>An <see cref="IAdmTop" /> object that represents the directory object.</returns>
		protected override IAdmTop OpenObject(string path, IAdaxesService adaxesService, bool useFastBind)
		{
			// The cast only selects the credential overload; a null credential means no user
			// session is attached.
			return adaxesService.OpenObject(path, (NetworkCredential)null, useFastBind);
		}

		///<summary>Opens an object in the directory.</summary>
		///<param name="path">The object path.</param>
		///<param name="adaxesService">The Adaxes service to use.</param>
		///<returns>An <see cref="IAdmTop" /> object that represents the directory object.</returns>
		protected override async Task<IAdmTop> OpenObjectAsync(string path, IAdaxesService adaxesService)
		{
			// Same as the synchronous path: a null credential, so no user session is used.
			return await adaxesService.OpenObjectAsync(path, (NetworkCredential)null);
		}
	}
}
