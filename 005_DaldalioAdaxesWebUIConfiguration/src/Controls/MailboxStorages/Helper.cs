using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Configuration.Home.Base;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MailboxStorages
{
    /// <summary>
    /// The mailbox databases the mailbox parameter views offer: those of the Exchange servers
    /// available to the managed domains of the configuration's service (read as the web
    /// interface reads them, through 019's ExchangeServer), and the text that shows a selection.
    /// </summary>
    internal static class Helper
    {
        private static readonly Dictionary<string, string> displayNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Lists the mailbox databases. When the service cannot be reached the error is shown
        /// once (serviceErrorShown remembers it) and false is returned.
        /// </summary>
        internal static bool TryGetMailboxStoragesInfo(IWin32Window owner, string configurationType, ref bool serviceErrorShown,
            out IList<IMailboxStorageInfo> storages)
        {
            storages = null;
            Exception serviceError = null;
            IAdmService service = WebInterfaceConfigurationManager.Instance.GetService(configurationType, e => serviceError = e);
            if (service == null)
            {
                if (!serviceErrorShown)
                {
                    serviceErrorShown = true;
                    MessageBox.Show(owner, serviceError != null ? serviceError.Message : Strings.NotAvailable, Application.ProductName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }

            var result = new List<IMailboxStorageInfo>();
            foreach (IAdmManagedDomainInfo2 domain in service.GetManagedDomains().OfType<IAdmManagedDomainInfo2>())
            {
                try
                {
                    var path = new AdsPath(null, domain.DefaultNamingContext).ToString();
                    var exchangeOps = (IAdmManagedDomainExchangeOps)service.OpenObject(path, null, null, 0);
                    IAdmObjects servers = exchangeOps.FindAvailableExchangeServers();
                    for (int i = 0; i < servers.Count; i++)
                    {
                        var server = new ExchangeServer((IAdmExchangeServer)servers.GetObject(i));
                        foreach (var database in server.MailboxStorageDatabases)
                        {
                            var info = new MailboxStorageInfo
                            {
                                Id = database.ObjectGuid.ToString(),
                                Store = database.DatabaseName,
                                Server = server.FullDisplayName,
                            };
                            if (result.Any(s => string.Equals(s.Id, info.Id, StringComparison.OrdinalIgnoreCase)))
                            {
                                continue;
                            }
                            result.Add(info);
                            lock (displayNames)
                            {
                                displayNames[info.Id] = database.FullDisplayName;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A domain without Exchange, or one that cannot be read, adds no databases.
                    ConfiguratorLogger.Log(MessageType.Error, ex);
                }
            }

            storages = result;
            return true;
        }

        /// <summary>
        /// The text that shows a database selection: the automatic choice, or the selected database
        /// by the name it was listed under, else by the name of the object its id binds to, else by
        /// its id.
        /// </summary>
        internal static string GetStorageDisplayName(StorageSelectOption selectOption, string storageId, string configurationType)
        {
            if (selectOption != StorageSelectOption.Specified)
            {
                return Strings.MailboxStorageSelectOptionAuto;
            }
            if (string.IsNullOrEmpty(storageId))
            {
                return string.Empty;
            }

            string name;
            lock (displayNames)
            {
                if (displayNames.TryGetValue(storageId, out name))
                {
                    return name;
                }
            }

            try
            {
                IAdmService service = WebInterfaceConfigurationManager.Instance.GetService(configurationType, e => { });
                if (service != null)
                {
                    var path = new AdsPath(null, "<GUID=" + storageId + ">").ToString();
                    var database = (IAdmTop)service.OpenObject(path, null, null, 0);
                    name = database.Name;
                }
            }
            catch (Exception ex)
            {
                ConfiguratorLogger.Log(MessageType.Error, ex);
            }

            return string.IsNullOrEmpty(name) ? storageId : name;
        }
    }
}
