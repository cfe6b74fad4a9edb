/*
 * Formats one description per criteria item in a batch, keeping output order equal to input order.
 * Like the single-criteria handler, it creates one CriteriaFormatter per handler instance and
 * initialises it from the service context. Each CriteriaDataItem pairs an item DTO with its object
 * types. The handler rebuilds the item with CriteriaItem.CreateFromDto and formats it for a single
 * object type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api
{
    /// <summary>
    /// Request class for Get Criteria Items Descriptions API
    /// </summary>
    public class GetCriteriaItemsDescriptionsRequest : IRequest<string[]>
    {
        /// <summary>
        /// Criteria items to retrieve descriptions for
        /// </summary>
        [Required]
        public CriteriaDataItem[] Items { get; set; }

        /// <summary>
        /// Formatting options
        /// </summary>
        public CriteriaFormattingOptions Options { get; set; }

        /// <summary>
        /// Validation parameters
        /// </summary>
        public CriteriaValidationParams ValidationParams { get; set; }
    }

    /// <summary>
    /// Handler.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetCriteriaItemsDescriptionsRequest, string[]>))]
    public class GetCriteriaItemsDescriptionsRequestHandler : IRequestHandler<GetCriteriaItemsDescriptionsRequest, string[]>
    {
        private readonly IAdmCriteriaFormatter criteriaFormatter;

        /// <summary>
        /// Creates instance of GetCriteriaItemsDescriptionsRequestHandler
        /// </summary>
        /// <param name="adaxesService">Adaxes service to use</param>
        public GetCriteriaItemsDescriptionsRequestHandler(IAdaxesService adaxesService)
        {
            ExceptionHelper.ThrowIfNull(adaxesService, nameof(adaxesService));
            criteriaFormatter = new CriteriaFormatter();
            criteriaFormatter.Init(adaxesService.ServiceContext);
        }

        /// <inheritdoc/>
        public Task<string[]> Handle(GetCriteriaItemsDescriptionsRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // There is one slot per item, so an empty Items array yields an empty result; Items
            // itself must be non-null, because its Length is read directly.
            var result = new string[request.Items.Length];
            for (int i = 0; i < request.Items.Length; i++)
            {
                var dataItem = request.Items[i];
                // A specific type is used only when exactly one is listed; null, empty or multiple
                // types fall back to "*". For example, ["user"] gives "user", while ["user",
                // "group"] or null gives "*".
                var objectType = dataItem.ObjectTypes?.Length == 1 ? dataItem.ObjectTypes[0] : "*";
                // The fourth argument is always null, matching the single-criteria handler.
                result[i] = criteriaFormatter.GetDescription(
                    CriteriaItem.CreateFromDto(dataItem.CriteriaItem),
                    objectType,
                    request.Options,
                    null,
                    request.ValidationParams);
            }
            return Task.FromResult(result);
        }
    }
}
