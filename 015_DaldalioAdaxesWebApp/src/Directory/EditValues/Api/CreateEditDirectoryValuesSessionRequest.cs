/*
 * Carries the input for opening an edit-values session on a directory object, sent through MediatR
 * so that its handler answers with an EditDirectoryValuesSessionDto.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Directory.EditValues.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.EditValues.Api;

public class CreateEditDirectoryValuesSessionRequest : DirectoryObjectRequestBase
    , IRequest<EditDirectoryValuesSessionDto>
{
    public EditDirectoryValuesMode Mode { get; set; }

    /// <summary>
    /// Model validation rejects the request when this array is absent, so at least an empty list of
    /// property names must be sent.
    /// </summary>
    [Required]
    public string[] Properties { get; set; }

    public PropertyInitialValuesDto[] InitialValues { get; set; }

    public DirectoryObjectKey CopyFrom { get; set; }

    public bool AllowNonSuitableProperties { get; set; }
}
