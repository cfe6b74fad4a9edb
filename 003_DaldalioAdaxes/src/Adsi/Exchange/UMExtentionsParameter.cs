namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System;

	using Daldalio.Adaxes.Interop.Adsi.Exchange;

	/// <summary>
	/// A parameter that represents a modification collection of Unified Messaging proxy addresses.
	/// </summary>
	[Serializable]
	internal class UMExtentionsParameter : ExchangeProxyAddressesParameterBase<AdmExchangeUMProxyAddress>
	{
		public UMExtentionsParameter()
			: base("adm-MsExchUMExtentions")
		{
		}

		protected override MultiValuedParameterModificationCollection<AdmExchangeUMProxyAddress> CreateEmptyCollection()
		{
			return new AdmExchangeUMProxyAddressModificationCollection();
		}

		/// <summary>
		/// Gets or sets the list of Unified Messaging proxy addresses.
		/// </summary>
		public IAdmExchangeUMProxyAddressModificationCollection Value
		{
			// Returns a copy, so edits on the result are not stored until it is assigned back.
			get
			{
				AdmExchangeUMProxyAddressModificationCollection result;
				var value = this.ValueInternal;
				if (value == null)
				{
					result = new AdmExchangeUMProxyAddressModificationCollection();
					// With no stored value, the empty collection is marked to replace old values,
					// so assigning it back clears all existing addresses.
					result.OverrideOldValues = true;
				}
				else
				{
					result = (AdmExchangeUMProxyAddressModificationCollection)value.Clone();
				}

				return result;
			}
			set
			{
				if (value == null)
				{
					this.ValueInternal = null;
					return;
				}

				// The caller's object must be the concrete Adm collection type, or the cast
				// throws. A clone is stored so later edits by the caller are not picked up.
				var clone = (AdmExchangeUMProxyAddressModificationCollection)((AdmExchangeUMProxyAddressModificationCollection)value).Clone();
				this.ValueInternal = clone;
			}
		}

		/// <summary>
		/// Gets or sets the list of Unified Messaging proxy addresses.
		/// </summary>
		public AdmExchangeUMProxyAddressModificationCollection ValueInternal
		{
			get
			{
				return (AdmExchangeUMProxyAddressModificationCollection)this.GetValue();
			}
			set
			{
				this.SetValue(value);
			}
		}
	}
}
