/*
 * Stores a single string value for a directory property. The default value is serialized as the
 * string itself, and value references resolve through a string-typed resolver. Value maps between
 * the empty string callers see and the null that is stored.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System;
	using System.Collections.Generic;
	
	using Daldalio.Adaxes.Utils.ValueReferences;

	/// <summary>
	/// A parameter that has a string value.
	/// </summary>
	[Serializable]
	internal class StringValueExchangeParameter : SingleValueExchangeParameter
	{
		public StringValueExchangeParameter(string directoryPropertyName)
			: base(directoryPropertyName)
		{
		}

		protected override string SerializeDefaultValue(object defaultValueToSerialize)
		{
			// A non-string default throws InvalidCastException here.
			return (string)defaultValueToSerialize;
		}

		protected override object DeserializeDefaultValue(string serializedDefaultValue)
		{
			// No conversion.
			return serializedDefaultValue;
		}

		protected override object ResolveValueReferences(
			object valueToResolve,
			ResolveValueReferenceContext context,
			string parameterDisplayNameArg,
			List<string> warnings)
		{
			return ExchangeParameterValueReferenceResolver.Create(typeof(string))
				.ResolveValueReferences(valueToResolve, context, parameterDisplayNameArg, warnings);
		}

		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		public string Value
		{
			get
			{
				var value = this.GetValue();
				// An unset parameter reads as the empty string, so callers never get null.
				if (value == null)
				{
					return string.Empty;
				}

				return (string)value;
			}
			set
			{
				// Empty input is stored as null, so reading it back returns the same empty string
				// as an unset value.
				if (string.IsNullOrEmpty(value))
				{
					this.SetValue(null);
				}
				else
				{
					this.SetValue(value);
				}
			}
		}
	}
}
