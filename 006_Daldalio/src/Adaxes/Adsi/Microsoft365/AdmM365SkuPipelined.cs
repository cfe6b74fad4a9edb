/*
 * COM-visible pipelined form of a SKU object that implements IAdmM365Sku. Every member hands off
 * to AdmM365SkuHelper and passes this wrapper as the IAdmObject, so attribute reads and Put calls
 * go through the wrapper's own members inherited from AdmContainerPipelined.
 */
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    [ComVisible(true)]
    public class AdmM365SkuPipelined : AdmContainerPipelined, IAdmM365Sku
    {
        public AdmM365SkuPipelined(AdmM365Sku nonPipelinedObject)
            : base(nonPipelinedObject)
        {
        }

        /// <summary>
        /// The GUID in "D" format, or null when no SKU info is stored.
        /// </summary>
        public string SkuId
        {
            get { return AdmM365SkuHelper.GetSkuId(this); }
        }

        public string AccountSkuId
        {
            get { return AdmM365SkuHelper.GetAccountSkuId(this); }
        }

        public string SkuPartNumber
        {
            get { return AdmM365SkuHelper.GetSkuPartNumber(this); }
        }
        /// <summary>
        /// TotalUnits and ConsumedUnits read 0 when no SKU info is stored.
        /// </summary>
        public int TotalUnits
        {
            get { return AdmM365SkuHelper.GetTotalUnits(this); }
        }
        public int ConsumedUnits
        {
            get { return AdmM365SkuHelper.GetConsumedUnits(this); }
        }
        public string CustomDisplayName
        {
            get { return AdmM365SkuHelper.GetCustomDisplayName(this); }
            set { AdmM365SkuHelper.SetCustomDisplayName(this, value); }
        }
        public string DefaultDisplayName
        {
            get { return AdmM365SkuHelper.GetDefaultDisplayName(this); }
        }
        public bool Enabled
        {
            get { return AdmM365SkuHelper.GetEnabled(this); }
            set { AdmM365SkuHelper.SetEnabled(this, value); }
        }
        /// <summary>
        /// Each get returns a newly sorted array. A set drops null entries and entries with no
        /// service name before storing.
        /// </summary>
        public IAdmM365Service[] Services
        {
            get { return AdmM365SkuHelper.GetServices(this); }
            set { AdmM365SkuHelper.SetServices(this, value); }
        }
        /// <summary>
        /// Checks the proposed services against the dependency rules without storing them;
        /// warningArg holds the reason when false is returned.
        /// </summary>
        public bool ValidateServices(IAdmM365Service[] servicesArg, out string warningArg)
        {
            return AdmM365SkuHelper.ValidateServices(this, servicesArg, out warningArg);
        }
    }

}
