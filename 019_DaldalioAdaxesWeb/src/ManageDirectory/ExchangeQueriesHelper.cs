/*
 * Wraps the Exchange query interface of a service object so callers can ask for the Exchange
 * servers and policies that apply to a set of object paths. Every public method first calls
 * GetExchangeQueries, which casts the service and checks that the newer IAdmExchangeQueries2
 * interface is available. It then forwards its path array unchanged and returns the service's
 * object references as they come back. No query object is cached, so each call obtains and checks
 * one afresh.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    internal class ExchangeQueriesHelper
    {
        /// <summary>
        /// Set once by the constructor and never null afterwards; it is also passed to
        /// FeatureNotSupportedException when the newer query interface is missing.
        /// </summary>
        private IAdmService adaxesService;
        
        public ExchangeQueriesHelper(IAdmService adaxesService)
        {
            if (adaxesService == null) throw new ArgumentNullException("adaxesService");
            
            this.adaxesService = adaxesService;
        }

        public IAdmObjectReference[] GetExpansionServers(string[] objectPaths)
        {
            IAdmExchangeQueries2 exchangeQueries = this.GetExchangeQueries();
            return exchangeQueries.GetExpansionServers(objectPaths);
        }

        public IAdmObjectReference[] GetSharingPolicies(string[] objectPaths)
        {
            IAdmExchangeQueries2 exchangeQueries = this.GetExchangeQueries();
            return exchangeQueries.GetSharingPolicies(objectPaths);
        }

        public IAdmObjectReference[] GetRoleAssignmentPolicies(string[] objectPaths)
        {
            IAdmExchangeQueries2 exchangeQueries = this.GetExchangeQueries();
            return exchangeQueries.GetRoleAssignmentPolicies(objectPaths);
        }

        public IAdmObjectReference[] GetRetentionPolicies(string[] objectPaths)
        {
            IAdmExchangeQueries2 exchangeQueries = this.GetExchangeQueries();
            return exchangeQueries.GetRetentionPolicies(objectPaths);
        }

        public IAdmObjectReference[] GetAddressBookPolicies(string[] objectPaths)
        {
            IAdmExchangeQueries2 exchangeQueries = this.GetExchangeQueries();
            return exchangeQueries.GetAddressBookPolicies(objectPaths);
        }

        public IAdmObjectReference[] GetManagedFolderMailboxPolicies(string[] objectPaths)
        {
            IAdmExchangeQueries2 exchangeQueries = this.GetExchangeQueries();
            return exchangeQueries.GetManagedFolderMailboxPolicies(objectPaths);
        }

        public IAdmObjectReference[] GetExchangeUMDialPlans(string[] objectPaths)
        {
            IAdmExchangeQueries2 exchangeQueries = this.GetExchangeQueries();
            return exchangeQueries.GetExchangeUMDialPlans(objectPaths);
        }

        /// <summary>
        /// The filter flag passes through untouched to the service's GetUMMailboxPolicy call.
        /// </summary>
        public IAdmObjectReference[] GetUMMailboxPolicies(string[] objectPaths, bool filterPoliciesByDialPlan)
        {
            IAdmExchangeQueries2 exchangeQueries = this.GetExchangeQueries();
            return exchangeQueries.GetUMMailboxPolicy(objectPaths, filterPoliciesByDialPlan);
        }

        public IAdmObjectReference[] GetOwaMailboxPolicies(string[] objectPaths)
        {
            IAdmExchangeQueries2 exchangeQueries = this.GetExchangeQueries();
            return exchangeQueries.GetOwaMailboxPolicies(objectPaths);
        }

        public IAdmObjectReference[] GetMobileDevicesMailboxPolicies(string[] objectPaths)
        {
            IAdmExchangeQueries2 exchangeQueries = this.GetExchangeQueries();
            return exchangeQueries.GetMobileDevicesMailboxPolicies(objectPaths);
        }

        /// <summary>
        /// Copies the returned versions into a set, so a version reported for several recipients
        /// appears only once.
        /// </summary>
        public HashSet<ADM_EXCHANGE_VERSION> GetExchangeServerVersions(string[] recipientPaths, 
            bool returnRecipientVersionsOnly)
        {
            IAdmExchangeQueries2 exchangeQueries = this.GetExchangeQueries();

            ADM_EXCHANGE_VERSION[] exchangeVersions = exchangeQueries.GetExchangeServerVersions(recipientPaths,
                returnRecipientVersionsOnly);

            return new HashSet<ADM_EXCHANGE_VERSION>(exchangeVersions);
        }

        /// <summary>
        /// The cast to IAdmService2 sits outside the try block, so its failure surfaces as its own
        /// exception; only the cast to IAdmExchangeQueries2 and the ping are covered.
        /// </summary>
        private IAdmExchangeQueries2 GetExchangeQueries()
        {
            IAdmService2 adaxesService2 = (IAdmService2)this.adaxesService;
            IAdmExchangeQueries exchangeQueries = adaxesService2.GetExchangeQueries();

            try
            {
                var result = (IAdmExchangeQueries2)exchangeQueries;
                // A successful ping confirms the newer interface answers; any exception from the
                // cast or the ping is replaced by FeatureNotSupportedException, and the original
                // exception is discarded.
                result.PingIAdmExchangeQueries2();
                return result;
            }
            catch (Exception)
            {
                throw FeatureNotSupportedException.Create(this.adaxesService);
            }
        }
    }
} 
