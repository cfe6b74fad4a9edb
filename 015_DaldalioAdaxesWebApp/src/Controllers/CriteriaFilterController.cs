using System.Threading.Tasks;
using System.Web.Http;

using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Search.Criteria;

namespace Daldalio.Adaxes.Web.App.Controllers
{
   /// <summary>
   /// A controller for criteria filters.
   /// </summary>
   [AdmAuthorize]
   [RoutePrefix("api/CriteriaFilter")]
   public class CriteriaFilterController : MediatorApiController
   {
      /// <summary>
      /// Gets descriptions for given criteria filters. A description is an array of lines.
      /// All given filters are (effectivelly) joined by logical AND into one description.
      /// </summary>
      /// <param name="request">Request data that contains criteria filters for which we will provide descriptions.</param>
      /// <returns>The description of the filter.</returns>
      [HttpPost]
      [Route]
      public Task<string[][]> GetCriteriaFilterDescription(GetCriteriaFilterDescriptionsRequest request)
      {
         // The handler returns one array of lines per filter, in input order.
         return Mediator.Send(request);
      }
   }
}
