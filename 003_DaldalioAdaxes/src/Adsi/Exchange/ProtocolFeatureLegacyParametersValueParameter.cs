namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System;
	using System.Collections.Generic;
	
	using Daldalio.Adaxes.Interop.Adsi.Exchange;
	using Daldalio.Adaxes.Utils.ValueReferences;

	/// <summary>
	/// A parameter representing an object that is a value for another parameter.
	/// </summary>
	[Serializable]
	internal class ProtocolFeatureLegacyParametersValueParameter : XmlSerializableExchangeParameter
	{
		public ProtocolFeatureLegacyParametersValueParameter(string directoryPropertyName)
			: base(directoryPropertyName)
		{
		}

		protected override object ResolveValueReferences(
			object valueToResolve,
			ResolveValueReferenceContext context,
			string parameterDisplayNameArg,
			List<string> warnings)
		{
			return valueToResolve;
		}

		/// <summary>
		/// Gets or sets ADM_EXCHANGE_MAILBOXPROTOCOLFEATURELEGACYPARAMS data associated with selected
		/// Exchange object.
		/// </summary>
		public IAdmExchangeMailboxProtocolFeatureLegacyParameters Value
		{
			get
			{
				// Returns a clone so callers cannot mutate the stored value; when nothing is
				// stored, this is a clone of a fresh empty instance, never null.
				return (IAdmExchangeMailboxProtocolFeatureLegacyParameters)this.ValueInternal.Clone();
			}
			set
			{
				if (value == null)
				{
					this.ValueInternal = null;
					return;
				}

				// Stores a copy, so later changes to the caller's object do not leak into this
				// parameter. The cast fails if the clone is not the concrete Adm type.
				this.ValueInternal = (AdmExchangeMailboxProtocolFeatureLegacyParameters)((ICloneable)value).Clone();
			}
		}

		/// <summary>
		/// Gets or sets ADM_EXCHANGE_MAILBOXPROTOCOLFEATURELEGACYPARAMS data associated with selected
		/// Exchange object.
		/// </summary>
		public AdmExchangeMailboxProtocolFeatureLegacyParameters ValueInternal
		{
			get
			{
				// Never returns null: an unset parameter yields a new empty instance, created anew
				// on every read.
				var value = (AdmExchangeMailboxProtocolFeatureLegacyParameters)this.GetValue();
				if (value == null)
				{
					value = this.CreateEmptyValue();
				}

				return value;
			}
			set
			{
				this.SetValue(value);
			}
		}

		/// <summary>
		/// Override to supply a different empty value; the base returns a default-constructed
		/// instance.
		/// </summary>
		protected virtual AdmExchangeMailboxProtocolFeatureLegacyParameters CreateEmptyValue()
		{
			return new AdmExchangeMailboxProtocolFeatureLegacyParameters();
		}
	}
}
