using System;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Represents a directory's property value without any Adaxes value references. Any value
	/// from the directory, excluding strings, is plain, and string values are plain unless they
	/// contain Adaxes value references.
	/// </summary>
	public class PlainPropertyValue : PropertyValueWithValueReferences
	{
		#region Class Members

		/// <summary>
		/// Value of the directory's property.
		/// </summary>
		private readonly object plainValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="PlainPropertyValue"/> class with the
		/// specified value of the property, its name and the context for resolving Value
		/// References.
		/// </summary>
		/// <param name="plainValue">Plain value of the directory's property.</param>
		/// <param name="property">The name of the directory's property. Cannot be empty.</param>
		/// <param name="context"><see cref="ResolveValueReferenceContext"/> object that
		/// specifies the context of the value references resolution.</param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="plainValue"/> is <see langword="null"/>. The
		/// <paramref name="property"/> is <see langword="null"/> or empty. The
		/// <paramref name="context"/> is <see langword="null"/>.
		/// </exception>
		public PlainPropertyValue(object plainValue, string property, ResolveValueReferenceContext context)
			: base(property, context)
		{
			// This check runs after the base constructor has already detected the syntax and
			// looked up the modifier.
			if (plainValue == null)
			{
				throw new ArgumentNullException("plainValue");
			}

			this.plainValue = plainValue;
		}

		/// <summary>
		/// Gets the plain value of the directory's property.
		/// </summary>
		public object PlainValue
		{
			get
			{
				return this.plainValue;
			}
		}

		#endregion

		#region PropertyValueWithValueReferences members

		/// <summary>
		/// Returns a plain representation of the value.
		/// </summary>
		/// <returns>Plain value in a string representation.</returns>
		public override string ToString()
		{
			try
			{
				// If syntax-based formatting throws, it falls back to the value's own ToString, so
				// displaying the value never throws for a non-null value.
				return Syntax.ToString(this.plainValue, LocalizationContext.Current);
			}
			catch (Exception)
			{
				return plainValue.ToString();
			}
		}

		/// <summary>
		/// Finds all Value References in the directory's property value.
		/// </summary>
		/// <returns>Always returns an empty collection as this is a plain property value without any Value References.</returns>
		public override ReadOnlyCollection<ValueReference> FindAllValueReferences()
		{
			// A new empty collection is returned on every call. Callers can iterate over it, but
			// it never holds references.
			return new ReadOnlyCollection<ValueReference>(new ValueReference[0]);
		}

		/// <summary>
		/// Resolves all Value References in the directory's property value.
		/// </summary>
		/// <param name="expressionResolver">Not used as the property value has no Value References.</param>
		/// <returns>The plain value of the property.</returns>
		public override object GetValue(IValueReferenceExpressionResolver expressionResolver)
		{
			// Only the registered or default modifier for the property can change a plain value.
			// For example, a non-string value passes through the string modifiers unchanged.
			if (this.ValueModifier != null)
			{
				return this.ValueModifier.Modify(this.plainValue);
			}
			return this.plainValue;
		}		
		#endregion

		
	}
}
