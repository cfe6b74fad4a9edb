/*
 * An action that can create a property value retriever for a target object under
 * CreatePropertyValueRetrieverOptions flags.
 */
#nullable disable
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions;

internal interface IPropertyValueRetrievableAction
{
	IPropertyValueRetriever CreateRetriever(IAdmObject targetObject, CreatePropertyValueRetrieverOptions options);
}
