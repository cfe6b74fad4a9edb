namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System;
	using System.Collections.Generic;

	using Daldalio.Adaxes.Interop.Adsi.Exchange;
	using Daldalio.Adaxes.Utils.ValueReferences;

	/// <summary>
	/// The external e-mail address of a mail contact or mail user (targetAddress), kept as a proxy
	/// address; the directory holds its string form, such as "SMTP:john@example.com".
	/// </summary>
	[Serializable]
	internal class ExternalAddressParameter : SingleValueExchangeParameter
	{
		public ExternalAddressParameter()
			: base("targetAddress")
		{
		}

		protected override string SerializeDefaultValue(object defaultValueToSerialize)
		{
			return defaultValueToSerialize?.ToString();
		}

		protected override object DeserializeDefaultValue(string serializedDefaultValue)
		{
			return serializedDefaultValue == null ? null : AdmExchangeProxyAddress.Parse(serializedDefaultValue);
		}

		protected override object ConvertToPropertyListValue(object value, PropertyListSerializationContext context)
		{
			return value.ToString();
		}

		protected override object ConvertFromPropertyListValue(object propertyListValue, PropertyListSerializationContext context)
		{
			return AdmExchangeProxyAddress.Parse((string)propertyListValue);
		}

		protected override object ResolveValueReferences(
			object valueToResolve,
			ResolveValueReferenceContext context,
			string parameterDisplayNameArg,
			List<string> warnings)
		{
			return ExchangeParameterValueReferenceResolver.Create(typeof(AdmExchangeProxyAddress))
				.ResolveValueReferences(valueToResolve, context, parameterDisplayNameArg, warnings);
		}

		/// <summary>
		/// A copy of the stored address, or null when none is set.
		/// </summary>
		public IAdmExchangeProxyAddress Value
		{
			get
			{
				AdmExchangeProxyAddress value = this.ValueInternal;
				return value == null ? null : (AdmExchangeProxyAddress)((ICloneable)value).Clone();
			}
			set
			{
				this.ValueInternal = value == null ? null : AdmExchangeProxyAddress.Parse(value.ToString());
			}
		}

		public AdmExchangeProxyAddress ValueInternal
		{
			get
			{
				return (AdmExchangeProxyAddress)this.GetValue();
			}
			set
			{
				this.SetValue(value);
			}
		}
	}
}
