/*
 * Base for value reference modifications, which change a property value. UpdateFormatting lets a
 * modification adjust a formatting, and by default returns it unchanged.
 */
namespace Daldalio.Adaxes.Utils.ValueReferences
{
	public abstract class ValueReferenceModification
	{
		#region Construction

		protected ValueReferenceModification()
		{
		}
		#endregion

		#region Public methods

		public abstract object ModifyValue(string propertyName, object propertyValue,
			ResolveValueReferenceContext context);

		public virtual ValueReferenceFormatting UpdateFormatting(ValueReferenceFormatting formatting)
		{
			return formatting;
		}
		#endregion
	}
}
