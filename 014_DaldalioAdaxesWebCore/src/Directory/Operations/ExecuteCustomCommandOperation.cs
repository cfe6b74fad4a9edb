/*
 * Runs a custom command against a directory object. EnsureOperationIsAllowed checks the host
 * settings before anything runs. ExecuteAsync then looks up the command by its id in the
 * well-known custom commands container and hands it, with the request's parameters and value
 * references, to the object's custom command executor.
 */
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.CustomCommands.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration]
public class ExecuteCustomCommandOperation(
	ExecuteCustomCommandRequest request)
	: DirectoryRequestOperation<ExecuteCustomCommandRequest>(request)
{
	protected override void EnsureOperationIsAllowed()
	{
		var customCommandId = Request.CustomCommandId;
		// Both checks must pass: the feature as a whole, and this particular command id. Failing
		// either one throws ActionNotAllowedException.
		if (
			!Context.HostAppOperationsSettings.ExecuteCustomCommand.IsAllowed ||
			!Context.HostAppOperationsSettings.ExecuteCustomCommand.IsAllowedFor(customCommandId))
		{
			throw new ActionNotAllowedException();
		}
	}

	protected override Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
	{
		ArgumentNullException.ThrowIfNull(obj);

		var customCommand = GetCustomCommand(Request.CustomCommandId);
		// A request without parameters is run with an empty array rather than null.
		var actualParameters = Request.Parameters ?? [];
		return obj.As<ICustomCommandExecutor>().ExecuteAsync(customCommand, actualParameters, Request.ValueReferences);
	}

	/// <summary>
	/// Reads the container through GetWellKnownObjectFast and looks the command up there by id.
	/// </summary>
	private ICustomCommand GetCustomCommand(Guid customCommandId)
	{
		var customCommandContainer =
			Context.DirectoryObjectProvider.GetWellKnownObjectFast(WellKnownDirectoryObject.CustomCommands)
				.As<ICustomCommandContainer>();

		try
		{
			return customCommandContainer.GetCustomCommand(customCommandId, false);
		}
		catch (DirectoryObjectNotFoundException e)
		{
			// A command that cannot be found is reported as ItemNotFoundException, keeping both
			// the message and the inner exception.
			throw new ItemNotFoundException(e.Message, e.InnerException);
		}
	}
}
