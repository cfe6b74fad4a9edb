/*
 * Holds the Unified Messaging PIN reset settings for adm-MsExchUMResetPinParams. Value hands out
 * and takes in copies made with the AdmExchangeUMResetPinParams copy constructor. ValueInternal
 * reads and writes the stored object directly. Resolving value references rewrites only Pin, in
 * place on the object passed in.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System;
	using System.Collections.Generic;
	
	using Daldalio.Adaxes.Adsi.Resources;
	using Daldalio.Adaxes.Interop.Adsi.Exchange;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Utils.ValueReferences;

	/// <summary>
	/// A parameter representing an object that is a value for another parameter.
	/// </summary>
	[Serializable]
	internal class UMResetPinParamsValueParameter : XmlSerializableExchangeParameter
	{
		public UMResetPinParamsValueParameter()
			: base("adm-MsExchUMResetPinParams")
		{
		}

		protected override object ResolveValueReferences(
			object valueToResolve,
			ResolveValueReferenceContext context,
			string parameterDisplayNameArg,
			List<string> warnings)
		{
			if (valueToResolve == null)
			{
				return null;
			}

			var value = (AdmExchangeUMResetPinParams)valueToResolve;

			// A null or empty Pin is left as is. Otherwise its references are resolved as a
			// string, and any warnings are labeled with the UM PIN parameter name.
			if (!string.IsNullOrEmpty(value.Pin))
			{
				var valueReferenceResolver = ExchangeParameterValueReferenceResolver.Create(typeof(string));
				value.Pin = (string)valueReferenceResolver.ResolveValueReferences(
					value.Pin, context, ExchangeParameterNames.ExchangeUnifiedMessagingPin, warnings);
			}

			return value;
		}

		/// <summary>
		/// Gets or sets ADM_EXCHANGE_UMRESETPINPARAMS data associated with selected Exchange object.
		/// </summary>
		public IAdmExchangeUMResetPinParams Value
		{
			get
			{
				var value = this.ValueInternal;
				if (value == null)
				{
					return new AdmExchangeUMResetPinParams();
				}

				return new AdmExchangeUMResetPinParams(value);
			}
			set
			{
				// The getter returns a fresh empty object when nothing is stored, but assigning
				// null is refused.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				this.ValueInternal = new AdmExchangeUMResetPinParams(value);
			}
		}

		/// <summary>
		/// Gets or sets ADM_EXCHANGE_UMRESETPINPARAMS data associated with selected Exchange object.
		/// </summary>
		public AdmExchangeUMResetPinParams ValueInternal
		{
			get
			{
				return (AdmExchangeUMResetPinParams)this.GetValue();
			}
			set
			{
				// Storing a value must not leave modification switched on if it was off before.
				// The finally block switches it back off even when SetValue throws.
				var wasEnabled = this.ModificationEnabled;
				try
				{
					this.SetValue(value);
				}
				finally
				{
					if (!wasEnabled)
					{
						this.ModificationEnabled = false;
					}
				}
			}
		}
	}
}
