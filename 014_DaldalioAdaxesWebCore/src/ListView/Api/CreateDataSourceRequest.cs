/*
 * Request body for creating a list data source. Only DataProvider is marked required, so model
 * validation flags a missing provider; the other members may be omitted and keep their defaults.
 */
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;
using Daldalio.Adaxes.Web.Core.ListView.Dto;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.ListView.Api
{
    public class CreateDataSourceRequest
    {
        [Required]
        public ListViewDataProviderParamsDto DataProvider { get; set; }

        public ColumnsDto Columns { get; set; }

        public ListViewFilterParamsDto Filter { get; set; }

        public bool TotalCountRequired { get; set; }

        public string StatePersistentId { get; set; }
    }
}
