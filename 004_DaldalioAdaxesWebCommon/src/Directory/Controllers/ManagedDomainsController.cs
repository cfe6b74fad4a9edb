/*
 * Serves two HTTP GET actions over the managed Active Directory and ADAM domains. The first
 * returns the list from the injected domain utility unchanged. The second fetches the list with
 * isReadOnly set, then loads each domain's root object and keeps only the domains whose object
 * loads with a non-empty name. The controller keeps no state besides its two injected
 * dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Utils;


namespace Daldalio.Adaxes.Web.Common.Directory.Controllers {
	[AdmAuthorizeAttribute()]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebAdmin, WebInterfaceConfigurationType.SelfServiceTool)]
	public class ManagedDomainsController : ApiController {

		private readonly IDirectoryObjectProvider admObjectProvider;
		private readonly IManagedDomainsUtils managedDomainsUtils;


		/// <summary>
		/// Null dependencies are rejected here, so the actions never need to check them.
		/// </summary>
		public ManagedDomainsController(IDirectoryObjectProvider admObjectProvider, IManagedDomainsUtils managedDomainsUtils) {
			if (admObjectProvider == null) {
				throw new ArgumentNullException("admObjectProvider");
			}
			if (managedDomainsUtils == null) {
				throw new ArgumentNullException("managedDomainsUtils");
			}
			this.admObjectProvider = admObjectProvider;
			this.managedDomainsUtils = managedDomainsUtils;
		}


		[HttpGet()]
		[ActionName("all")]
		public IList<ManagedDomainDto> GetManagedDomains() {
			return this.managedDomainsUtils.GetDomains(DirectoryTypes.Ad | DirectoryTypes.Adam);
		}

		[HttpGet()]
		[ActionName("readableDomains")]
		public async Task<string[]> GetReadableDomains() {
			IList<ManagedDomainDto> managedDomains = this.managedDomainsUtils.GetDomains(DirectoryTypes.Ad | DirectoryTypes.Adam, isReadOnly: true);
			// Capacity is the domain count, which is the largest the result can be.
			List<string> readableDomains = new List<string>(managedDomains.Count);

			foreach (ManagedDomainDto managedDomain in managedDomains) {
				var objectKey = new DNDirectoryObjectKey(managedDomain.DefaultNamingContext);
				try {
					// Domains are probed one at a time. Not-found, invalid-domain and
					// service-unavailable errors skip only that domain; any other exception fails
					// the request.
					var obj = await this.admObjectProvider.GetObjectAsync(objectKey);
					var objName = obj.GetPropertyValue<string>("name");
					if (!string.IsNullOrEmpty(objName)) {
						// The domain's Name goes into the result, not the object's name.
						readableDomains.Add(managedDomain.Name);
					}
				}
				catch (Daldalio.Adaxes.Adsi.Exceptions.DirectoryObjectNotFoundException) { }
				catch (Daldalio.Adaxes.Adsi.Exceptions.InvalidDomainException) { }
				catch (Daldalio.Adaxes.Adsi.Exceptions.ServiceUnavailableException) { }
			}

			// Kept domains stay in their source order; none kept gives an empty array.
			return readableDomains.ToArray();
		}
	}
}
