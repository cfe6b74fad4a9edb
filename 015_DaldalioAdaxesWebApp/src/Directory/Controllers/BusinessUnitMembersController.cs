using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.Directory;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    /// <summary>
    /// Website Directory - Business Unit Members Controller 
    /// </summary>
    [Authorize]
    [Route("api/directoryObjects/businessUnitMembers")]
    [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
    [ApiController]
    public class BusinessUnitMembersController : DirectoryControllerBase
    {
        /// <summary>
        /// Turns the client's select parameters into fetch options for each returned object.
        /// </summary>
        private readonly CreateDirectoryObjectDtoParametersFactory createObjectParamsFactory;
        private readonly IDirectorySearcherFactory directorySearcherFactory;

        /// <summary>
        /// Both dependencies are checked at construction so a missing registration fails here, not
        /// on the first request.
        /// </summary>
        public BusinessUnitMembersController(IDirectoryObjectProvider directoryObjectProvider, IHostAppOperationsSettings hostAppSettings, CreateDirectoryObjectDtoParametersFactory createObjectParamsFactory, IDirectorySearcherFactory directorySearcherFactory) : base(directoryObjectProvider, hostAppSettings)
        {
            ExceptionHelper.ThrowIfNull(createObjectParamsFactory, nameof(createObjectParamsFactory));
            ExceptionHelper.ThrowIfNull(directorySearcherFactory, nameof(directorySearcherFactory));
            this.createObjectParamsFactory = createObjectParamsFactory;
            this.directorySearcherFactory = directorySearcherFactory;
        }

        /// <summary>
        /// Gets a list of business unit members.
        /// </summary>
        /// <param name="businessUnit">The directory object that represents the business unit.</param>
        /// <param name="select">A set of additional directory object properties that must be populated while obtaining the list of BU members.</param>
        /// <param name="sizeLimit">The maximum number of entries to include in the search results.</param>
        /// <returns>The <see cref="Task"/> that represents the asynchronous operation.</returns>
        [HttpGet]
        public async Task<DirectoryObjectDto[]> SearchBusinessUnitMembers(DirectoryObjectKey businessUnit, [FromQuery] DirectoryObjectFetchParametersClientData select = null, int sizeLimit = 0)
        {
            // Only the business unit is set; membership rules come from the searcher the factory
            // builds for this scope type.
            var scope = new BusinessUnitMembersScopeDto()
            {
                BusinessUnit = businessUnit,
            };
            // A null select is allowed; the factory then supplies the default fetch parameters.
            var createObjectParameters = BuildCreateDirectoryObjectParameters(createObjectParamsFactory, select);
            try
            {
                var searcher = directorySearcherFactory.CreateSearcher(scope, createObjectParameters);
                // sizeLimit 0 is passed through unchanged to the shared executor.
                var results = await ExecuteDirectorySearcher(searcher, sizeLimit);
                return results;
            }
            catch (DirectoryObjectNotFoundException e)
            {
                // A missing business unit is rethrown as ItemNotFoundException; other errors pass
                // through unchanged.
                throw new ItemNotFoundException(e.Message);
            }
        }
    }
}
