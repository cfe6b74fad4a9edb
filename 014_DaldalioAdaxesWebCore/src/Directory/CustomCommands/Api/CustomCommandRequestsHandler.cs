/*
 * Handles two custom command requests. Execution is passed to the operation executor. For a
 * parameter lookup, the command is resolved from the well-known custom-commands container, the
 * host app's settings must allow it, the target object is loaded if one is given, and the command
 * then describes its parameters. When no target object is given, object-picker parameters have any
 * part that refers to an object's values removed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Operations;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.CustomCommands.Api
{
	/// <summary>
	/// Defines a request handler for custom command requests.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<ExecuteCustomCommandRequest, OperationResult>))]
	[ServiceRegistration(typeof(IRequestHandler<GetCustomCommandParamsRequest, ParameterInfoDtoBase[]>))]
	public class CustomCommandRequestsHandler(IDirectoryObjectRequestHandlerContext context)
		: DirectoryObjectRequestHandlerBase(context),
		IRequestHandler<ExecuteCustomCommandRequest, OperationResult>,
		IRequestHandler<GetCustomCommandParamsRequest, ParameterInfoDtoBase[]>
	{
		/// <inheritdoc />
		public async Task<OperationResult> Handle(ExecuteCustomCommandRequest request, CancellationToken cancellationToken)
		{
			// Execution goes straight to ExecuteCustomCommandOperation, with no permission check
			// in this method.
			return await Context.OperationExecutor.ExecuteOperationAsync<ExecuteCustomCommandRequest, ExecuteCustomCommandOperation>(request);
		}

		/// <inheritdoc />
		public async Task<ParameterInfoDtoBase[]> Handle(GetCustomCommandParamsRequest request, CancellationToken cancellationToken)
		{
			ArgumentNullException.ThrowIfNull(request);

			// The command is looked up before the permission check, so an unknown ID raises
			// ItemNotFoundException even when execution is not allowed.
			ICustomCommand customCommand = this.GetCustomCommand(request.CustomCommandId);
			this.EnsureCustomCommandAllowed(request.CustomCommandId);

			IDirectoryObject directoryObject = null;
			if (request.DirectoryObject != null)
			{
				directoryObject = await this.GetDirectoryObjectAsync(request.DirectoryObject);
			}

			ParameterInfoDtoBase[] parameters = customCommand.GetParameters(directoryObject, request.DefaultValues);
			// Only without a target object are value references stripped, because nothing could
			// supply their values.
			if (directoryObject == null)
			{
				for (int i = 0; i < parameters.Length; i++)
				{
					if (parameters[i] is ParameterDirectoryObjectInfoDto parameter)
					{
						this.StripValueReferencesIn(parameter.SelectObjectParameters);
					}
				}
			}
			return parameters;
		}

		private void EnsureCustomCommandAllowed(Guid customCommandId)
		{
			// Both the global switch and the per-command permission must pass.
			if (!this.HostAppOperationsSettings.ExecuteCustomCommand.IsAllowed ||
				!this.HostAppOperationsSettings.ExecuteCustomCommand.IsAllowedFor(customCommandId))
			{
				throw new ActionNotAllowedException();
			}
		}

		private ICustomCommand GetCustomCommand(Guid customCommandId)
		{
			ICustomCommandContainer container =
				this.Context.DirectoryObjectProvider
					.GetWellKnownObjectFast(WellKnownDirectoryObject.CustomCommands)
					.As<ICustomCommandContainer>();

			try
			{
				return container.GetCustomCommand(customCommandId);
			}
			catch (Adsi.Exceptions.DirectoryObjectNotFoundException e)
			{
				// The directory-level not-found error is rethrown as ItemNotFoundException,
				// keeping its message and its inner exception.
				throw new ItemNotFoundException(e.Message, innerException: e.InnerException);
			}
		}

		[SuppressMessage("Major Bug", "S2589:Boolean expressions should not be gratuitous", Justification = "False positive. Expression IS NOT always true.")]
		private void StripValueReferencesIn(SelectObjectParametersDto objParams)
		{
			if (objParams == null)
			{
				return;
			}

			// A template base object depends on the target object, so it is cleared.
			if (objParams.BaseObject is TemplateDirectoryObjectReferenceDto)
			{
				objParams.BaseObject = null;
			}

			if (objParams.Criteria != null)
			{
				// Convert to model to check for references
				var crit = new Daldalio.Adaxes.Directory.Criteria.Criteria();
				crit.FromDto(objParams.Criteria);

				bool refsFound = false;
				foreach (string objectType in crit.ObjectTypes)
				{
					CompoundCriteriaItem objectCriteria = crit[objectType];
					if (objectCriteria.HasValueReferences())
					{
						// The whole compound criteria item for that object type is cleared, not
						// just its referencing items.
						objectCriteria.Items.Clear();
						refsFound = true;
					}
				}

				// The DTO is rewritten only when something was cleared, and otherwise the original
				// criteria stay in place.
				if (refsFound)
				{
					objParams.Criteria = crit.ToDto();
				}
			}
		}
	}
}
