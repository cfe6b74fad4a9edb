/*
 * Exposes the proxyAddresses property as a parameter that holds a collection of proxy address
 * modifications. Callers read and write it through Value. Both directions of Value go through
 * Clone, so callers work with the Clone result rather than with the object kept by GetValue and
 * SetValue. The copy handed out has ValidationEnabled on, while the stored copy has it off.
 * ValueInternal gives typed access to the stored collection without cloning.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [System.Serializable]
    internal class ExchangeProxyAddressesParameter :
    ExchangeProxyAddressesParameterBase<AdmExchangeProxyAddress>
    {
        public ExchangeProxyAddressesParameter() : base("proxyAddresses")
        {
        }
        protected override MultiValuedParameterModificationCollection<
        AdmExchangeProxyAddress> CreateEmptyCollection()
        {
            return new AdmExchangeProxyAddressModificationCollection();
        }
        public IAdmExchangeProxyAddressModificationCollection Value
        {
            get
            {
                AdmExchangeProxyAddressModificationCollection result;
                AdmExchangeProxyAddressModificationCollection valueInternal
                    = ValueInternal;
                // When nothing is stored, the getter still returns an empty collection in override
                // mode, so this getter never returns null.
                if (valueInternal == null)
                {
                    result = new AdmExchangeProxyAddressModificationCollection();
                    result.OverrideOldValues = true;
                }
                else
                {
                    result = (AdmExchangeProxyAddressModificationCollection)
                        valueInternal.Clone();
                }
                result.ValidationEnabled = true;
                return result;
            }
            set
            {
                if (value == null)
                {
                    ValueInternal = null;
                    return;
                }
                // Only the concrete collection type is accepted; any other implementation of the
                // interface throws InvalidCastException at this cast.
                AdmExchangeProxyAddressModificationCollection val
                    = (AdmExchangeProxyAddressModificationCollection)
                        ((AdmExchangeProxyAddressModificationCollection)value).Clone();
                val.ValidationEnabled = false;
                ValueInternal = val;
            }
        }
        public AdmExchangeProxyAddressModificationCollection ValueInternal
        {
            get
            {
                return (AdmExchangeProxyAddressModificationCollection)GetValue();
            }
            set
            {
                SetValue(value);
            }
        }
    }
}
