/*
 * Tries to build a value-references expression from a property value for a target object class.
 */
namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences
{
	public interface IPropertyValueWithValueReferencesFactory
	{
		object TryCreateValueReferencesExpression(object propertyValue, string targetObjectClassName);
	}
}
