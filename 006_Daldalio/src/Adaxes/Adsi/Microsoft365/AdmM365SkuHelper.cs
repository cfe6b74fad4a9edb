/*
 * Reads and writes the licence (SKU) data kept on a directory object through its attributes. The
 * SKU figures live as one XML string in "adm-O365SkuInfo", and the service plans live as another
 * XML string in "adm-O365SkuServices" wrapped in AdmM365ServicesHolder. The display name and the
 * enabled flag are plain attributes. Every getter re-reads and deserializes its attribute on each
 * call and caches nothing. Every setter only hands the new value to IAdmObject.Put.
 */
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    internal static class AdmM365SkuHelper
    {
        private const string AttrNameSkuInfo = "adm-O365SkuInfo";
        private const string AttrNameServices = "adm-O365SkuServices";

        /// <summary>
        /// The empty format string is the same as "D", so the GUID comes back as 32 hex digits in
        /// hyphenated groups, such as "00000000-0000-0000-0000-000000000000". The result is null
        /// when no SKU info is stored.
        /// </summary>
        public static string GetSkuId(IAdmObject admObject)
        {
            AdmM365SkuInfoHolder skuInfo = GetSkuInfo(admObject);
            if (skuInfo == null)
            {
                return null;
            }
            return skuInfo.SkuId.ToString("", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gives null when the attribute is missing or empty, and also when the stored XML lacks
        /// this value.
        /// </summary>
        public static string GetAccountSkuId(IAdmObject admObject)
        {
            AdmM365SkuInfoHolder skuInfo = GetSkuInfo(admObject);
            if (skuInfo == null)
            {
                return null;
            }
            return skuInfo.AccountSkuId;
        }

        public static string GetSkuPartNumber(IAdmObject admObject)
        {
            AdmM365SkuInfoHolder skuInfo = GetSkuInfo(admObject);
            if (skuInfo == null)
            {
                return null;
            }
            return skuInfo.SkuPartNumber;
        }
        /// <summary>
        /// Gives 0 rather than failing when no SKU info is stored, so a missing attribute looks the
        /// same as a SKU with zero units. GetConsumedUnits follows the same rule.
        /// </summary>
        public static int GetTotalUnits(IAdmObject admObject)
        {
            AdmM365SkuInfoHolder skuInfo = GetSkuInfo(admObject);
            if (skuInfo == null)
            {
                return 0;
            }
            return skuInfo.TotalUnits;
        }
        public static int GetConsumedUnits(IAdmObject admObject)
        {
            AdmM365SkuInfoHolder skuInfo = GetSkuInfo(admObject);
            if (skuInfo == null)
            {
                return 0;
            }
            return skuInfo.ConsumedUnits;
        }
        /// <summary>
        /// A null holder passes null to Put instead of serialized XML. Any other holder replaces
        /// the whole stored XML, so every field must be filled in, not only the changed ones.
        /// </summary>
        public static void SetSkuInfo(IAdmObject admObject, AdmM365SkuInfoHolder skuInfoHolder)
        {
            string skuInfo = null;
            if (skuInfoHolder != null)
            {
                skuInfo = XmlSerializationHelper.SerializeObjectByXmlSerializer(skuInfoHolder, false, false);
            }

            admObject.Put(
                AttrNameSkuInfo,
                skuInfo);

        }
        public static string GetCustomDisplayName(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<string>(admObject, "displayName", null);
        }

        /// <summary>
        /// Empty strings are turned into null so that "" and null are stored the same way.
        /// </summary>
        public static void SetCustomDisplayName(IAdmObject admObject, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = null;
            }
            admObject.Put("displayName", value);
        }
        /// <summary>
        /// The name is looked up from the SKU part number. When no SKU info exists, null is what
        /// gets passed to the provider.
        /// </summary>
        public static string GetDefaultDisplayName(IAdmObject admObject)
        {
            return ServiceDisplayNameProvider.GetServicePlanDisplayName(GetSkuPartNumber(admObject));
        }
        /// <summary>
        /// Defaults to true when "adm-Enabled" is absent, so a SKU counts as enabled until it is
        /// set otherwise.
        /// </summary>
        public static bool GetEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-Enabled", true);
        }
        public static void SetEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put(
                "adm-Enabled",
                value);
        }
        /// <summary>
        /// Sorting works on the array that was just deserialized, so the stored XML keeps its own
        /// order. ConvertAll then builds a new array whose element type is the interface, instead
        /// of returning the AdmM365Service[] itself.
        /// </summary>
        public static IAdmM365Service[] GetServices(IAdmObject admObject)
        {
            AdmM365Service[] services = GetServicesCore(admObject);

            Array.Sort<AdmM365Service>(services, AdmM365ServiceComparer.Instance);

            return Array.ConvertAll<AdmM365Service, IAdmM365Service>(
                services, delegate (AdmM365Service x) { return x; });
        }
        /// <summary>
        /// Never returns null: a missing or empty attribute, or XML whose Services element is null,
        /// gives an empty array. Unlike GetServices, the order is left as stored.
        /// </summary>
        public static AdmM365Service[] GetServicesCore(IAdmObject admObject)
        {
            string servicesXmlStr = AdsiHelper.GetAttributeValue<string>(admObject, AttrNameServices, null);
            if (string.IsNullOrEmpty(servicesXmlStr))
            {
                return Array.Empty<AdmM365Service>();
            }

            var servicesXml = XmlSerializationHelper.DeserializeObjectByXmlSerializer<AdmM365ServicesHolder>(servicesXmlStr);

            if (servicesXml.Services == null)
            {
                return Array.Empty<AdmM365Service>();
            }

            return servicesXml.Services;
        }
        /// <summary>
        /// Leaves out null entries and entries whose ServiceName is null or empty. For example, an
        /// input of three entries where one is null and one has "" as its name stores only one
        /// service. The cast to object makes the null test a reference comparison.
        /// </summary>
        public static void SetServices(IAdmObject admObject, IAdmM365Service[] value)
        {
            if (admObject == null)
            {
                throw new ArgumentNullException(nameof(admObject));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var services = new List<AdmM365Service>(value.Length);
            foreach (IAdmM365Service service in value)
            {
                if ((object)service != null && !string.IsNullOrEmpty(service.ServiceName))
                {
                    services.Add(new AdmM365Service(service));
                }
            }
            SetServices(admObject, services);
        }
        /// <summary>
        /// The holder needs an array, so the collection is copied into one. An empty collection
        /// still writes XML, holding an empty service list.
        /// </summary>
        public static void SetServices(IAdmObject admObject, ICollection<AdmM365Service> value)
        {
            if (admObject == null)
            {
                throw new ArgumentNullException(nameof(admObject));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var servicesArray = new AdmM365Service[value.Count];
            value.CopyTo(servicesArray, 0);

            string serviceXmlStr = XmlSerializationHelper.SerializeObjectByXmlSerializer(new AdmM365ServicesHolder { Services = servicesArray }, false, false);

            admObject.Put(
                AttrNameServices,
                serviceXmlStr);
        }
        /// <summary>
        /// Builds an M365Sku from the stored data, then a second one that keeps its id, units, name
        /// and enabled flag but uses the proposed services. Only the second one goes to the
        /// dependency checker. Nothing is written, and on success warningArg is null.
        /// </summary>
        public static bool ValidateServices(IAdmObject admObject, IAdmM365Service[] servicesArg, out string warningArg)
        {
            if (admObject == null)
            {
                throw new ArgumentNullException(nameof(admObject));
            }
            if (servicesArg == null)
            {
                throw new ArgumentNullException(nameof(servicesArg));
            }

            var sku = new M365Sku(admObject);

            if (!M365ServiceDependencyChecker.CanLicenseWithSkuBeAssigned(new M365Sku(sku.SkuId, sku.AccountSkuId, sku.SkuPartNumber, sku.TotalUnits, sku.ConsumedUnits, sku.CustomDisplayName, sku.Enabled,
                Array.ConvertAll(servicesArg, (x) => AdmM365Service.ToAdmService(x))), out string warning))
            {
                warningArg = warning;
                return false;
            }
            warningArg = null;

            return true;
        }
        /// <summary>
        /// Returns null when the attribute is absent or empty; otherwise it deserializes a new
        /// holder on every call.
        /// </summary>
        public static AdmM365SkuInfoHolder GetSkuInfo(IAdmObject admObject)
        {
            string skuInfoXml = AdsiHelper.GetAttributeValue<string>(admObject, AttrNameSkuInfo, null);
            if (string.IsNullOrEmpty(skuInfoXml))
            {
                return null;
            }
            return XmlSerializationHelper.DeserializeObjectByXmlSerializer<AdmM365SkuInfoHolder>(skuInfoXml);
        }
    }
}
