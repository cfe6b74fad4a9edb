/*
 * Represents an Office 365 SKU directory object. All of its properties are read from and written
 * to the object's own attributes through AdmO365SkuHelper, so the class keeps no SKU state of its
 * own. Setters only stage values on the object. The overridden ModifyObject and DeleteEntry reset
 * the shared tenant cache after the base write or delete finishes.
 */
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    public class AdmO365Sku : AdmContainer, IAdmO365Sku
    {
        #region Private Static Objects

        /// <summary>
        /// Shared by every instance; it pairs the pipelined type built in CreatePipelinedObject
        /// with the public interface.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo = 
            new AdmObjectTypeInfo(typeof (AdmO365SkuPipelined), typeof (IAdmO365Sku));

        #endregion

        #region Constructors

        public AdmO365Sku()
        {}

        public AdmO365Sku(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {}

        #endregion

        #region IAdmO365Sku Members

        /// <summary>
        /// Each getter here parses the stored SKU info attribute again on every read, and returns
        /// null or 0 when no SKU info is stored.
        /// </summary>
        public string SkuId
        {
            get { return AdmO365SkuHelper.GetSkuId(this); } 
        }

        public string AccountSkuId
        {
            get { return AdmO365SkuHelper.GetAccountSkuId(this); } 
        }

        public string SkuPartNumber
        {
            get { return AdmO365SkuHelper.GetSkuPartNumber(this); }
        }

        public int TotalUnits
        {
            get { return AdmO365SkuHelper.GetTotalUnits(this); }
        }

        public int ConsumedUnits
        {
            get { return AdmO365SkuHelper.GetConsumedUnits(this); } 
        }

        public string CustomDisplayName
        {
            get { return AdmO365SkuHelper.GetCustomDisplayName(this); }
            // Stages the value only; an empty string is stored as null by the helper.
            set { AdmO365SkuHelper.SetCustomDisplayName(this, value); }
        }

        public string DefaultDisplayName
        {
            get { return AdmO365SkuHelper.GetDefaultDisplayName(this); }
        }

        public bool Enabled
        {
            get { return AdmO365SkuHelper.GetEnabled(this); }
            set { AdmO365SkuHelper.SetEnabled(this, value); }
        }

        public IAdmO365Service[] Services
        {
            get { return AdmO365SkuHelper.GetServices(this); }
            // Writing drops null entries and entries without a service name before the list is
            // stored.
            set { AdmO365SkuHelper.SetServices(this, value); }
        }

        public bool ValidateServices(IAdmO365Service[] servicesArg, out string warningArg)
        {
            return AdmO365SkuHelper.ValidateServices(this, servicesArg, out warningArg);
        }

        #endregion

        #region AdmObject Members

        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmO365SkuPipelined(this);
        }

        protected override void DeleteEntry(bool deleteSubtree)
        {
            base.DeleteEntry(deleteSubtree);

            // Runs after the base delete, so the cache is reset only once the entry is gone.
            // Reading Instance can also create the tenant manager if it does not exist yet.
            O365TenantManager.Instance.Cache.Reset();
        }

        protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
        {
            base.ModifyObject(writePropertiesContext);

            // Same reset after a successful write; if the base call throws, the cache is left as
            // it was.
            O365TenantManager.Instance.Cache.Reset();
        }

        #endregion
    }
}
