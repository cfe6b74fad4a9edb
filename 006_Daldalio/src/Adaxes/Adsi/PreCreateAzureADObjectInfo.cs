/*
 * Decides whether an on-premises object gets Azure AD pre-creation info. GetFor requires an
 * associated tenant with PreCreateSyncedObjectEnabled whose managed domain, found by the tenant
 * Id, is an AzureADManagedDomain. User and inetOrgPerson objects get the base info. Groups get a
 * PreCreateAzureADGroupInfo, but only when an email address can be produced from mail or
 * proxyAddresses. Every other case returns null.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi
{
    internal class PreCreateAzureADObjectInfo
    {
        public M365Tenant Tenant { get; }
        public AzureADManagedDomain AzureDomain { get; }

        public PreCreateAzureADObjectInfo(M365Tenant tenant, AzureADManagedDomain azureDomain)
        {
            this.Tenant = tenant;
            this.AzureDomain = azureDomain;
        }

        /// <summary>
        /// Returns null as soon as any condition fails. Callers can tell group results apart by
        /// their runtime type.
        /// </summary>
        public static PreCreateAzureADObjectInfo GetFor(IAdmObject obj)
        {
            if (obj.DirectoryType != DirectoryType.OnPremise)
            {
                return null;
            }

            M365Tenant associatedTenant = M365TenantManager.Instance.GetAssociatedTenant(obj);
            if (associatedTenant == null || !associatedTenant.PreCreateSyncedObjectEnabled)
            {
                return null;
            }

            // The tenant Id is used as the key of the managed domain.
            if (!ManagedDomainServices.TryGetManagedDomain(associatedTenant.Id, out ManagedDomain azureManagedDomain))
            {
                return null;
            }

            if (!(azureManagedDomain is AzureADManagedDomain azureDomain))
            {
                return null;
            }

            // Class names are compared ordinal and case-insensitively.
            string classNameStr = AdsiHelper.GetObjectClassName(obj);
            if (StringComparer.OrdinalIgnoreCase.Equals(classNameStr, "user")
                || StringComparer.OrdinalIgnoreCase.Equals(classNameStr, "inetOrgPerson"))
            {
                // 'user' and 'inetOrgPerson' are the only user classes supported here.

                return new PreCreateAzureADObjectInfo(associatedTenant, azureDomain);
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(classNameStr, "group"))
            {
                // Email. Use mail or primary proxyAddress if present. In other cases set missing
                // value according to educated guess.
                string email = TryGetEmailForAzureADSyncedGroup(obj, azureDomain);
                // A group with no usable address yields null rather than info without an email.
                if (string.IsNullOrEmpty(email))
                {
                    return null;
                }

                int groupType = AdsiHelper.GetAttributeValue(obj, "groupType", 0, false);
                // Tests the high bit of groupType. For example, -2147483646 & int.MinValue is
                // nonzero and gives MailEnabledSecurity, while 2 gives Distribution. A missing
                // attribute defaults to 0 and gives Distribution.
                AzureADGroupType azureGroupType = (groupType & int.MinValue) == 0
                    ? AzureADGroupType.Distribution
                    : AzureADGroupType.MailEnabledSecurity
                    ;

                return new PreCreateAzureADGroupInfo(
                    associatedTenant, azureDomain, email, azureGroupType);
            }

            return null;
        }

        private static string TryGetEmailForAzureADSyncedGroup(IAdmObject obj, AzureADManagedDomain azureDomain)
        {
            var emailList = new List<string>();
            string mailValue = AdsiHelper.GetAttributeValue<string>(obj, "mail", null, false);

            if (!string.IsNullOrEmpty(mailValue))
            {
                emailList.Add(mailValue);
            }

            string[] proxyAddressValues =
                AdsiHelper.GetAttributeValues<string>(obj, "proxyAddresses", false);

            if (proxyAddressValues != null)
            {
                foreach (string proxyAddressValue in proxyAddressValues)
                {
                    try
                    {
                        // Values that fail to parse throw and are skipped by the catch below.
                        // Non-SMTP addresses are skipped as well.
                        AdmExchangeProxyAddress proxyAddress = AdmExchangeProxyAddress.Parse(proxyAddressValue);

                        if (proxyAddress.AddressType != ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP)
                        {
                            continue;
                        }

                        if (proxyAddress.IsPrimary)
                        {
                            // A primary SMTP address goes ahead of the mail value. If several are
                            // marked primary, the last one ends up first.
                            emailList.Insert(0, proxyAddress.Address);
                        }
                        else
                        {
                            emailList.Add(proxyAddress.Address);
                        }
                    }
                    catch(Exception)
                    {
                        // Skip addresses that cannot be parsed.
                    }
                }
            }

            // At this moment emailList is properly ordered. If email is proper form and has verified
            // domain we're done. Otherwise, try educatedly create a valid address.
            foreach (string email in emailList)
            {
                // The split is at the first '@', so any later '@' stays in the domain part and
                // that domain will not match a verified one.
                int separator = email.IndexOf('@');
                if (separator < 0)
                {
                    continue;
                }

                string localPart = email.Substring(0, separator);
                if (string.IsNullOrEmpty(localPart))
                {
                    continue;
                }

                string domain = email.Substring(separator + 1);
                if (string.IsNullOrEmpty(domain))
                {
                    continue;
                }

                // The match against the verified domains is ordinal and case-insensitive.
                bool isVerifiedDomain = Array.Exists(
                    azureDomain.VerifiedDomains.AllDomains,
                    verifiedDomain => StringComparer.OrdinalIgnoreCase.Equals(verifiedDomain, domain));

                if (isVerifiedDomain)
                {
                    return email;
                }

                // Convert invalid email to acceptable one.
                return localPart + '@' + azureDomain.VerifiedDomains.InitialDomain;
            }

            return null;
        }
    }
}
