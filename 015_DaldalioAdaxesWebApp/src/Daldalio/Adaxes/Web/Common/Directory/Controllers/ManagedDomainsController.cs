/*
 * Serves a GET endpoint that returns the Active Directory domains from managedDomainsUtils and
 * fills in the Invisible flag for those whose status is known-broken. For each such domain,
 * IsInvisible loads the directory object named by the domain's default naming context through the
 * object provider and reads its "name" property. The flag is true when the name is empty, false
 * when it is present, and null when the lookup fails in one of the handled ways.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers {
	/// <summary>
	/// The API controller for managed domains.
	/// </summary>
	[AdmAuthorize]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.UserPortal)]
	[RoutePrefix(@"api/managedDomains")]
	public class ManagedDomainsController : ApiController {
		private readonly IDirectoryObjectProvider admObjectProvider;
		private readonly IManagedDomainsUtils managedDomainsUtils;

		/// <summary>
		/// Creates a new instance of the <see cref="ManagedDomainsController"/> class.
		/// </summary>
		/// <param name="admObjectProvider">The Adaxes object provider.</param>
		/// <param name="managedDomainsUtils">The instance of the <see cref="IManagedDomainsUtils"/>.</param>
		public ManagedDomainsController(
			IDirectoryObjectProvider admObjectProvider,
			IManagedDomainsUtils managedDomainsUtils
		) {
			// The checks fail at construction, so no request runs with a missing dependency.
			if (admObjectProvider == null) {
				throw new ArgumentNullException(@"admObjectProvider");
			}
			if (managedDomainsUtils == null) {
				throw new ArgumentNullException(@"managedDomainsUtils");
			}

			this.admObjectProvider = admObjectProvider;
			this.managedDomainsUtils = managedDomainsUtils;
		}

		/// <summary>
		/// Gets all domains to be managed.
		/// </summary>
		/// <returns>Returns all domains to be managed.</returns>
		[HttpGet]
		[Route("all")]
		public async Task<IList<ManagedDomainDto>> GetManagedDomains() {
			var result = this.managedDomainsUtils.GetDomains(DirectoryTypes.ActiveDirectory, false);

			for (var i = 0; i < result.Count; i++) {
				var dto = result[i];

				// Other statuses leave Invisible as GetDomains set it.
				if (dto.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MDSTATUS_KNOWN_BROKEN) {
					// Lookups are awaited one after another, so three broken domains cost three
					// sequential directory round trips.
					var isInvisible = await this.IsInvisible(dto);

					dto.Invisible = isInvisible;
				}
			}

			return result;
		}

		private async Task<bool?> IsInvisible(ManagedDomainDto dto) {
			var key = new DNDirectoryObjectKey(dto.DefaultNamingContext);
			try {
				var di = await this.admObjectProvider.GetObjectAsync(key);
				var displayName = await di.GetPropertyValueAsync<string>("name");

				// A null or empty name is treated as invisible.
				if (string.IsNullOrEmpty(displayName)) {
					return true;
				}

				return false;
			} catch (DirectoryObjectNotFoundException) {
				return null;
			} catch (InvalidDomainException) {
				return null;
			} catch (ServiceUnavailableException) {
				return null;
			} catch (DirectoryComException ex) when (ComHresult.GetErrorCode(ex.ErrorCode) == Win32Error.ERROR_DS_SERVER_DOWN) {
				return null;
			}
		}
	}
}
