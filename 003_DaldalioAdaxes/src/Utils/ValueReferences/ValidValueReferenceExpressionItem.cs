using System;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Contains a valid value reference: a property name or alias between '%' marks, with its
	/// formatters and modifier.
	/// </summary>
	public class ValidValueReferenceExpressionItem : ValueReferenceExpressionItem
	{
		#region Class Members

		private readonly ValueReference valueReference;

		public ValidValueReferenceExpressionItem(ValueReference valueReference)
		{
			if (valueReference == null)
			{
				throw new ArgumentNullException("valueReference");
			}

			this.valueReference = valueReference;
		}

		#endregion

		#region ValueReferenceExpressionItem members

		public override string ToString()
		{
			// The reference prints in its '%...%' form.
			return this.valueReference.ToString();
		}

		public override bool IsValid
		{
			get { return true; }
		}

		public override string? PlainString
		{
			// Null here means the item is a value reference, not a plain-text segment.
			get { return null; }
		}

		public override ValueReference ValueReference
		{
			get { return this.valueReference; }
		}

		#endregion
	}
}
