/*
 * Builds the retriever that resolves value references for custom commands. Names starting with
 * "param-" are answered from the command's arguments first, and everything else goes to the base
 * retriever. The overridden factory picks this retriever only for custom command actions.
 * AdmCustomCommandHelper calls the static factory directly with arguments it already holds.
 */
using Daldalio.Adaxes.BusinessRules;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using System;

namespace Daldalio.Adaxes.CustomCommands
{
	internal class CustomCommandProcessorHelper : BusinessRulesCommandProcessorHelper
	{
		public CustomCommandProcessorHelper()
			: base(ProcessorType.CustomCommandsProcessor)
		{
		}

		protected override CommandPropertyValueRetriever CreatePropertyValueRetriever(ICommand parentCommand)
		{
			// A null command, or an action of any other type, gets the base retriever. The pattern
			// match also binds the action so its Arguments can be passed on.
			if (parentCommand?.Action is not IAdmCustomCommandAction actionRef)
				return base.CreatePropertyValueRetriever(parentCommand);

			return CreatePropertyValueRetriever(actionRef.Arguments, parentCommand);
		}

		internal static CommandPropertyValueRetriever CreatePropertyValueRetriever(IAdmCustomCommandArguments args, ICommand parentCommand)
		{
			return new CustomCommandReferencesValueRetriever(args, parentCommand);
		}

		internal class CustomCommandReferencesValueRetriever : CommandPropertyValueRetriever
		{
			private readonly IAdmCustomCommandArguments args;

			public CustomCommandReferencesValueRetriever(IAdmCustomCommandArguments args, ICommand parentCommand)
				: base(parentCommand, CommandPipeline.Actions.CreatePropertyValueRetrieverOptions.ActionOnlyPropertyValue)
			{
				this.args = args;
			}

			public override object[] GetPropertyValues(string propertyName)
			{
				// Only names with the "param-" prefix, matched case-insensitively, are looked up
				// in the arguments. For example, "param-Reason" is asked of the arguments, while
				// "department" goes straight to the base.
				if (args != null && !string.IsNullOrEmpty(propertyName) && propertyName.StartsWith("param-", StringComparison.OrdinalIgnoreCase))
				{
					string value = ((IAdmArguments)args).GetParameterValue(propertyName, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
					// A null value falls through to the base lookup, so a param- name with no
					// value in the arguments is still passed to the base retriever.
					if (value != null)
						return new object[] { value };
				}

				return base.GetPropertyValues(propertyName);
			}
		}
	}
}
