/*
 * Builds a property reader for a pipelined object that combines values from its pending pipeline
 * action with the object's own values. Create picks the action by whether the object is bound and
 * wraps both retrievers in a composite; GetPropertyValues only forwards to it.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Retrieves properties values from the AdmObject with modifications typed in the command pipeline, if any.
	/// </summary>
	internal class AdmObjectPipelinedPropertyValueRetriever : AdmMarshalByRefObject, IPropertyValueRetriever
	{
		private readonly IPropertyValueRetriever delegatee;

		private AdmObjectPipelinedPropertyValueRetriever(IPropertyValueRetriever delegatee)
		{
			this.delegatee = delegatee;
		}

		public object?[]? GetPropertyValues(string propertyName)
		{
			return this.delegatee.GetPropertyValues(propertyName);
		}

		public static AdmObjectPipelinedPropertyValueRetriever Create(AdmObjectPipelined admObject)
		{
			List<IPropertyValueRetriever> retrievers = new();

			IPropertyValueRetrievableAction? action;
			// An unbound object gets its pending action from a create-object operation; a bound
			// one uses a set-properties operation.
			if (!admObject.ObjectInfo.Bound)
			{
				var createObjectOp = new CreateObjectOperation(admObject, null);
				action = createObjectOp.CreateAction();
			}
			else
			{
				var setPropertyOp = new SetPropertiesOperation(admObject, null);
				action = setPropertyOp.CreateAction(false);
			}

			// With no pending action the composite holds only the object retriever; otherwise the
			// action's retriever is placed before it.
			if (action is not null)
			{
				retrievers.Add(action.CreateRetriever(admObject, CreatePropertyValueRetrieverOptions.ActionOnlyPropertyValue));
			}

			retrievers.Add(new AdmObjectPropertyValueRetriever(admObject));

			return new AdmObjectPipelinedPropertyValueRetriever(new CompositePropertyValueRetriever([.. retrievers]));
		}
	}
}
