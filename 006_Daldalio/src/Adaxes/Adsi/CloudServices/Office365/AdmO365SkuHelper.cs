/*
 * Reads and writes the attributes of an Office 365 SKU directory object. Fixed SKU data (ids, part
 * number, unit counts) lives in one XML-serialized attribute, and the service list lives in
 * another. Both are parsed again on every read rather than cached. Setters only call Put on the
 * ADSI interface, so nothing is committed here. ValidateServices builds an in-memory SKU with
 * candidate services and runs the dependency check without writing anything.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    internal static class AdmO365SkuHelper
    {
        #region Public Methods

        /// <summary>
        /// Returns null when no SKU info is stored; otherwise it formats SkuId with an empty format
        /// string and the invariant culture, so the text does not depend on the server locale.
        /// </summary>
        public static string GetSkuId(IAdmObject admObject)
        {
            AdmO365SkuInfoHolder skuInfo = GetSkuInfo(admObject);

            if (skuInfo == null)
                return null;

            return skuInfo.SkuId.ToString(string.Empty, CultureInfo.InvariantCulture);
        }

        public static string GetAccountSkuId(IAdmObject admObject)
        {
            AdmO365SkuInfoHolder skuInfo = GetSkuInfo(admObject);
            
            if (skuInfo == null)
                return null;

            return skuInfo.AccountSkuId;
        }

        public static string GetSkuPartNumber(IAdmObject admObject)
        {
            AdmO365SkuInfoHolder skuInfo = GetSkuInfo(admObject);

            if (skuInfo == null)
                return null;

            return skuInfo.SkuPartNumber;
        }

        /// <summary>
        /// Returns 0 both when no SKU info is stored and when the stored count is 0, so callers
        /// cannot tell these apart.
        /// </summary>
        public static int GetTotalUnits(IAdmObject admObject)
        {
            AdmO365SkuInfoHolder skuInfo = GetSkuInfo(admObject);

            if (skuInfo == null)
                return 0;

            return skuInfo.TotalUnits;
        }

        public static int GetConsumedUnits(IAdmObject admObject)
        {
            AdmO365SkuInfoHolder skuInfo = GetSkuInfo(admObject);

            if (skuInfo == null)
                return 0;

            return skuInfo.ConsumedUnits;
        }

        /// <summary>
        /// A null holder writes a null value; otherwise the holder is serialized to XML, the same
        /// form GetSkuInfo parses back.
        /// </summary>
        public static void SetSkuInfo(IAdmObject admObject, AdmO365SkuInfoHolder skuInfoHolder)
        {
            string propertyValue = null;

            if (skuInfoHolder != null)
                propertyValue = XmlSerializationHelper.SerializeObjectByXmlSerializer(skuInfoHolder);
            
            ((Interop.Adsi.IADs)admObject).Put(AdmPropertyNames.O365SkuInfo, propertyValue);
        }

        public static string GetCustomDisplayName(IAdmObject admObject)
        {
            return admObject.GetAttributeValue(AdmPropertyNames.DisplayName, (string)null);
        }

        public static void SetCustomDisplayName(IAdmObject admObject, string value)
        {
            // Empty text is stored as null so that an empty name and an unset name read back the
            // same.
            if (string.IsNullOrEmpty(value))
                value = null;

            ((Interop.Adsi.IADs)admObject).Put(AdmPropertyNames.DisplayName, value);
        }        

        /// <summary>
        /// Uses the part number, which is null when no SKU info is stored.
        /// </summary>
        public static string GetDefaultDisplayName(IAdmObject admObject)
        {
            return ServiceDisplayNameProvider.GetServicePlanDisplayName(GetSkuPartNumber(admObject));
        }

        public static bool GetEnabled(IAdmObject admObject)
        {
            // A SKU without an Enabled attribute counts as enabled.
            return admObject.GetAttributeValue(AdmPropertyNames.Enabled, true);
        }

        public static void SetEnabled(IAdmObject admObject, bool value)
        {
            ((Interop.Adsi.IADs)admObject).Put(AdmPropertyNames.Enabled, value);
        }

        public static Interop.Adsi.CloudServices.Office365.IAdmO365Service[] GetServices(IAdmObject admObject)
        {
            // Builds a new array typed by the public interface; the elements are the same
            // AdmO365Service instances.
            return Array.ConvertAll(
                GetServicesCore(admObject), 
                new Converter<AdmO365Service, Interop.Adsi.CloudServices.Office365.IAdmO365Service>(x => x)
            );
        }

        public static AdmO365Service[] GetServicesCore(IAdmObject admObject)
        {
            string propertyValue = admObject.GetAttributeValue(AdmPropertyNames.O365SkuServices, (string)null);
            // A missing attribute or a holder with no services both give an empty array, so
            // callers get an array rather than null in these cases.
            if (string.IsNullOrEmpty(propertyValue))
                return new AdmO365Service[0];

            AdmO365ServicesHolder holder = XmlSerializationHelper.DeserializeObjectByXmlSerializer<AdmO365ServicesHolder>(propertyValue);
            if (holder.Services == null)
                return new AdmO365Service[0];

            return holder.Services;        
        }

        public static void SetServices(IAdmObject admObject, Interop.Adsi.CloudServices.Office365.IAdmO365Service[] value)
        {
            if (admObject == null)
                throw new ArgumentNullException("admObject");
            if (value == null)
                throw new ArgumentNullException("value");

            var services = new System.Collections.Generic.List<AdmO365Service>(value.Length);
            // Null entries and entries with no ServiceName are dropped; for example, [A, null, a
            // service named ""] stores only A. Each kept entry is copied into a new
            // AdmO365Service.
            foreach (Interop.Adsi.CloudServices.Office365.IAdmO365Service serviceInterface in value)
            {
                if (serviceInterface != null && !string.IsNullOrEmpty(serviceInterface.ServiceName))
                    services.Add(new AdmO365Service(serviceInterface));
            }

            SetServices(admObject, services);
        }

        public static void SetServices(IAdmObject admObject, System.Collections.Generic.ICollection<AdmO365Service> value)
        {
            if (admObject == null)
                throw new ArgumentNullException("admObject");
            if (value == null)
                throw new ArgumentNullException("value");

            // The collection is copied into an array because the holder's Services member is an
            // array.
            var services = new AdmO365Service[value.Count];
            value.CopyTo(services, 0);
            string propertyValue = XmlSerializationHelper.SerializeObjectByXmlSerializer(new AdmO365ServicesHolder() { Services = services });

            ((Interop.Adsi.IADs)admObject).Put(AdmPropertyNames.O365SkuServices, propertyValue);
        }

        public static bool ValidateServices(IAdmObject admObject, Interop.Adsi.CloudServices.Office365.IAdmO365Service[] servicesArg, out string warningArg)
        {
            if (admObject == null)
                throw new ArgumentNullException("admObject");
            if (servicesArg == null)
                throw new ArgumentNullException("servicesArg");

            // Every field but the services comes from the current object, so the check sees this
            // SKU with only its service list replaced. Unlike SetServices, the candidate entries
            // are converted without filtering.
            O365Sku sku = new O365Sku(admObject);
            O365Sku newSku = new O365Sku(
                sku.SkuId, sku.AccountSkuId, sku.SkuPartNumber, sku.TotalUnits, sku.ConsumedUnits,
                sku.CustomDisplayName, sku.Enabled,
                Array.ConvertAll(
                    servicesArg,
                    new Converter<Interop.Adsi.CloudServices.Office365.IAdmO365Service, AdmO365Service>(AdmO365Service.ToAdmService)
                )
            );


            string warning;
            // On failure the checker's warning is passed out and false is returned; on success the
            // warning is null.
            if (!O365ServiceDependencyChecker.CanLicenseWithSkuBeAssigned(newSku, out warning))
            {
                warningArg = warning;
                return false;
            }

            warningArg = null;
            return true;
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Returns null for a missing or empty attribute; each call parses the XML anew.
        /// </summary>
        public static AdmO365SkuInfoHolder GetSkuInfo(IAdmObject admObject)
        {
            string propertyValue = admObject.GetAttributeValue(AdmPropertyNames.O365SkuInfo, (string)null);
            if (string.IsNullOrEmpty(propertyValue))
                return null;

            return XmlSerializationHelper.DeserializeObjectByXmlSerializer<AdmO365SkuInfoHolder>(propertyValue);
        }

        #endregion
    }
}
