using System;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Implements static methods used to create instances of <see cref="PropertyValueWithValueReferences"/> from
	/// a directory's property value.
	/// </summary>
	public static class PropertyValueWithValueReferencesFactory
	{
		#region Public Methods

		/// <summary>
		/// Creates an instance of <see cref="PropertyValueWithValueReferences"/> from a value of
		/// a directory's property using a specified context used to resolve Adaxes value references.
		/// </summary>
		/// <param name="propertyName">Name of a directory's property. Cannot be empty.</param>
		/// <param name="propertyValue">A property value, either string or any other value as is
		/// (in this case it is considered to be a plain value).</param>
		/// <param name="context"><see cref="ResolveValueReferenceContext"/> object that
		/// specifies the context of the value references resolution.</param>
		/// <returns>An instance of <see cref="PropertyValueWithValueReferences"/>.</returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="propertyName"/> is <see langword="null"/> or empty,
		/// <paramref name="propertyValue"/> is <see langword="null"/> or
		/// <paramref name="context"/> is <see langword="null"/>.
		/// </exception>
		/// <exception cref="InvalidValueReferenceExpressionException">
		/// The property value is syntactically invalid.
		/// </exception>
		/// <exception cref="ValueReferenceSyntaxException">
		/// If <paramref name="propertyValue"/> is a string, it contains at least one syntactically
		/// invalid Value Reference.
		/// </exception>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "CreateCore throws ArgumentNullException")]
		public static PropertyValueWithValueReferences Create(string propertyName, object propertyValue, ResolveValueReferenceContext context)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			if (propertyValue == null)
			{
				throw new ArgumentNullException("propertyValue");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			PropertyValueWithValueReferences value
				= PropertyValueWithValueReferencesFactory.CreateCore(propertyName, propertyValue, context);

			// Aliases are resolved in place on the references, right after parsing. As a result,
			// the returned value already refers to real attribute names.
			foreach (ValueReference aliasRef in value.FindAllValueReferences())
			{
				aliasRef.ResolveAlias(context.AliasResolver);
			}

			return value;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Provides the instance of the <see cref="PropertyValueWithValueReferences"/> class that corresponds to the provided
		/// name of the property and value using the specified context.
		/// Detects the property name and the corresponding instance of the <see cref="PropertyValueWithValueReferences"/> class.
		/// </summary>
		/// <param name="propertyName">Property name. Cannot be empty.</param>
		/// <param name="propertyValue">Property value, can be of any type. Cannot be a <see langword="null"/> or empty string.</param>
		/// <param name="context"><see cref="ResolveValueReferenceContext"/> object that
		/// specifies the context of the value references resolution.</param>
		/// <returns>The colleciton of the <see cref="PropertyValueWithValueReferences"/> class.</returns>
		private static PropertyValueWithValueReferences CreateCore(string propertyName, object propertyValue, ResolveValueReferenceContext context)
		{
			// "userParameters" is checked before the string test, so it gets its own type whether
			// or not the value is a string.
			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "userParameters"))
			{
				return new UserParametersPropertyValueWithValueReferences(propertyValue, propertyName, context);
			}

			string propertyStrVal = propertyValue as string;
			if (propertyStrVal != null)
			{
				// Every other string becomes a single expression, even one without any references.
				// An empty string throws here.
				return new PropertyValueWithSingleExpression(propertyStrVal, propertyName, context);
			}

			return new PlainPropertyValue(propertyValue, propertyName, context);
		}

		#endregion
	}
}
