/*
 * Runs a custom command against a directory object by viewing it as an ICustomCommandExecutor. The
 * command, the parameter values and the allowValueReference flag are passed straight through, and
 * the executor's result is returned directly.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class ExecuteCustomCommandOperation : DirectoryOperation
{
	private readonly ParameterValueDtoBase[] parameters;
	private readonly bool allowValueReference;
	private readonly ICustomCommand customCommand;

	public ExecuteCustomCommandOperation(IDirectoryObject directoryObject, ICustomCommand customCommand,
		ParameterValueDtoBase[] parameters, bool allowValueReference)
		: base(directoryObject)
	{
		// Only the command is required; parameters may be null and are forwarded as given, so the
		// executor decides how to handle them.
		this.customCommand = customCommand ?? throw new ArgumentNullException(nameof(customCommand));
		this.parameters = parameters;
		this.allowValueReference = allowValueReference;
	}

	public override Task<OperationResult> ExecuteAsync()
	{
		var customCommandExecutor = DirectoryObject.As<ICustomCommandExecutor>();

		return customCommandExecutor.ExecuteAsync(customCommand, parameters, allowValueReference);
	}
}
