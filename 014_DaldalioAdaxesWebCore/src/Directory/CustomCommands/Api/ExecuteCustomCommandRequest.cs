using System;
using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.Core.Directory.CustomCommands.Api
{
	/// <summary>
	/// Describes a request to execute a custom command.
	/// </summary>
	public class ExecuteCustomCommandRequest : DirectoryObjectOperationRequest
	{
		/// <summary>
		/// Gets or sets the ID of the executable custom command.
		/// </summary>
		[Required]
		public Guid CustomCommandId { get; set; }

		/// <summary>
		/// Gets or sets the parameter values required to run the command.
		/// </summary>
		public ParameterValueDtoBase[] Parameters { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether parameter values can be specified through
		/// references to object properties. Only applicable to template-based commands.
		/// </summary>
		public bool ValueReferences { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether parameter values can be specified through
		/// references to object properties. Only applicable to template-based commands.
		/// </summary>
		[Obsolete]
		public bool AllowValueReference { get => this.ValueReferences; set => this.ValueReferences = value; }
	}
}
