/*
 * Carries the input for opening a values-editing session on one directory object. It is sent
 * through MediatR and answered with an EditDirectoryValuesSessionDto.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.EditValues.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.EditValues.Api;

public class CreateEditDirectoryValuesSessionRequest : DirectoryObjectRequestBase, IRequest<EditDirectoryValuesSessionDto>
{
	public EditDirectoryValuesMode Mode { get; set; }

	/// <summary>
	/// Required rejects only a null Properties array here, so an empty array still passes
	/// validation.
	/// </summary>
	[Required]
	public string[] Properties { get; set; }

	public PropertyInitialValuesDto[] InitialValues { get; set; }

	public DirectoryObjectKey CopyFrom { get; set; }

	public bool AllowNonSuitableProperties { get; set; }
}
