/*
 * Single POST endpoint, api/directorySearches/tree, that takes the search request from the body
 * and passes it to the mediator, returning whatever result array the matching handler produces.
 */
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Api;
using System.Threading.Tasks;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.Core.Controllers
{
    [AdmAuthorize]
    [RoutePrefix("api/directorySearches")]
    public class TreeViewSearchController : MediatorApiController
    {
        [HttpPost, Route("tree")]
        public Task<TreeViewSearchResultItem[]> ExecuteTreeViewSearch(TreeViewSearchRequest request)
        {
            return Mediator.Send(request);
        }
    }
}
