/*
 * Handles two MediatR requests for custom commands: running a command against a directory object,
 * and listing a command's parameters. Both handlers look up the command by id in the well-known
 * CustomCommands container before the permission check. An unknown id therefore ends as
 * ItemNotFoundException even when execution would be refused. Execution loads the target object
 * and passes the command, its parameters and the ValueReferences flag to an operation run by the
 * context's executor. Parameter listing can run without an object. In that case, object-selection
 * parameters lose template base objects and any criteria containing value references before they
 * are returned.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.CustomCommands.Api
{
    /// <summary>
    /// Handles custom command requests.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<ExecuteCustomCommandRequest, OperationResult>))]
    [ServiceRegistration(typeof(IRequestHandler<GetCustomCommandParamsRequest, ParameterInfoDtoBase[]>))]
    public class CustomCommandRequestsHandler : AppDirectoryObjectRequestHandlerBase,
                                                IRequestHandler<ExecuteCustomCommandRequest, OperationResult>,
                                                IRequestHandler<GetCustomCommandParamsRequest, ParameterInfoDtoBase[]>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomCommandRequestsHandler" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public CustomCommandRequestsHandler(IDirectoryObjectRequestHandlerContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Handles the request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>A task that represents the asynchronous operation.
        /// The task result contains the specified by the request <see cref="ExecuteCustomCommandRequest"/> instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="request"/> is <see langword="null"/>.</exception>
        public async Task<OperationResult> Handle(ExecuteCustomCommandRequest request, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(request, nameof(request));

            ICustomCommand customCommand = GetCustomCommand(request.CustomCommandId);

            // Runs after the lookup, so a missing command is reported before a forbidden one.
            EnsureCustomCommandAllowed(request.CustomCommandId);

            IDirectoryObject directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject).ConfigureAwait(true);
            // A null Parameters becomes an empty array, so the operation never gets null;
            // ValueReferences is passed as sent.
            Operations.ExecuteCustomCommandOperation operation = new(
                directoryObject,
                customCommand,
                request.Parameters ?? [],
                request.ValueReferences);
            // The executor's result is returned unchanged.
            var result = await Context.OperationExecutor.ExecuteOperationAsync(operation).ConfigureAwait(true);
            return result;
        }

        /// <summary>
        /// Handles the request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>A task that represents the asynchronous operation.
        /// The task result contains the specified by the request <see cref="GetCustomCommandParamsRequest"/> instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="request"/> is <see langword="null"/>.</exception>
        public async Task<ParameterInfoDtoBase[]> Handle(GetCustomCommandParamsRequest request, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(request, nameof(request));
            ICustomCommand customCommand = GetCustomCommand(request.CustomCommandId);

            EnsureCustomCommandAllowed(request.CustomCommandId);

            // Stays null when the request names no object, and GetParameters is then called with
            // null.
            IDirectoryObject directoryObject = null;
            if (request.DirectoryObject != null)
            {
                directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject).ConfigureAwait(true);
            }
            ParameterInfoDtoBase[] parameterInfos = customCommand.GetParameters(directoryObject, request.DefaultValues);

            // Stripping happens only without an object; with one, the parameters are returned
            // exactly as GetParameters built them.
            if (directoryObject == null)
            {
                for (int i = 0; i < parameterInfos.Length; i++)
                {
                    // Only directory-object parameters are changed; other parameter kinds pass
                    // through.
                    if (parameterInfos[i] is ParameterDirectoryObjectInfoDto paramDirObject)
                    {
                        StripValueReferencesIn(paramDirObject.SelectObjectParameters);
                    }
                }
            }

            return parameterInfos;
        }

        /// <summary>
        /// Both conditions must hold: the restriction must be allowed and the id must be in
        /// AllowedCustomCommandsId. If execution is allowed but the id is not in the list, the
        /// action-not-allowed exception is still thrown.
        /// </summary>
        private void EnsureCustomCommandAllowed(Guid customCommandId)
        {
            if (!ConfigurationRestrictor.ExecuteCustomCommand.IsAllowed ||
                !ConfigurationRestrictor.ExecuteCustomCommand.AllowedCustomCommandsId.Contains(customCommandId))
            {
                throw ErrorUtils.CreateActionNotAllowedException();
            }
        }

        private ICustomCommand GetCustomCommand(Guid customCommandId)
        {
            // The container is obtained from the well-known CustomCommands object and viewed as
            // ICustomCommandContainer.
            var customCommandContainer = Context.DirectoryObjectProvider
                .GetWellKnownObjectFast(WellKnownDirectoryObject.CustomCommands)
                .As<ICustomCommandContainer>();

            try
            {
                // With suppressNotFoundException false, a missing command throws
                // DirectoryObjectNotFoundException rather than returning a value.
                return customCommandContainer.GetCustomCommand(customCommandId, suppressNotFoundException: false);
            }
            catch (DirectoryObjectNotFoundException e)
            {
                // Rethrown as ItemNotFoundException with the original message and inner exception;
                // the original exception itself is not kept.
                throw new ItemNotFoundException(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Changes objParams in place; a null argument is ignored.
        /// </summary>
        private void StripValueReferencesIn(SelectObjectParametersDto objParams)
        {
            if (objParams == null) return;

            // Only a template-type base object is cleared; other base object references are kept.
            if (objParams.BaseObject is Adaxes.Models.Directory.DirectoryObjectReference.TemplateDirectoryObjectReferenceDto)
            {
                objParams.BaseObject = null;
            }

            if (objParams.Criteria is not null)
            {
                // The criteria DTO is converted to a Criteria model so each object type's items
                // can be inspected.
                Criteria criteria = new();
                criteria.FromDto(objParams.Criteria);

                bool objParamsUpdated = false;

                foreach (string objectType in criteria.ObjectTypes)
                {
                    CompoundCriteriaItem criteriaItem = criteria[objectType];
                    // If any item under a type has value references, all of that type's items are
                    // cleared, not only the referencing ones. For example, a user type with three
                    // items, one of them a reference, keeps none.
                    if (CriteriaExtensions.HasValueReferences(criteriaItem))
                    {
                        criteriaItem.Items.Clear();
                        objParamsUpdated = true;
                    }
                }

                // The DTO is rebuilt only when something was cleared; otherwise the incoming
                // criteria DTO stays as it was.
                if (objParamsUpdated) objParams.Criteria = criteria.ToDto();
            }
        }
    }
}
