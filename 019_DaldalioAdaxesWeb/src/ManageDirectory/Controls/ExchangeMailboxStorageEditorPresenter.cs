/*
 * Fills a storage editor view with the Exchange servers available in a managed domain. The
 * constructor subscribes to the view's Load event. On load, LoadView resolves the domain through
 * ManagedDomainCache and binds an empty list when the domain is not operating or lacks Exchange
 * support. Otherwise it wraps each server the service returns in an ExchangeServer and binds that
 * list. Query failures are shown to the user as a message.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
    /// <summary>
    /// Mediator between exchange mailbox storage editor and the model.
    /// </summary>
    internal class ExchangeMailboxStorageEditorPresenter
    : AuthenticatedUserPresenter<ExchangeMailboxStorageEditorPresenter._IExchangeMailboxStorageEditor>
    {
        /// <summary>
        /// Abstract view interface.
        /// </summary>
        internal interface _IExchangeMailboxStorageEditor : IExchangeMailboxStorageEditor
        {
            /// <summary>
            /// Displays message to the user.
            /// </summary>
            /// <param name="message">Message for displaying.</param>
            void DisplayMessage(string message);

            /// <summary>
            /// Sets data source for the server list.
            /// </summary>
            /// <param name="dataSource">Data source for the server list.</param>
            void BindDataSource(ICollection<ExchangeServer> dataSource);
        }



        public ExchangeMailboxStorageEditorPresenter(_IExchangeMailboxStorageEditor view) : base(view)
        {
            View.Load += View_Load;
        }

        private void LoadView()
        {
            // With no domain name, nothing is bound at all, so the view's server list is left
            // untouched.
            if (string.IsNullOrEmpty(View.DomainName))
                return;
            ManagedDomainCache cache = new ManagedDomainCache(View.Context);
            ManagedDomain domain = cache.GetDomain(View.DomainName);
            if (domain.Status != ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING
                || !domain.IsExchangeSupported)
            {
                // Binding an empty array, rather than just returning, leaves the server list
                // explicitly empty for unusable domains.
                View.BindDataSource(new ExchangeServer[0]);
                return;
            }
            // Only failures from binding onwards are caught; errors from the cache lookup above
            // propagate to the caller.
            try
            {
                IAdmManagedDomainExchangeOps admExchgObj = (IAdmManagedDomainExchangeOps) domain.BindToObject(View.Context);
                IAdmObjects servers = admExchgObj.FindAvailableExchangeServers();
                int i = servers.Count;
                // Capacity is preset to the server count, and items are added in the service's
                // index order, 0 to Count-1.
                List<ExchangeServer> loadServerList = new List<ExchangeServer>(i);
                for (int j = 0; j < i; j++)
                {
                    ExchangeServer item =
                        new ExchangeServer((IAdmExchangeServer) servers.GetObject(j));
                    loadServerList.Add(item);
                }
                View.BindDataSource(loadServerList);
            }
            catch (Exception exc)
            {
                // Only the exception message reaches the user, and no data source is bound in this
                // case.
                View.DisplayMessage(exc.Message);
            }
        }

        private void View_Load(object sender, EventArgs eventArgs)
        {
            LoadView();
        }
    }
}
