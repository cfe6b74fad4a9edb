using System;
using System.ComponentModel.DataAnnotations;

using MediatR;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Parameters;

namespace Daldalio.Adaxes.Web.Core.Directory.CustomCommands.Api
{
	/// <summary>
	/// Describes a request to fetch descriptions of parameters of a custom command.
	/// </summary>
	public class GetCustomCommandParamsRequest : IRequest<ParameterInfoDtoBase[]>
	{
		/// <summary>
		/// Gets or sets the ID of the executable custom command.
		/// </summary>
		[Required]
		public Guid CustomCommandId { get; set; }

		/// <summary>
		/// Gets or sets the default values of the command parameters. These values can be used
		/// to initialize the appropriate fields in the UI.
		/// </summary>
		public ParameterValueDtoBase[] DefaultValues { get; set; }

		/// <summary>
		/// Gets or sets a value identifying the object on which the command will be run. For
		/// context-dependent commands, this object will provide the values of the parameters that
		/// are populated using the object's properties.
		/// </summary>
		public DirectoryObjectKey DirectoryObject { get; set; }
	}
}
