/*
 * Holds a date/time Exchange parameter whose DateTime values are kept in UTC inside the parameter
 * and handed back in local time. Strings and values of other types pass through both conversions
 * unchanged. DateTime.MinValue is never shifted in either direction. The Value setter runs
 * ConvertToInternal in strict mode, and value-reference resolution runs it in lenient mode.
 * Default values are stored as round-trip ISO 8601 text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	[Serializable]
	internal class DateTimeValueExchangeParameter : SingleValueExchangeParameter
	{
		#region Class members.
		#region Private fields.
		/// <summary>
		/// COM error code carried by the DirectoryComException that the strict ConvertToInternal
		/// throws for a value that is neither DateTime nor string.
		/// </summary>
		private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);
		#endregion

		#region Constructors.
		public DateTimeValueExchangeParameter(string directoryPropertyName)
			: base(directoryPropertyName)
		{
		}
		#endregion

		protected override string SerializeDefaultValue(object defaultValueToSerialize)
		{
			// The "o" format keeps the DateTime Kind, which DeserializeDefaultValue restores
			// through DateTimeStyles.RoundtripKind.
			return ((DateTime)defaultValueToSerialize).ToString("o", CultureInfo.InvariantCulture);
		}

		protected override object DeserializeDefaultValue(string serializedDefaultValue)
		{
			return DateTime.Parse(
				serializedDefaultValue, 
				CultureInfo.InvariantCulture, 
				DateTimeStyles.RoundtripKind
			);
		}

		protected override object ResolveValueReferences(
			object valueToResolve,
			ResolveValueReferenceContext context,
			string parameterDisplayNameArg,
			List<string> warnings)
		{
			// Passing false makes a resolved result of an unexpected type come back unchanged
			// instead of throwing; DateTime results are normalised to UTC.
			return
				ConvertToInternal(
					ExchangeParameterValueReferenceResolver.Create(typeof(DateTime)).ResolveValueReferences(
						valueToResolve, 
						context, 
						parameterDisplayNameArg, 
						warnings
					), 
					false
				);
		}
		#endregion

		#region Public properties.
		public object Value
		{
			get
			{
				object v = ConvertFromInternal(GetValue());
				// When there is no stored value and no default, MinValue is returned instead of
				// null.
				if (v == null) return DateTime.MinValue;
				return v;
			}

			set
			{
				// Throws DirectoryComException for any value that is neither null, string nor
				// DateTime.
				object v = ConvertToInternal(value, true);
				SetValue(v);
			}
		}
		#endregion

		#region Public methods.
		public static object ConvertToInternal(object value, bool throwIfTypeIncorrect)
		{
			if (value == null) return null;
			// Strings are stored as given, with no parsing.
			if (value is string) return value;
			try
			{
				// The unboxing cast fails with InvalidCastException for any non-DateTime object,
				// which selects the catch branch.
				return ConvertToInternal((DateTime)value);
			}
			catch (InvalidCastException)
			{
				if (throwIfTypeIncorrect) 
					throw new DirectoryComException(
						string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorParameterMustBeTwoTypesTemplate, typeof(DateTime), typeof(string)), 
						E_ADS_BAD_PARAMETER
					);
				return value;
			}
		}

		public static DateTime ConvertToInternal(DateTime value)
		{
			// MinValue is returned unchanged so that it never goes through a time-zone conversion.
			if (value == DateTime.MinValue) return DateTime.MinValue;
			return value.ToUniversalTime();
		}

		public static object ConvertFromInternal(object value)
		{
			if (value == null) return null;
			if (value is string)
			{
				return value;
			}
			try
			{
				// Mirrors ConvertToInternal, but it never throws for an unexpected type.
				return ConvertFromInternal((DateTime)value);
			}
			catch (InvalidCastException)
			{
				return value;
			}
		}

		public static DateTime ConvertFromInternal(DateTime value)
		{
			if (value == DateTime.MinValue) return DateTime.MinValue;
			// Values stored as UTC come back in the machine's local zone.
			return value.ToLocalTime();
		}
		#endregion
	}
}
