/*
 * Exposes a single GET action that fetches one directory object by key. It checks the key, then
 * delegates to the inherited GetObject along with the execution context injected at construction.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Directory.Controllers;
using Daldalio.Adaxes.Web.Common.WebApi;

namespace Daldalio.Adaxes.Web.Configurator.Directory.Controllers
{
	[AdmAuthorize]
	[ConfigurationTypeRestrictFilter(WebUIConfigurationType.Configurator)]
	public class DirectoryObjectCoreOperationsController : DirectoryController
	{
		/// <summary>
		/// Set once in the constructor and passed to every GetObject call; the constructor check
		/// keeps it non-null.
		/// </summary>
		private ExecutionContext executionContext;
		public DirectoryObjectCoreOperationsController(IAdmObjectProvider admObjectProvider, IConfigurationRestrictor configurationRestrictor, ExecutionContext executionContext)
			: base(admObjectProvider, configurationRestrictor)
		{
			if (executionContext == null)
				throw new ArgumentNullException("executionContext");

			this.executionContext = executionContext;
		}

		[HttpGet]
		public Task<DirectoryObject> GetObject(DirectoryObjectKey key, [FromUri] DirectoryObjectFetchParametersClientData fetchParametersData)
		{
			// A missing key is rejected here before the base call runs; fetchParametersData is not
			// checked in this method.
			EnsureThatNotNull(key, "key");
			return base.GetObject(key, fetchParametersData, executionContext);
		}
	}
}
