using System;

using Daldalio.Adaxes.Adsi.ValueReferences;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Represents a directory property value part consisting of plain string characters,
	/// i.e. without value references.
	/// </summary>
	public class PlainStringValueReferenceExpressionItem : ValueReferenceExpressionItem
	{
		#region Class Members

		/// <summary>
		/// Plain string.
		/// </summary>
		private readonly string plainString;

		/// <summary>
		/// Initializes a new instance of the <see cref="PlainStringValueReferenceExpressionItem"/>
		/// class with the specified plain string.
		/// </summary>
		/// <param name="plainString">
		/// String that is a part of the directory property value. Cannot be <see langword="null"/>.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="plainString"/> is <see langword="null"/>.
		/// </exception>
		public PlainStringValueReferenceExpressionItem(string plainString)
		{
			// An empty string is allowed; only null is rejected.
			if (plainString == null)
			{
				throw new ArgumentNullException("plainString");
			}

			this.plainString = plainString;
		}

		#endregion

		#region ValueReferenceExpressionItem members

		/// <summary>
		/// Converts the value of the object to its string representation, i.e. returns the plain
		/// string used for initialization.
		/// </summary>
		/// <returns>Plain string.</returns>
		public override string ToString()
		{
			// The text is escaped so that characters that would otherwise be read as value
			// reference syntax round-trip as literal text.
			return AdmValueReferenceUtils.Instance.Escape(this.plainString);
		}

		/// <summary>
		/// Gets whether the part of the value of the <see cref="PropertyValueWithSingleExpression"/>
		/// that this object represents can be successfully resolved.
		/// </summary>
		public override bool IsValid
		{
			get
			{
				// A plain text part never depends on resolution, so it is always valid.
				return true;
			}
		}

		/// <summary>
		/// Gets the plain string property of the value.
		/// </summary>
		public override string PlainString
		{
			get
			{
				return this.plainString;
			}
		}

		/// <summary>
		/// Apparently, this object does not correspond to any value reference, i.e. always
		/// returns <see langword="null"/>.
		/// </summary>
		public override ValueReference ValueReference
		{
			get
			{
				return null;
			}
		}
		
		#endregion

		
	}
}
