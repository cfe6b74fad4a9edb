/*
 * MediatR request for a directory object and a required child object type, answered with effective
 * property pattern items keyed by string.
 */
using MediatR;
using Daldalio.Adaxes.Web.Common.Directory.Api;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.App.Directory.Api.EffectivePropertyPatterns
{
  public class GetEffectivePropertyPatternsForChildRequest
    : DirectoryObjectRequestBase, IRequest<
    IDictionary<string, EffectivePropertyPatternItemDto>>
  {
    [Required]
    public string ChildObjectType { get; set; }
  }
}
