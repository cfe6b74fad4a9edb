using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
    /// <summary>
    /// List view data provider factory context.
    /// </summary>
    [ServiceRegistration]
    public class ListViewDataProviderFactoryContext
    {
        /// <summary>
        /// Gets object params factory.
        /// </summary>
        public required CreateDirectoryObjectDtoParametersFactory CreateObjectParamsFactory { get; init; }
    }
}
