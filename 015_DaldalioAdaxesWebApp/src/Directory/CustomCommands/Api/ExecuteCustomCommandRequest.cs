using System;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.CustomCommands.Api
{
    /// <summary>
    /// Represents MediatR request for executing a custom command.
    /// </summary>
    public class ExecuteCustomCommandRequest : DirectoryObjectRequestBase, IRequest<OperationResult>
    {
        /// <summary>
        /// Gets or sets the identifier of the custom command to execute.
        /// </summary>
        [Required]
        public Guid CustomCommandId { get; set; }
        /// <summary>
        /// Gets or sets a set of parameter values.
        /// </summary>
        public ParameterValueDtoBase[] Parameters { get; set; }
        /// <summary>
        /// Gets or sets an indicator which specifies whether to expect property value references in parameter values.
        /// </summary>
        public bool ValueReferences { get; set; }
        /// <summary>
        /// Gets or sets an indicator which specifies whether to expect property value references in parameter values.
        /// </summary>
        [Obsolete]
        public bool AllowValueReference
        {
            // Alias of ValueReferences: both names read and write the same flag, so a request body
            // may use either one.
            get => ValueReferences;
            set => ValueReferences = value;
        }
    }
}
