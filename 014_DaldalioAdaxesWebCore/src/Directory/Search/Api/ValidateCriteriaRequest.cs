/*
 * Request to validate one criteria item, which is required, with optional validation parameters
 * that may be left null.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.Directory.Criteria;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api;

public class ValidateCriteriaRequest : IRequest<CriteriaItemValidationResult[]>
{
    [Required]
    public CriteriaItemDtoBase CriteriaItem { get; set; }

    public CriteriaValidationParams? ValidationParams { get; set; }
}
