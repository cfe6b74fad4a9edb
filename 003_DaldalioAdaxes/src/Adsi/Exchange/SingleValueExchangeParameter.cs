namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System;
	using Daldalio.Adaxes.Utils;

	/// <summary>
	/// A parameter for objects that has just one value and can be serialized as a single element of a
	/// property list.
	/// </summary>
	[Serializable]
	internal abstract class SingleValueExchangeParameter : ExchangeParameter
	{
		protected SingleValueExchangeParameter(string directoryPropertyName)
			: base(directoryPropertyName)
		{
		}

		/// <summary>
		/// Accepts exactly one entry. Null, empty or multi-entry input, and any conversion
		/// exception, report failure with a null value instead of throwing.
		/// </summary>
		protected override bool TryConvertValueFromPropertyEntry(object[] propertyListValues, PropertyListSerializationContext context, out object value)
		{
			if (propertyListValues == null || propertyListValues.Length != 1)
			{
				value = null;
				return false;
			}

			try
			{
				value = this.ConvertFromPropertyListValue(propertyListValues[0], context);
				return true;
			}
			catch (Exception)
			{
				value = null;
				return false;
			}
		}

		protected override object[] ConvertToPropertyListValues(object value, PropertyListSerializationContext context)
		{
			// A null value produces no entries rather than a one-element array holding null.
			if (value == null)
			{
				return null;
			}

			return new object[] { ConvertToPropertyListValue(value, context) };
		}

		/// <summary>
		/// Converts the value to an object that can be set to the property list.
		/// </summary>
		/// <remarks>
		/// If the method is overriden, <see cref="ConvertFromPropertyListValue"/> must be overridden
		/// too.
		/// </remarks>
		protected virtual object ConvertToPropertyListValue(object value, PropertyListSerializationContext context)
		{
			return value;
		}

		/// <summary>
		/// Converts a property list value to an object that can be saved as the parameter's value.
		/// </summary>
		/// <remarks>
		/// If the method is overriden, <see cref="ConvertToPropertyListValue"/> must be overridden
		/// too.
		/// </remarks>
		protected virtual object ConvertFromPropertyListValue(object propertyListValue, PropertyListSerializationContext context)
		{
			return propertyListValue;
		}
	}
}
