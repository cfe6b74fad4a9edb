using System;
using System.Collections.ObjectModel;


namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Represents a string value of a directory property that consists of exactly one value reference expression.
	/// </summary>
	public class PropertyValueWithSingleExpression : PropertyValueWithValueReferences
	{
		#region Class Members

		/// <summary>
		/// Value reference expression.
		/// </summary>
		private readonly ValueReferenceExpression valueReferenceExpression;

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyValueWithSingleExpression"/> class
		/// with the specified value reference expression, its name and the context for resolving
		/// Value References.
		/// </summary>
		/// <param name="valueReferenceExpression">
		/// Value reference expression of the directory's property. Should contain at least one
		/// value reference.
		/// </param>
		/// <param name="property">The name of the directory's property. Cannot be empty.</param>
		/// <param name="context"><see cref="ResolveValueReferenceContext"/> object that
		/// specifies the context of the value references resolution.</param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="valueReferenceExpression"/> is <see langword="null"/> or empty.
		/// The <paramref name="property"/> is <see langword="null"/> or empty. The
		/// <paramref name="context"/> is <see langword="null"/>.
		/// </exception>
		/// <exception cref="InvalidValueReferenceExpressionException">
		/// The <paramref name="valueReferenceExpression"/> is syntactically invalid.
		/// </exception>
		public PropertyValueWithSingleExpression(string valueReferenceExpression, string property, ResolveValueReferenceContext context)
			: base(property, context)
		{
			// An empty string is rejected here even though the factory passes every string value
			// through to this type.
			ExceptionHelper.ThrowIfNullOrEmpty(valueReferenceExpression, "valueReferenceExpression");
			
			this.valueReferenceExpression = new ValueReferenceExpression(valueReferenceExpression);
			// Invalid references are collected once, at construction time, so
			// InvalidValueReferences reflects the parse and not the later resolution.
			this.AddExpressionInvalidValueReferences(this.valueReferenceExpression);
		}

		#endregion

		#region PropertyValueWithValueReferences members

		/// <summary>
		/// Returns a string representation of the value.
		/// </summary>
		/// <returns>Value reference expression.</returns>
		public override string ToString()
		{
			return valueReferenceExpression.ToString();
		}

		/// <summary>
		/// Finds all Value References in the directory's property value.
		/// </summary>
		/// <returns>A collection of Value References found in the property value.</returns>
		public override ReadOnlyCollection<ValueReference> FindAllValueReferences()
		{
			return this.valueReferenceExpression.FindAllValueReferences();
		}

		/// <summary>
		/// Resolves all Value References in the directory's property value.
		/// </summary>
		/// <param name="expressionResolver"><see cref="IValueReferenceExpressionResolver"/> object used to resolve all value references in a value reference expression.</param>
		/// <returns>Property value with all value references resolved.</returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="expressionResolver"/> is <see langword="null"/>.
		/// </exception>
		public override object GetValue(IValueReferenceExpressionResolver expressionResolver)
		{
			if (expressionResolver == null)
			{
				throw new ArgumentNullException("expressionResolver");
			}

			string value = expressionResolver.ResolveExpression(this.valueReferenceExpression);
			// A null resolution result, an empty result after RemoveInvalidChars, and a conversion
			// failure all produce null. The caller cannot tell these cases apart.
			if (value == null)
			{
				return null;
			}

			value = RemoveInvalidChars(value);

			if (string.IsNullOrEmpty(value))
			{
				return null;
			}

			object modValue;
			try
			{
				// The resolved text is converted to the property's syntax. Any exception is
				// swallowed and treated as "no value".
				modValue = this.Syntax.FromAny(value, LocalizationContext.Current);
			}
			catch (Exception)
			{
				return null;
			}
			// The modifier runs on the converted value. For example, the string modifiers leave
			// non-string values untouched.
			if (this.ValueModifier != null)
			{
				modValue = this.ValueModifier.Modify(modValue);
			}
			return modValue;
		}
		#endregion

		/// <summary>
		/// Gets a value reference expression of the directory's property.
		/// </summary>
		public ValueReferenceExpression ValueReferenceExpression
		{
			get
			{
				return this.valueReferenceExpression;
			}
		}

		#region Methods
		/// <summary>
		/// Removes invalid character (char.Min) from the property values.
		/// Certain ADSI implementations such as LDAP may return char.Min values in case of failures when
		/// the resolved value is shorter than previously was.
		/// </summary>
		/// <param name="str">Source string</param>
		/// <returns>String without char.Min values.</returns>
		protected virtual string RemoveInvalidChars(string str)
		{
			// The base implementation returns the input unchanged. Derived classes can strip
			// characters here.
			return str;
		}
		#endregion
		
	}
}
