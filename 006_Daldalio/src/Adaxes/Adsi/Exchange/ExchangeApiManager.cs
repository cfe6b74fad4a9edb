/*
 * Keeps one PowerShell-based Exchange API for each supported on-premises version and one for
 * Exchange Online, together with a process-wide current instance of itself. Init or the internal
 * Instance setter installs a manager, Instance hands it out, and GetExchangeApis chooses which of
 * its APIs can serve an operation's organization. The returned APIs are the manager's own objects,
 * created once in the constructor and disposed together with it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>Provides a unified access to Exchange functionality regardless of the exchange version.</summary>
    internal sealed class ExchangeApiManager : IDisposable
    {
        /// <summary>
        /// Current shared manager, null until Init or the setter runs; the setter swaps it with
        /// Interlocked.Exchange so readers see either the old manager or the new one.
        /// </summary>
        private static ExchangeApiManager instance;

        /// <summary>
        /// Created once per manager and handed out by reference from GetExchangeApis, so all
        /// callers share these objects until Dispose releases them.
        /// </summary>
        private readonly Exchange2010PowerShellApi exchange2010PowerShellApi;
        /// <summary>
        /// The 2013, 2016 and 2019 fields hold the same OnPremiseExchangeEdgePowerShellApi
        /// implementation, differing only by the version passed to its constructor.
        /// </summary>
        private readonly ExchangeEdgePowerShellApi exchange2013PowerShellApi;
        private readonly ExchangeEdgePowerShellApi exchange2016PowerShellApi;
        private readonly ExchangeEdgePowerShellApi exchange2019PowerShellApi;
        private readonly ExchangeOnlinePowerShellApi exchangeOnlineApi;

        /// <summary>Constructs a new instance of <see cref="ExchangeApiManager" /> class.</summary>
        public ExchangeApiManager()
        {
            this.exchange2010PowerShellApi = new Exchange2010PowerShellApi();
            this.exchange2013PowerShellApi = new OnPremiseExchangeEdgePowerShellApi(
                ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013);
            this.exchange2016PowerShellApi = new OnPremiseExchangeEdgePowerShellApi(
                ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2016);
            this.exchange2019PowerShellApi = new OnPremiseExchangeEdgePowerShellApi(
                ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2019);
            this.exchangeOnlineApi = new ExchangeOnlinePowerShellApi();
        }

        #region IDisposable Members

        /// <summary>Frees all resources occupied by the object.</summary>
        public void Dispose()
        {
            this.exchange2010PowerShellApi.Dispose();
            this.exchange2013PowerShellApi.Dispose();
            this.exchange2016PowerShellApi.Dispose();
            this.exchange2019PowerShellApi.Dispose();
            this.exchangeOnlineApi.Dispose();
        }

        #endregion

        /// <summary>Gets the instance of the <see cref="ExchangeApiManager" />.</summary>
        public static ExchangeApiManager Instance
        {
            get
            {
                // Copies the field once so the null check and the returned value refer to the same
                // manager even if the setter replaces it in between; before any manager is
                // installed this throws InvalidOperationException.
                ExchangeApiManager inst = instance;
                if (inst == null)
                {
                    throw new InvalidOperationException(AdsiStrings.ErrorExchangeApiManagerNotInit);
                }

                return inst;
            }

            internal set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Swaps atomically and disposes the manager that was there, releasing all of its
                // APIs.
                ExchangeApiManager prevInst = Interlocked.Exchange(ref instance, value);
                if (prevInst != null)
                {
                    // remove the old one
                    prevInst.Dispose();
                }
            }
        }

        /// <summary>Initializes the singleton instance of the <see cref="ExchangeApiManager" />.</summary>
        public static void Init()
        {
            // Plain assignment: unlike the Instance setter, it does not dispose a manager already
            // stored.
            instance = new ExchangeApiManager();
        }

        /// <summary>Shuts down the singleton instance of the <see cref="ExchangeApiManager" />.</summary>
        public static void Shutdown()
        {
            // Disposes the current manager but leaves it in the field, so Instance still returns
            // it afterwards.
            ExchangeApiManager manager = instance;
            if (manager != null)
            {
                manager.Dispose();
            }
        }

        /// <summary>
        /// Returns a list of ExchangeApi instances suitable for execution of the supplied operation.
        /// </summary>
        public IList<ExchangeApi> GetExchangeApis(ExchangeOperation exchangeOperation)
        {
            List<ExchangeApi> list = new List<ExchangeApi>();

            // An Exchange Online organization is served only by the online API, returned as a
            // one-element list without checking any on-premises servers.
            if (exchangeOperation.ExchangeOrganization.Location == ExchangeLocation.ExchangeOnline)
            {
                list.Add(this.exchangeOnlineApi);
                return list;
            }

            // Every location other than Exchange Online is treated as on-premises; the cast throws
            // InvalidCastException if the organization object is of another type.
            OnPremiseExchangeOrganization onPremiseOrganization =
                (OnPremiseExchangeOrganization)exchangeOperation.ExchangeOrganization;

            AddOnPremisePowerShellApis(onPremiseOrganization, list);
            return list;
        }

        private void AddOnPremisePowerShellApis(OnPremiseExchangeOrganization organization,
            List<ExchangeApi> apisContainer)
        {
            // Read once so all four version checks use the same allowed server set.
            HashSet<string> allowedRemoteServers = ExchangeConfigurationSettings.Instance.PowerShellSettings.AllowedRemoteServers;

            // Versions are tested newest first, so the list always runs 2019, 2016, 2013, 2010: if
            // ContainsServerOfVersion is true only for 2016 and 2010, the result is the 2016 API
            // followed by the 2010 API. If no version matches, the list is empty.
            if (organization.ContainsServerOfVersion(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2019,
                    allowedRemoteServers))
            {
                apisContainer.Add(this.exchange2019PowerShellApi);
            }

            if (organization.ContainsServerOfVersion(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2016,
                    allowedRemoteServers))
            {
                apisContainer.Add(this.exchange2016PowerShellApi);
            }

            if (organization.ContainsServerOfVersion(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013,
                    allowedRemoteServers))
            {
                apisContainer.Add(this.exchange2013PowerShellApi);
            }

            if (organization.ContainsServerOfVersion(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010,
                    allowedRemoteServers))
            {
                apisContainer.Add(this.exchange2010PowerShellApi);
            }
        }
    }
}
