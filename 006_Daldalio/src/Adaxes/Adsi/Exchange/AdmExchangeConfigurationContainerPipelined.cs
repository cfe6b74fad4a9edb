/*
 * Pipelined counterpart of AdmExchangeConfigurationContainer, built around a non-pipelined
 * instance and exposed to COM. Its organization lookup passes this object to the helper, so the
 * helper's search and the binding of its results use this object's Pipelined flag.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Utils;

    [ComVisible(true)]
    public class AdmExchangeConfigurationContainerPipelined : AdmContainerPipelined, IAdmExchangeConfigurationContainer
    {
        public AdmExchangeConfigurationContainerPipelined(AdmExchangeConfigurationContainer nonPipelinedObject)
            : base(nonPipelinedObject)
        {
        }
        public IAdmObjects GetExchangeOrganizations()
        {
            return AdmExchangeHelper.GetExchangeOrganizations(this);
        }
    }
}
