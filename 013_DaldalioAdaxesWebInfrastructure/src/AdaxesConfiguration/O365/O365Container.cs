/*
 * Reads Office 365 tenant and licence data from the Adaxes container COM object and turns it into
 * O365SkuInfo records. The tenant checks forward to the adaptee and pass any exception through
 * AdsiConvert.NormalizeException. GetSkus picks its source by probing for IAdmO365Container2. When
 * that interface answers a ping, it reads registered licences with their service assignments;
 * otherwise it falls back to the older registered SKU list without services. Both paths filter
 * through one shared set of requested part numbers, and whatever numbers are left over are
 * appended as unavailable entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.O365;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using AdmO365 = Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.O365
{
    /// <summary>
    /// Represents the Office365 container.
    /// </summary>
    [ServiceRegistrationAttribute(typeof(IO365Container))]
    public class O365Container : DirectoryObject<AdmO365.IAdmO365Container>, IO365Container
    {
        
        /// <summary>
        /// Creates an instance of <see cref="O365Container"/>.
        /// </summary>
        /// <param name="adaptee">The adaptee instance.</param>
        /// <param name="context">Common context parameters for all <see cref="IAdmTopAdapter"/> instances.</param>
        public O365Container(Interop.Adsi.IAdmTop adaptee, AdmTopAdapterContext context) : base(adaptee, context)
        {
        }

        /// <inheritdoc />
        public bool HasTenants()
        {
            try
            {
                return Adaptee.HasTenants();
            }
            catch (Exception ex)
            {
                // All exceptions here, not only COM ones, are converted before being rethrown.
                throw Context.AdsiConvert.NormalizeException(ex);
            }            
        }

        /// <inheritdoc />
        public bool HasTenantsWithExchange()
        {
            try
            {
                return Adaptee.HasTenantsWithExchange();
            }
            catch (Exception ex)
            {
                throw Context.AdsiConvert.NormalizeException(ex);
            }            
        }

        /// <inheritdoc />
        public O365SkuInfo[] GetSkus(String[] partNumbers = null)
        {
            // A null argument becomes an empty set, which lets every SKU through and adds no
            // unavailable entries; duplicate part numbers collapse into one.
            HashSet<String> skuPartNumbers = partNumbers == null ? new HashSet<String>() : new HashSet<String>(partNumbers);

            try
            {
                var adaptee = AdapteeAsTop;
                var adapteeV = adaptee as AdmO365.IAdmO365Container;

                // Returns null, not an empty array, when the adaptee is not an IAdmO365Container.
                if (adapteeV == null)
                {
                    return null;
                }

                var adapteeV2 = adaptee as AdmO365.IAdmO365Container2;

                Boolean licensesExist = false;
                if (adapteeV2 != null)
                {
                    // Any failure of the ping is swallowed and simply leaves licensesExist false,
                    // which selects the older SKU path.
                    try
                    {
                        adapteeV2.PingIAdmO365Container2();
                        licensesExist = true;
                    }
                    catch (System.Exception) { }
                }

                List<O365SkuInfo> result;
                // Get the SKU info in 2 different ways depending on the version of Adaxes the service is
                if (licensesExist)
                {
                    result = CreateO365Skus(adapteeV2.GetAllRegisteredLicenses(true), skuPartNumbers);
                }
                else
                {
                    result = CreateO365Skus(adapteeV.GetRegisteredSkus(true), skuPartNumbers);
                }

                // Part numbers still in the set matched nothing registered. Example: requesting A
                // and B when the service has SKUs A and C returns A, then an unavailable entry for
                // B.
                foreach (String pn in skuPartNumbers)
                {
                    var adsiSkuInfo = AdmO365SkuInfo.CreateUnavailableSkuInfo(pn);

                    result.Add(new O365SkuInfo(adsiSkuInfo.SkuPartNumber,
                                               adsiSkuInfo.DisplayName,
                                               adsiSkuInfo.IsUnavailable,
                                               null));
                }

                return result.ToArray();
            }
            catch (COMException ex)
            {
                // Only COMException is normalized here; other exceptions, such as a failed cast in
                // the licence path, pass through unchanged.
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Builds SKU records without service lists; removing a matched part number from the shared
        /// set is what tells GetSkus which requests were found.
        /// </summary>
        private static List<O365SkuInfo> CreateO365Skus(AdmO365.IAdmO365SkuInfo[] skus, HashSet<String> skuPartNumbers)
        {
            List<O365SkuInfo> o365Skus = new List<O365SkuInfo>();

            foreach (AdmO365.IAdmO365SkuInfo sku in skus)
            {
                if (skuPartNumbers.Count == 0 || skuPartNumbers.Remove(sku.SkuPartNumber))
                {
                    o365Skus.Add(new O365SkuInfo(sku.SkuPartNumber,
                                                 sku.DisplayName,
                                                 sku.IsUnavailable,
                                                 null));
                }
            }

            return o365Skus;
        }

        /// <summary>
        /// Licence variant: same filtering as the SKU overload, but each record also carries the
        /// licence's service assignments.
        /// </summary>
        private static List<O365SkuInfo> CreateO365Skus(AdmO365.IAdmO365License[] licenses, HashSet<String> skuPartNumbers)
        {
            List<O365SkuInfo> o365skus = new List<O365SkuInfo>();

            foreach (AdmO365.IAdmO365License license in licenses)
            {
                var sku = license.Sku;

                if (skuPartNumbers.Count == 0 || skuPartNumbers.Remove(sku.SkuPartNumber))
                {
                    // Direct casts to IAdmO365License2 and IAdmO365Service2 throw
                    // InvalidCastException if the COM object lacks those versions.
                    AdmO365.IAdmO365License2 license2 = (AdmO365.IAdmO365License2) license;
                    var o365Services =
                        new List<O365ServiceInfo>(license2.Services.Length);

                    foreach (AdmO365.IAdmO365ServiceAssignment serviceAssignment in license2.Services)
                    {
                        // IsAutoAssignable comes from the IAdmO365Service2 view of the service,
                        // while the other fields are read from the base service.
                        AdmO365.IAdmO365Service2 service2 = (AdmO365.IAdmO365Service2) serviceAssignment.Service;

                        o365Services.Add(new O365ServiceInfo(serviceAssignment.Service.ServiceName,
                                                             serviceAssignment.Service.ServiceDisplayName,
                                                             serviceAssignment.Service.Enabled,
                                                             service2.IsAutoAssignable));
                    }

                    o365skus.Add(new O365SkuInfo(sku.SkuPartNumber,
                                                 sku.DisplayName,
                                                 sku.IsUnavailable,
                                                 o365Services));
                }
            }

            return o365skus;
        }
    }
}
