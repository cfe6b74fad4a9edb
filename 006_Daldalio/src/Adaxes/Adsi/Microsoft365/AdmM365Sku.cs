/*
 * Directory object for one Microsoft 365 SKU. Each property reads or writes through
 * AdmM365SkuHelper, so identifiers, unit counts, display names, the enabled flag and the service
 * list come from that helper rather than from fields here. After the entry is modified or deleted,
 * the M365TenantManager cache is reset so that tenant data read through it is rebuilt rather than
 * reused.
 */
namespace Daldalio.Adaxes.Adsi.Microsoft365
{
   using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
   using Daldalio.Adaxes.Interop.Adsi;
   using Daldalio.Adaxes.Utils;
   using Daldalio.Adaxes.Adsi.CloudServices;
   using Daldalio.Adaxes.Adsi.Metadata;
   using Daldalio.Adaxes.Adsi.Search;
   using Daldalio.Adaxes.Adsi.Utils;

   [DirectoryObjectType("adm-O365Sku")]
   public class AdmM365Sku : AdmContainer, IAdmM365Sku
   {
      public AdmM365Sku()
      {
      }

      public AdmM365Sku(AdmObjectInfo objectInfo, AdmSearchResult entry)
         : base(objectInfo, entry)
      {
      }

      public string SkuId
      {
         get
         {
            return AdmM365SkuHelper.GetSkuId(this);
         }
      }

      public string AccountSkuId
      {
         get
         {
            return AdmM365SkuHelper.GetAccountSkuId(this);
         }
      }

      public string SkuPartNumber
      {
         get
         {
            return AdmM365SkuHelper.GetSkuPartNumber(this);
         }
      }

      public int TotalUnits
      {
         get
         {
            return AdmM365SkuHelper.GetTotalUnits(this);
         }
      }

      public int ConsumedUnits
      {
         get
         {
            return AdmM365SkuHelper.GetConsumedUnits(this);
         }
      }

      /// <summary>
      /// The setter writes through the helper; DefaultDisplayName, by contrast, has no setter.
      /// </summary>
      public string CustomDisplayName
      {
         get
         {
            return AdmM365SkuHelper.GetCustomDisplayName(this);
         }
         set
         {
            AdmM365SkuHelper.SetCustomDisplayName(this, value);
         }
      }

      public string DefaultDisplayName
      {
         get
         {
            return AdmM365SkuHelper.GetDefaultDisplayName(this);
         }
      }

      public bool Enabled
      {
         get
         {
            return AdmM365SkuHelper.GetEnabled(this);
         }
         set
         {
            AdmM365SkuHelper.SetEnabled(this, value);
         }
      }

      public IAdmM365Service[] Services
      {
         get
         {
            return AdmM365SkuHelper.GetServices(this);
         }
         set
         {
            AdmM365SkuHelper.SetServices(this, value);
         }
      }

      /// <summary>
      /// Validation goes through the same helper that backs the Services property, and any warning
      /// text comes back in warningArg.
      /// </summary>
      public bool ValidateServices(IAdmM365Service[] servicesArg, out string warningArg)
      {
         return AdmM365SkuHelper.ValidateServices(this, servicesArg, out warningArg);
      }

      public override AdmObjectTypeInfo ObjectTypeInfo
      {
         get { return objectTypeInfo; }
      }

      protected override AdmObjectPipelined CreatePipelinedObject()
      {
         return new AdmM365SkuPipelined(this);
      }

      /// <summary>
      /// The cache is reset only after the base delete returns; if the delete throws, the cache is
      /// left as it was.
      /// </summary>
      protected override void DeleteEntry(bool deleteSubtree)
      {
         base.DeleteEntry(deleteSubtree);

         M365TenantManager.Instance.Cache.Reset();
      }

      /// <summary>
      /// This follows the same order as deletion: the write must succeed before the cache is reset,
      /// so a failed modify keeps the cached tenant data.
      /// </summary>
      protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
      {
         base.ModifyObject(writePropertiesContext);

         M365TenantManager.Instance.Cache.Reset();
      }

      /// <summary>
      /// Pairs AdmM365SkuPipelined, the type CreatePipelinedObject builds, with IAdmM365Sku.
      /// </summary>
      private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmM365SkuPipelined), typeof(IAdmM365Sku));
   }
}
