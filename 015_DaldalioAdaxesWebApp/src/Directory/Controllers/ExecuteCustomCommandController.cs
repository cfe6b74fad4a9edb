/*
 * Serves two POST endpoints under api/directoryObjects/executeCustomCommand. One runs a custom
 * command against a directory object and the other returns the command's parameter descriptions.
 * Both endpoints first load the command from the well-known custom admin commands container and
 * only then check the configuration restrictor. The run itself is handed to the operation executor
 * held by the base controller.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.App.Directory.Operations;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    [RoutePrefix("api/directoryObjects/executeCustomCommand")]
    public class ExecuteCustomCommandController : DirectoryObjectOperationsController
    {
        public ExecuteCustomCommandController(IDirectoryObjectProvider directoryObjectProvider, IAppConfigurationRestrictor configurationRestrictor,
            IDirectoryOperationExecutor operationExecutor)
            : base(directoryObjectProvider, configurationRestrictor, operationExecutor) { }

        [HttpPost]
        [Route("")]
        public async Task<OperationResult> ExecuteCustomCommand(
            [FromBody] CustomCommandArgModel request)
        {
            ExceptionHelper.ThrowIfNull(request, "request");

            ICustomCommand customCommand = GetCustomCommand(request.CustomCommandId);
            // The lookup runs before this check, so an unknown id yields ItemNotFoundException
            // even when custom commands are disabled. A known but disallowed id yields the
            // not-allowed error.
            EnsureThatCustomCommandAllowed(request.CustomCommandId);

            // The target object is resolved before the operation is built. Parameters and the
            // AllowValueReference flag are passed to the operation as received.
            var operation = new ExecuteCustomCommandOperation(
                await GetDirectoryObjectAsync(request.DirectoryObject),
                customCommand, request.Parameters, request.AllowValueReference);

            return await OperationExecutor.ExecuteOperationAsync(operation);
        }

        [HttpPost]
        [Route("prepareParameters")]
        public async Task<ParameterInfoDtoBase[]> PrepareCustomCommandParameters(
            [FromBody]CustomCommandPrepareParametersModel request)
        {
            DirectoryControllerBase.EnsureThatNotNull(request, "executeCustomCommandModel");

            ICustomCommand customCommand = GetCustomCommand(request.CustomCommandId);
            EnsureThatCustomCommandAllowed(request.CustomCommandId);

            IDirectoryObject directoryObject = null;
            // The target object is loaded only when the client sends one and asks for value
            // references to be resolved. Otherwise GetParameters receives null for the object.
            if ((request.DirectoryObject != null) && request.ResolveValueReferences)
            {
                directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject);
            }

            // Any default values the client supplies go to the command along with the optional
            // object, and the command builds the returned parameter descriptions.
            return customCommand.GetParameters(directoryObject, request.ParameterDefaultValues);
        }

        void EnsureThatCustomCommandAllowed(Guid customCommandId)
        {
            // A command is allowed only when the feature is enabled and its id is in the allowed
            // list. An empty list therefore rejects every command.
            if (!ConfigurationRestrictor.ExecuteCustomCommand.IsAllowed
                || !ConfigurationRestrictor.ExecuteCustomCommand.AllowedCustomCommandsId.Contains(customCommandId))
            {
                throw ErrorUtils.CreateActionNotAllowedException();
            }
        }

        ICustomCommand GetCustomCommand(Guid customCommandId)
        {
            var adminContainer = DirectoryObjectProvider.GetWellKnownObjectFast(WellKnownDirectoryObject.CustomAdminCommands);
            var customCommandContainer = adminContainer.As<ICustomCommandContainer>();
            try
            {
                // Passing false makes a missing command throw DirectoryObjectNotFoundException.
                // That exception is converted to ItemNotFoundException with the same message and
                // inner exception.
                return customCommandContainer.GetCustomCommand(customCommandId, suppressNotFoundException: false);
            }
            catch (DirectoryObjectNotFoundException ex)
            {
                throw new ItemNotFoundException(ex.Message, ex.InnerException);
            }
        }
    }
}
