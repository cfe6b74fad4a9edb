/*
 * Defines a MediatR request for the effective property pattern items of a required array of
 * directory object keys; it is answered with a list of item DTOs.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Directory.Dto;
using Dto = Daldalio.Adaxes.Web.App.Directory.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Api.PropertyPatterns;

public class GetEffectivePropertyPatternsRequest : IRequest<IList<EffectivePropertyPatternItemDto>>
{
    [Required]
    public DirectoryObjectKey[] DirectoryObjects { get; set; }
}
