using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Utils;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    /// <summary>
    /// Available only in Personal web interface configurations, like the other directory
    /// controllers.
    /// </summary>
    [Authorize]
    [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
    [ApiController]
    [Route("api/businessUnits")]
    public class BusinessUnitsController : DirectoryControllerBase
    {
        public BusinessUnitsController(IDirectoryObjectProvider directoryObjectProvider, IHostAppOperationsSettings hostAppSettings) : base(directoryObjectProvider, hostAppSettings)
        {
        }

        /// <summary>
        /// Checks if the directory object is the business unit and if so gets business units grid column's settings for the specified directory object.
        /// </summary>
        /// <param name="directoryObject">The BU directory object to get grid column settings for.</param>
        /// <returns>The <see cref="Task{T}"/> of type <see cref="ColumnsDto"/> that represents the asynchronous operation.</returns>
        [HttpGet("columns")]
        public async Task<ColumnsDto> GetColumnsSettings(DirectoryObjectKey directoryObject)
        {
            // Rejects a missing key before any directory lookup.
            EnsureThatNotNull(directoryObject, nameof(directoryObject));

            var directoryObjectInstance = await GetDirectoryObjectAsync(directoryObject);
            // Fails with the not-a-business-unit message when the object is not a business unit.
            var businessUnitObject = directoryObjectInstance.As<IBusinessUnit>(Strings.ErrorSpecificDirectoryObjectIsNotBU);
            var columns = businessUnitObject.GetColumns();
            return columns;
        }
    }
}
