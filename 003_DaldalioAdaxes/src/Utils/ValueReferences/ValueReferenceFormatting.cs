/*
 * Base for value reference formattings, which turn a property value into text given the property
 * name and the resolve context.
 */
namespace Daldalio.Adaxes.Utils.ValueReferences
{
	public abstract class ValueReferenceFormatting
	{
		#region Construction

		protected ValueReferenceFormatting()
		{
		}
		#endregion

		#region Public methods

		public abstract string FormatValue(string propertyName, object propertyValue,
			ResolveValueReferenceContext context);
		#endregion
	}
}
