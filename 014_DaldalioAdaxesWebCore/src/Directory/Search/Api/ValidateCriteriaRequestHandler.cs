/*
 * Checks a criteria item against the criteria schema and returns the validation results as an
 * array. The schema is built and initialized once in the constructor from the service context.
 * Handle converts the item's transfer object into a criteria item and passes it, with the optional
 * parameters, to the schema's Validate.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api;

[ServiceRegistration(typeof(IRequestHandler<ValidateCriteriaRequest, CriteriaItemValidationResult[]>))]
public class ValidateCriteriaRequestHandler : IRequestHandler<ValidateCriteriaRequest, CriteriaItemValidationResult[]>
{
    private readonly CriteriaSchema criteriaSchema;

    public ValidateCriteriaRequestHandler(
        IAdaxesService adaxesService)
    {
        ExceptionHelper.ThrowIfNull(adaxesService, nameof(adaxesService));
        this.criteriaSchema = new CriteriaSchema();
        this.criteriaSchema.Init(adaxesService.ServiceContext);
    }

    public Task<CriteriaItemValidationResult[]> Handle(ValidateCriteriaRequest request, CancellationToken cancellationToken)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        // ToArray evaluates all validation results before they are wrapped in a completed task.
        return Task.FromResult(this.criteriaSchema
            .Validate(CriteriaItem.CreateFromDto(request.CriteriaItem), request.ValidationParams)
            .ToArray());
    }
}
