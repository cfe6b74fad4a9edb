using System.Threading.Tasks;
using System.Web.Http;

using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Search.Criteria;

namespace Daldalio.Adaxes.Web.App.Controllers
{
   /// <summary>
   /// A controller for dealing with ldap filters.
   /// </summary>
   [AdmAuthorize]
   [RoutePrefix("api/ldapFilter")]
   public class LdapFilterController : MediatorApiController
   {
      /// <summary>
      /// Converts an ldap filter to a search criteria filter.
      /// </summary>
      /// <param name="request">Request data with an ldap filter to convert.</param>
      /// <returns>A search criteria filter object.</returns>
      [HttpPost]
      [Route]
      public Task<SearchCriteriaFilterDto> ConvertLdapToCriteriaFilter(ConvertLdapToCriteriaFilterRequest request)
      {
         // The request's constructor rejects a body that has no ldapFilter during deserialization.
         return Mediator.Send(request);
      }
   }
}
