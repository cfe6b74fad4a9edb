/*
 * Answers a MediatR request for the initial property list by taking every schema attribute and
 * keeping only those the host settings allow. The handler only reads the two injected services, so
 * requests do not affect one another, and each call builds a new list.
 */
using MediatR;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Api;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
    [ServiceRegistration(typeof(IRequestHandler<GetInitialPropertiesRequest, IList<PropertyDto>>))]
    public class DirectorySchemaRequestsHandler : IRequestHandler<GetInitialPropertiesRequest, IList<PropertyDto>>
    {
        private readonly IHostAppOperationsSettings hostAppSettings;

        private readonly IDirectorySchemaOps schema;

        public DirectorySchemaRequestsHandler(IHostAppOperationsSettings hostAppSettings, IDirectorySchemaOps schema)
        {
            this.hostAppSettings = hostAppSettings;

            this.schema = schema;
        }

        /// <summary>
        /// Returns every schema attribute the host settings allow, marked with
        /// DirectoryTypes.All and its display name.
        /// </summary>
        public Task<IList<PropertyDto>> Handle(GetInitialPropertiesRequest request, CancellationToken cancellationToken)
        {
            var properties = new List<PropertyDto>();

            // Output order follows the order GetAllAttributes yields. Attributes rejected by
            // IsPropertyAllowed are left out instead of being flagged, so if none is allowed the
            // list is empty.
            foreach (var item in this.schema.GetAllAttributes())
            {
                if (this.hostAppSettings.IsPropertyAllowed(item.Name))
                {
                    // The display name is looked up separately for each kept attribute by its
                    // name.
                    properties.Add(PropertyDto.Create(item, DirectoryTypes.All, this.schema.GetAttributeDisplayName(item.Name), true));
                }
            }

            // No work here is awaited, so the finished list is wrapped in an already completed
            // task.
            return Task.FromResult<IList<PropertyDto>>(properties);
        }
    }
}
