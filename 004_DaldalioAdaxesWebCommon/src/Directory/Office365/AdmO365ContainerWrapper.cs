/*
 * Reads the Office 365 license SKUs registered on a wrapped directory object and turns them into
 * O365SkuInfo records. GetSkus picks one of two sources. When the object implements
 * IAdmO365Container2 and its ping succeeds, it reads full licenses with their services; otherwise
 * it reads bare SKU infos without services. Both CreateO365Skus overloads consume the shared
 * part-number set, removing each number they match, so whatever is left afterwards is reported as
 * unavailable. COM errors are normalized through the wrapper context.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Office365
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Adsi.CloudServices.Office365;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;

    public class AdmO365ContainerWrapper : AdmTopWrapper, IAdmO365ContainerWrapper
    {
        public AdmO365ContainerWrapper(IAdmTop admTop, AdmTopWrapperContext context)
            : base(admTop, context)
        {
        }

        /// <summary>
        /// Casts the wrapped object straight to IAdmO365Container, so an object without that
        /// interface throws InvalidCastException here instead of returning false.
        /// </summary>
        public bool HasTenantsWithExchange()
        {
            return ((IAdmO365Container)this.AdmTop).HasTenantsWithExchange();
        }

        public O365SkuInfo[] GetSkus(string[] partNumbers = null)
        {
            // The set uses the default case-sensitive string comparison and collapses duplicates
            // in partNumbers into one entry; a null or empty array means no filtering at all.
            HashSet<string> skuPartNumbers = partNumbers == null
                ? new HashSet<string>()
                : new HashSet<string>(partNumbers);

            List<O365SkuInfo> skus = new List<O365SkuInfo>();

            try
            {
                IAdmTop admTop = this.GetWrappedObject();

                // Returns null, not an empty array, when the object is not an Office 365
                // container.
                if (!(admTop is IAdmO365Container o365)) return null;

                IAdmO365Container2 o365v2 = admTop as IAdmO365Container2;
                bool thirdPartyBillingMode = false;
                if (o365v2 != null)
                {
                    try
                    {
                        // Only a successful ping selects the license-based path; any exception
                        // from it is swallowed and the SKU-info path is used instead.
                        o365v2.PingIAdmO365Container2();
                        thirdPartyBillingMode = true;
                    }
                    catch (System.Exception) { }
                }

                if (thirdPartyBillingMode)
                {
                    IAdmO365License[] licenses = o365v2.GetAllRegisteredLicenses(true);
                    skus = this.CreateO365Skus(licenses, skuPartNumbers);
                }
                else
                {
                    IAdmO365SkuInfo[] infos = o365.GetRegisteredSkus(true);
                    skus = this.CreateO365Skus(infos, skuPartNumbers);
                }

                // Example: partNumbers {A, B}, registered SKUs A and C. The filter keeps A and
                // removes it from the set, then skips C, so B remains and is appended as an
                // unavailable entry after the registered ones.
                foreach (string unavailableSkuPartNumber in skuPartNumbers)
                {
                    AdmO365SkuInfo skuInfo = AdmO365SkuInfo.CreateUnavailableSkuInfo(unavailableSkuPartNumber);
                    skus.Add(new O365SkuInfo(skuInfo.SkuPartNumber, skuInfo.DisplayName, skuInfo.IsUnavailable, null));
                }
            }
            catch (COMException ex)
            {
                throw this.Context.AdsiConvert.NormalizeException(ex);
            }

            return skus.ToArray();
        }

        private List<O365SkuInfo> CreateO365Skus(IAdmO365SkuInfo[] skus, HashSet<string> skuPartNumbers)
        {
            List<O365SkuInfo> result = new List<O365SkuInfo>();
            bool filterByPartNumbers = skuPartNumbers.Count > 0;
            foreach (IAdmO365SkuInfo info in skus)
            {
                // Remove doubles as the match test. A second registered SKU with an already
                // removed part number is skipped, so each requested number yields at most one
                // entry.
                if (filterByPartNumbers && !skuPartNumbers.Remove(info.SkuPartNumber)) continue;

                result.Add(new O365SkuInfo(info.SkuPartNumber, info.DisplayName, info.IsUnavailable, null));
            }

            return result;
        }

        private List<O365SkuInfo> CreateO365Skus(IAdmO365License[] licenses, HashSet<string> skuPartNumbers)
        {
            List<O365SkuInfo> result = new List<O365SkuInfo>();
            bool filterByPartNumbers = skuPartNumbers.Count > 0;
            foreach (IAdmO365License license in licenses)
            {
                IAdmO365SkuInfo sku = license.Sku;
                if (filterByPartNumbers && !skuPartNumbers.Remove(sku.SkuPartNumber)) continue;

                // Each license is cast to IAdmO365License2 to reach its service assignments, and
                // each service is cast to IAdmO365Service2 to read IsAutoAssignable.
                IAdmO365License2 licence2 = (IAdmO365License2)license;
                List<O365ServiceInfo> serviceInfos = new List<O365ServiceInfo>(licence2.Services.Length);
                foreach (IAdmO365ServiceAssignment v in licence2.Services)
                {
                    IAdmO365Service2 service = (IAdmO365Service2)v.Service;
                    serviceInfos.Add(new O365ServiceInfo(v.Service.ServiceName, v.Service.ServiceDisplayName, v.Service.Enabled, service.IsAutoAssignable));
                }

                result.Add(new O365SkuInfo(sku.SkuPartNumber, sku.DisplayName, sku.IsUnavailable, serviceInfos));
            }

            return result;
        }
    }
}
