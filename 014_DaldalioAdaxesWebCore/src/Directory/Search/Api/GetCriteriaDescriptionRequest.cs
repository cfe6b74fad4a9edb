/*
 * Produces a human-readable description of a whole criteria DTO. Each handler instance builds one
 * CriteriaFormatter, initialised from the injected service's ServiceContext, and reuses it for
 * every request it handles. Handling converts the DTO into a Criteria object and asks the
 * formatter for its description with the request's options and validation parameters. The string
 * is returned in an already completed task.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;

using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api
{
    /// <summary>
    /// Request for criteria description formatting.
    /// </summary>
    public class GetCriteriaDescriptionRequest : IRequest<string>
    {
        /// <summary>
        /// Criteria
        /// </summary>
        [Required]
        public CriteriaDto Criteria { get; set; }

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
    [ServiceRegistration(typeof(IRequestHandler<GetCriteriaDescriptionRequest, string>))]
    public class GetCriteriaDescriptionRequestHandler : IRequestHandler<GetCriteriaDescriptionRequest, string>
    {
        private readonly IAdmCriteriaFormatter criteriaFormatter;

        /// <summary>
        /// Creates instance of GetCriteriaDescriptionRequestHandler
        /// </summary>
        /// <param name="adaxesService">Adaxes service to use</param>
        public GetCriteriaDescriptionRequestHandler(IAdaxesService adaxesService)
        {
            // A null service is rejected before the formatter exists, because Init needs its
            // ServiceContext.
            ExceptionHelper.ThrowIfNull(adaxesService, nameof(adaxesService));
            criteriaFormatter = new CriteriaFormatter();
            criteriaFormatter.Init(adaxesService.ServiceContext);
        }

        /// <inheritdoc/>
        public System.Threading.Tasks.Task<string> Handle(GetCriteriaDescriptionRequest request, System.Threading.CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // FromDto fills an empty Criteria from the DTO; Criteria is marked Required, but this
            // method does not check it again.
            var criteria = new Daldalio.Adaxes.Directory.Criteria.Criteria();
            criteria.FromDto(request.Criteria);
            // The third argument is always null here, while options and validation parameters are
            // forwarded even when the client left them unset.
            var formatted = criteriaFormatter.GetCriteriaDescription(criteria, request.Options, null, request.ValidationParams);
            return System.Threading.Tasks.Task.FromResult(formatted);
        }
    }
}
