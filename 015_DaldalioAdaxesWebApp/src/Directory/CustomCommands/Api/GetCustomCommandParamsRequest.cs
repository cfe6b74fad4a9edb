using System;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Parameters;

namespace Daldalio.Adaxes.Web.App.Directory.CustomCommands.Api
{
    /// <summary>
    /// Represents MediatR request for getting parameters bound to a specific custom command.
    /// </summary>
    public class GetCustomCommandParamsRequest : IRequest<ParameterInfoDtoBase[]>
    {
        /// <summary>
        /// Gets or sets the identifier of the custom command to execute.
        /// </summary>
        [Required]
        public Guid CustomCommandId { get; set; }
        /// <summary>
        /// Gets or sets a set of parameter values.
        /// </summary>
        public ParameterValueDtoBase[] DefaultValues { get; set; }
        /// <summary>
        /// Gets or sets directory object for which custom command is executed.
        /// </summary>
        /// <remarks><para>Specify the directory object
        /// to retrieve custom command parameter values that are based on properties of this object.</para>
        /// <para>If property is not specified, an empty object is used
        /// and all parameter values based on object properties are not available.</para></remarks>
        public DirectoryObjectKey DirectoryObject { get; set; }
    }
}
