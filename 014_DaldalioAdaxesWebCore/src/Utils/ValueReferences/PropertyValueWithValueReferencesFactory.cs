using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

/// <summary>
/// Creates a <see cref="ValueReferenceExpression"/> instance for the specified property value. 
/// </summary>
[ServiceRegistration(typeof(IPropertyValueWithValueReferencesFactory))]
public class PropertyValueWithValueReferencesFactory : IPropertyValueWithValueReferencesFactory
{
	private readonly IAdaxesService adaxesService;

	/// <summary>
	/// Initializes a new instance of the <see cref="PropertyValueWithValueReferencesFactory"/> class.
	/// </summary>
	public PropertyValueWithValueReferencesFactory(IAdaxesService adaxesService)
	{
		this.adaxesService = adaxesService;
	}

	/// <summary>
	/// Converts <paramref name="propertyValue"/> to new <see cref="ValueReferenceExpression"/> instance, resolves expression with context object, and for Adaxes Administration service creates the value reference.  
	/// </summary>
	/// <param name="propertyValue">Property value to parse.</param>
	/// <param name="targetObjectClassName">The class name of an object for which the <paramref name="propertyValue"/> is intended.</param>
	public object TryCreateValueReferencesExpression(object propertyValue, string targetObjectClassName)
	{
		// Non-string values, including null, are returned unchanged.
		if (propertyValue is not string value)
		{
			return propertyValue;
		}

		var expression = new ValueReferenceExpression(value);
		// With no value references the plain string is returned rather than an expression, with
		// each escaped "%%" reduced to "%". For example, "50%%" becomes "50%".
		if (expression.FindAllValueReferences().Count == 0)
		{
			return (value).Replace("%%", "%", StringComparison.Ordinal); // unescape '%%'
		}

		IAdmAttributeAlias[] AttributeAliases = adaxesService.GetAttributeAliases();

		// With no target class, aliases are resolved without the schema; otherwise the schema of
		// the target class is used. This needs adaxesService.Schema to be an
		// IServiceDirectorySchema, or the cast throws.
		IPropertyAliasResolver resolver = string.IsNullOrEmpty(targetObjectClassName)
			? new PlainPropertyAliasResolver(AttributeAliases)
			: new SchemaBasedPropertyAliasResolver(targetObjectClassName, (IServiceDirectorySchema)adaxesService.Schema, AttributeAliases);

		expression.ResolveAllAliases(resolver);
		return expression;
	}
}
