/*
 * Supplies property values for a command. Three operation pseudo-properties are computed from the
 * command itself, and every other name goes to a retriever created by the command's action when
 * that action supports it. Failures while computing a pseudo-property are logged and replaced by a
 * fallback, so reading one does not throw for those errors.
 */
using System;
using Daldalio.Adaxes.CommandPipeline.Actions;
using ADSI = Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// A <see cref="IPropertyValueRetriever"/> for Adaxes command.
	/// </summary>
	class CommandPropertyValueRetriever : PropertyValueRetriever
	{
		/// <summary>
		/// Initializes a new instance of <see cref="CommandPropertyValueRetriever"/>.
		/// </summary>
		/// <param name="command">An Adaxes command.</param>
		/// <param name="createRetrieverOptions">An options provided to <see cref="IPropertyValueRetrievableAction.CreateRetriever"/>.</param>
		public CommandPropertyValueRetriever(ICommand command, CreatePropertyValueRetrieverOptions createRetrieverOptions)
		{
			this.command = command;
			// Only actions implementing IPropertyValueRetrievableAction provide an action
			// retriever; for other actions actionRetriever stays null and ordinary property names
			// yield null.
			IPropertyValueRetrievableAction propertyValueRetrievableAction = command.Action as IPropertyValueRetrievableAction;
			if (propertyValueRetrievableAction != null)
			{
				actionRetriever = propertyValueRetrievableAction.CreateRetriever(this.command.TargetObject, createRetrieverOptions);
			}
		}

		public override object[] GetPropertyValues(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			// Names are compared ordinally ignoring case, so "ADM-OPERATIONDESCRIPTION" matches
			// too. The description never comes back empty: a failure or an empty text both give
			// the not-available string.
			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-OperationDescription"))
			{
				string operationDescription = string.Empty;
				try
				{
					operationDescription = GetOperationDescription();
				}
				catch (Exception ex)
				{
					Logger.Log(LogEvents.L2999_InternalProblem, new LogMessageOptions() { Exception = ex });
				}

				if (String.IsNullOrEmpty(operationDescription))
					operationDescription = Strings.NotAvailable;

				return new object[1]{operationDescription};
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-OperationError"))
			{
				string operationError = string.Empty;
				try
				{
					operationError = GetOperationError();
				}
				catch (Exception ex)
				{
					Logger.Log(LogEvents.L2999_InternalProblem, new LogMessageOptions() { Exception = ex });
				}

				// Unlike the description, an empty or failed error gives an empty array, meaning
				// the property has no value.
				if (String.IsNullOrEmpty(operationError))
					return Array.Empty<object>();

				return new object[1] { operationError };
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-OperationReason"))
			{
				string operationReason = string.Empty;
				try
				{
					operationReason = GetOperationReason();
				}
				catch (Exception ex)
				{
					Logger.Log(LogEvents.L2999_InternalProblem, new LogMessageOptions() { Exception = ex });
				}

				if (String.IsNullOrEmpty(operationReason))
					return Array.Empty<object>();

				return new object[1] { operationReason };
			}

			if (actionRetriever != null)
			{
				return actionRetriever.GetPropertyValues(propertyName);
			}

			// Returns null rather than an empty array when there is no action retriever to ask.
			return null;

		}

		private string GetOperationDescription()
		{
			if (this.command == null || this.command.Action == null)
				return Strings.NotAvailable;
			return this.command.Action.GetOperationName(this.command.TargetObject, ADSI.ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE);
		}

		private string GetOperationError()
		{
			// The message comes from the first error entry of the command's execution log; with no
			// error entry the result is an empty string.
			var entry = this.command.ExecutionLog.FirstErrorEntry;
			if (entry == null)
				return string.Empty;
			return entry.Message;
		}

		private string GetOperationReason()
		{
			// Return the operation reason (but not a reference)
			if (this.command == null || this.command.Action == null)
				return Strings.NotAvailable;
			// The null-conditional access returns null when the action has no reason set, and
			// GetPropertyValues then returns an empty array.
			return ((Adsi.IActionWithReason)this.command.Action).OperationReason?.Value;
		}

		readonly ICommand command;
		readonly IPropertyValueRetriever actionRetriever;
	}
}
