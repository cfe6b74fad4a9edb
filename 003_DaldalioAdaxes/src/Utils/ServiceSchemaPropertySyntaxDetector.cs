/*
 * Implements IPropertySyntaxDetector by looking up the property name as an attribute in the
 * service schema.
 */
namespace Daldalio.Adaxes.Utils
{
	using Daldalio.Adaxes.Directory;
	using Daldalio.Adaxes.Directory.Schema;

	/// <summary>
	/// Determines syntax for a property by using schema service.
	/// </summary>
	public class ServiceSchemaPropertySyntaxDetector : IPropertySyntaxDetector
	{
		private readonly IServiceDirectorySchema serviceSchema;

		public ServiceSchemaPropertySyntaxDetector(IServiceDirectorySchema serviceSchema)
		{
			this.serviceSchema = serviceSchema;
		}

		public virtual Syntax DetectSyntax(string name)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			// Names unknown to the schema yield Syntax.Unknown instead of an error, after
			// ExceptionHelper.ThrowIfNullOrEmpty has checked the name.
			AttributeType attributeType = serviceSchema.TryGetAttributeType(name);
			return (attributeType == null) ? Syntax.Unknown : attributeType.Syntax;
		}
	}
}
