/*
 * Serves two Web API actions that load the well-known MsoTop directory object through the injected
 * provider and ask it for Office 365 SKU information. GET returns every registered SKU, and POST
 * returns details for a posted list of SKU names.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;

using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Directory.Office365;
using Daldalio.Adaxes.Web.Common.WebApi;


namespace Daldalio.Adaxes.Web.Configurator.Configuration.Controllers
{
	[AdmAuthorize]
	public class O365LicensesController : ApiController
	{
		private readonly IAdmObjectProvider objectProvider;

		public O365LicensesController(IAdmObjectProvider objectProvider)
		{
			if (objectProvider == null)
				throw new ArgumentNullException("objectProvider");

			this.objectProvider = objectProvider;
		}

		[HttpGet]
		[ActionName("O365License")]
		public async Task<O365SkuInfo[]> GetAllLicenses()
		{
			var provider = await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.MsoTop);
			// When the fetched object is not an IAdmO365ContainerWrapper, the null-conditional
			// call yields null, so the action returns null instead of throwing.
			return (provider as IAdmO365ContainerWrapper)?.GetRegisteredSkus();
		}

		[HttpPost]
		[ActionName("O365UnavailableLicenses")]
		public async Task<O365SkuInfo[]> GetUnavailableLicenses([FromBody] string[] unavailableLicenses)
		{
			var provider = await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.MsoTop);
			// The posted array is handed to the wrapper unchanged, and the same null result
			// applies when the cast fails.
			return (provider as IAdmO365ContainerWrapper)?.GetUnavailableSkuInfos(unavailableLicenses);
		}
	}
}
