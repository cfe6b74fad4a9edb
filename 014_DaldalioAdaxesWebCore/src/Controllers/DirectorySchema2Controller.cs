/*
 * Read-only schema lookup endpoints under api/directorySchema2. Each action binds its parameters
 * into a request object and hands it to Mediator.Send, which dispatches by request type to a
 * registered handler and returns its task unchanged; the controller itself holds no state and does
 * no filtering or mapping.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Cache;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Api;
using Daldalio.Adaxes.Web.Core.Directory.Search.Api;
using Daldalio.Adaxes.Web.Core.Directory.Validation.Api;
using Daldalio.Adaxes.Web.Core.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.Core.Controllers
{
    /// <summary>
    /// AdmAuthorize sits on the class, so it covers every action below rather than selected ones.
    /// </summary>
    [AdmAuthorize]
    [RoutePrefix("api/directorySchema2")]
    public class DirectorySchema2Controller : MediatorApiController
    {
        /// <summary>
        /// [FromUri] makes Web API fill the request object from the query string rather than the
        /// body.
        /// </summary>
        [HttpGet, Route("aliases")]
        public Task<System.Collections.Generic.IList<DirectoryPropertyAliasDto>> GetAliases([FromUri] GetDirectorySchemaAliasesRequest request)
        {
            return this.Mediator.Send(request);
        }

        [HttpGet, Route("properties")]
        public Task<System.Collections.Generic.IList<DirectorySchemaPropertyDto>> GetProperties([FromUri] GetDirectorySchemaPropertiesRequest request)
        {
            return this.Mediator.Send(request);
        }

        [HttpGet, Route("propertiesByName")]
        public Task<System.Collections.Generic.IList<DirectorySchemaPropertyDto>> GetPropertiesByName([FromUri] GetDirectorySchemaPropertiesByNameRequest request)
        {
            return this.Mediator.Send(request);
        }

        /// <summary>
        /// Without a verb attribute, Web API's naming convention maps this and the following
        /// Get-prefixed actions to GET. No input is needed here, so the action creates an empty
        /// request itself.
        /// </summary>
        [Route("objectTypes")]
        public Task<System.Collections.Generic.IList<DirectorySchemaObjectTypeDto>> GetObjectTypes()
        {
            var request = new GetDirectorySchemaObjectTypesRequest();
            return this.Mediator.Send(request);
        }

        [Route("objectTypesByName")]
        public Task<System.Collections.Generic.IList<DirectorySchemaObjectTypeDto>> GetObjectTypesByName([FromUri] GetDirectorySchemaObjectTypesByNameRequest request)
        {
            return this.Mediator.Send(request);
        }

        [Route("displayNames/properties")]
        public Task<System.Collections.Generic.IList<DirectorySchemaPropertyDisplayNameDto>> GetPropertiesDisplayNames([FromUri] GetDirectorySchemaPropertiesDisplayNamesRequest request)
        {
            return this.Mediator.Send(request);
        }

        [Route("displayNames/objectTypes")]
        public Task<System.Collections.Generic.IList<DirectorySchemaObjectTypeDisplayNameDto>> GetObjectTypesDisplayNames([FromUri] GetDirectorySchemaObjectTypeDisplayNamesRequest request)
        {
            return this.Mediator.Send(request);
        }
    }
}
