/*
 * Web API controller that answers Exchange lookup queries for directory objects. It carries an
 * authorization attribute and a restriction filter for the self-service configuration type. Most
 * GET actions pass their single key, wrapped in a one-element array, to the injected
 * IExchangeQueries service. The mailbox storage actions first require that the host app allows
 * moving a mailbox, creating one, or editing mailbox storages. The POST variant asks the current
 * user's provider for databases and, when none come back, falls back to a lookup by the objects'
 * domains.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Common.Directory.Controllers;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Utils;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange
{
  [AdmAuthorize]
  [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.SelfService)]
  public class ExchangeQueriesController : ExchangeQueriesBaseController
  {
    /// <summary>
    /// Backend for every per-object policy and server-version query below; required, and checked in
    /// the constructor.
    /// </summary>
    private readonly IExchangeQueries exchangeQueries;

    public ExchangeQueriesController(
      Daldalio.Adaxes.Web.Core.Common.IDirectoryObjectProvider directoryObjectProvider,
      IConfigurationRestrictor configurationRestrictor,
      IExchangeQueries exchangeQueries,
      Daldalio.Adaxes.Web.Core.Common.IAdaxesService adaxesService,
      IManagedDomainsUtils managedDomainsUtils)
      : base(directoryObjectProvider, configurationRestrictor, adaxesService, managedDomainsUtils)
    {
      // Failing here stops the controller from being built without its query service, instead of
      // failing on the first request.
      if (exchangeQueries == null)
      {
        throw new ArgumentNullException("exchangeQueries");
      }
      this.exchangeQueries = exchangeQueries;
    }

    [HttpGet]
    [ActionName("ExpansionServers")]
    public async Task<ExchangeConfigurationObjectDto[]> GetExpansionServers(
      DirectoryObjectKey directoryObject)
    {
      EnsureThatNotNull(directoryObject, "directoryObject");

      // The service takes key arrays, so the single key is wrapped in a one-element array. The
      // same pattern repeats in the policy actions below.
      return await this.exchangeQueries.GetExpansionServers(
        new DirectoryObjectKey[] { directoryObject });
    }

    [HttpGet]
    [ActionName("ExchangeUMDialPlans")]
    public async Task<ExchangeConfigurationObjectDto[]> GetDialPlans(
      DirectoryObjectKey directoryObject)
    {
      EnsureThatNotNull(directoryObject, "directoryObject");

      return await this.exchangeQueries.GetExchangeUMDialPlans(
        new DirectoryObjectKey[] { directoryObject });
    }

    [HttpGet]
    [ActionName("ManagedFolderMailboxPolicies")]
    public async Task<ExchangeConfigurationObjectDto[]> GetManagedFolderMailboxPolicies(
      DirectoryObjectKey directoryObject)
    {
      EnsureThatNotNull(directoryObject, "directoryObject");

      return await this.exchangeQueries.GetManagedFolderMailboxPolicies(
        new DirectoryObjectKey[] { directoryObject });
    }

    [HttpGet]
    [ActionName("SharingPolicies")]
    public async Task<ExchangeConfigurationObjectDto[]> GetSharingPolicies(
      DirectoryObjectKey directoryObject)
    {
      EnsureThatNotNull(directoryObject, "directoryObject");

      return await this.exchangeQueries.GetSharingPolicies(
        new DirectoryObjectKey[] { directoryObject });
    }

    [HttpGet]
    [ActionName("RoleAssignmentPolicies")]
    public async Task<ExchangeConfigurationObjectDto[]> GetRoleAssignmentPolicies(
      DirectoryObjectKey directoryObject)
    {
      EnsureThatNotNull(directoryObject, "directoryObject");

      return await this.exchangeQueries.GetRoleAssignmentPolicies(
        new DirectoryObjectKey[] { directoryObject });
    }

    [HttpGet]
    [ActionName("RetentionPolicies")]
    public async Task<ExchangeConfigurationObjectDto[]> GetRetentionPolicies(
      DirectoryObjectKey directoryObject)
    {
      EnsureThatNotNull(directoryObject, "directoryObject");

      return await this.exchangeQueries.GetRetentionPolicies(
        new DirectoryObjectKey[] { directoryObject });
    }

    [HttpGet]
    [ActionName("AddressBookPolicies")]
    public async Task<ExchangeConfigurationObjectDto[]> GetAddressBookPolicies(
      DirectoryObjectKey directoryObject)
    {
      EnsureThatNotNull(directoryObject, "directoryObject");

      return await this.exchangeQueries.GetAddressBookPolicies(
        new DirectoryObjectKey[] { directoryObject });
    }

    [HttpGet]
    [ActionName("OwaMailboxPolicies")]
    public async Task<ExchangeConfigurationObjectDto[]> GetOwaMailboxPolicies(
      DirectoryObjectKey directoryObject)
    {
      EnsureThatNotNull(directoryObject, "directoryObject");

      return await this.exchangeQueries.GetOwaMailboxPolicies(
        new DirectoryObjectKey[] { directoryObject });
    }

    [HttpGet]
    [ActionName("MobileDevicesMailboxPolicies")]
    public async Task<ExchangeConfigurationObjectDto[]> GetMobileDevicesMailboxPolicies(
      DirectoryObjectKey directoryObject)
    {
      EnsureThatNotNull(directoryObject, "directoryObject");

      return await this.exchangeQueries.GetMobileDevicesMailboxPolicies(
        new DirectoryObjectKey[] { directoryObject });
    }

    [HttpGet]
    [ActionName("ActiveSyncMailboxPolicies")]
    public async Task<ExchangeConfigurationObjectDto[]> GetActiveSyncMailboxPolicies(
      DirectoryObjectKey directoryObject)
    {
      EnsureThatNotNull(directoryObject, "directoryObject");

      return await this.exchangeQueries.GetActiveSyncMailboxPolicies(
        new DirectoryObjectKey[] { directoryObject });
    }

    /// <summary>
    /// filterPoliciesByDialPlan is forwarded unchanged; any filtering by dial plan is left to the
    /// service.
    /// </summary>
    [HttpGet]
    [ActionName("UmMailboxPolicies")]
    public async Task<ExchangeConfigurationObjectDto[]> GetUMMailboxPolicies(
      DirectoryObjectKey directoryObject,
      bool filterPoliciesByDialPlan)
    {
      EnsureThatNotNull(directoryObject, "directoryObject");

      return await this.exchangeQueries.GetUMMailboxPolicies(
        new DirectoryObjectKey[] { directoryObject },
        filterPoliciesByDialPlan);
    }

    /// <summary>
    /// POST, so the keys and the recipient-only flag arrive in the request body as one parameters
    /// object.
    /// </summary>
    [HttpPost]
    [ActionName("ExchangeServerVersions")]
    public async Task<HashSet<ADM_EXCHANGE_VERSION>> GetExchangeServerVersions(
      GetExchangeServerVersionsParameters parameters)
    {
      EnsureThatNotNull(parameters, "parameters");

      var result = await this.exchangeQueries.GetExchangeServerVersions(
        parameters.Keys,
        parameters.ReturnRecipientVersionsOnly);

      // An empty set is replaced by a single EXCHANGE_VERSION_NONE entry, so the client gets a
      // non-empty set. For example, keys with no Exchange versions yield {EXCHANGE_VERSION_NONE}.
      if (result.Count == 0)
      {
        result.Add(ADM_EXCHANGE_VERSION.EXCHANGE_VERSION_NONE);
      }

      return result;
    }

    /// <summary>
    /// Overrides the base GET so the permission check runs first; FromUri binds the domain names
    /// from the query string.
    /// </summary>
    [HttpGet]
    [ActionName("MailboxStorages")]
    public override async Task<MailboxDatabaseDto[]> GetMailboxStorages(
      [FromUri] string[] domains)
    {
      // A denied user gets the exception from the permission check before any storage lookup
      // starts.
      EnsureGetMailboxStoragesAllowed();

      return await base.GetMailboxStorages(domains);
    }

    [HttpPost]
    [ActionName("MailboxStorages")]
    public async Task<MailboxDatabaseDto[]> GetMailboxStorages(
      DirectoryObjectKey[] keys)
    {
      EnsureGetMailboxStoragesAllowed();

      // Storage databases are queried through the current user's directory object, viewed as
      // IExchangeMailboxDatabaseQueries.
      var provider = await this.DirectoryObjectProvider.GetWellKnownObjectAsync(
        WellKnownDirectoryObject.CurrentUser);

      var queries = provider.As<IExchangeMailboxDatabaseQueries>();

      // Null keys give a null path array, which is passed to the query as is. Otherwise each key
      // becomes its ADS path string in the same order, so two keys give two paths.
      string[] adsPaths = null;

      if (keys != null)
      {
        adsPaths = Array.ConvertAll(
          keys, key => key.ToAdsPath().ToString());
      }

      MailboxDatabaseDto[] result = null;

      result = queries.GetMailboxStorageDatabases(adsPaths);

      // Fallback: when no databases are found and keys were given, the distinct domains of those
      // objects are collected and storages are listed per domain. With null keys, the null or
      // empty result is returned as is.
      if (result == null || result.Length == 0)
      {
        if (keys != null)
        {
          var domainNames = await GetDomainNames(keys);

          result = await this.GetMailboxStoragesForDomains(domainNames);
        }
      }

      return result;
    }

    /// <summary>
    /// Builds default values for enabling the UM feature from the object's mail address and
    /// telephone number.
    /// </summary>
    [HttpGet]
    [ActionName("EnableUmFeatureDefaultSettings")]
    public async Task<EnableUmFeatureDefaultSettings> GetEnableUmFeatureDefaultSettings(
      DirectoryObjectKey directoryObject)
    {
      EnsureThatNotNull(directoryObject, "directoryObject");

      var o = await this.GetDirectoryObjectAsync(directoryObject);

      // Only these two properties are requested for the DTO, which is all the defaults need.
      var propertyNames = new string[] { "mail", "telephoneNumber" };

      var dto = await o.ToDtoAsync(
        new Daldalio.Adaxes.Web.Core.Common.Dto.CreateDirectoryObjectDtoParameters(
          propertyNames));

      string email = null;

      object value;
      // If the object has no mail value, email stays null; otherwise the first value is taken as
      // the address.
      if (dto.Properties.TryGetFirstValue("mail", out value))
      {
        email = (string)value;
      }

      string pbxExtension = null;

      // The extension is the phone number reduced to its digits. A missing phone leaves it null,
      // while a number without digits gives an empty string.
      if (dto.Properties.TryGetFirstValue("telephoneNumber", out value))
      {
        pbxExtension = TrimTelephoneNumber((string)value);
      }

      return new EnableUmFeatureDefaultSettings(email, pbxExtension);
    }

    /// <summary>
    /// Returns as soon as one operation is allowed; otherwise rethrows the last denial. For
    /// [denied, allowed] it returns at the second item. A null element throws
    /// ArgumentNullException, which the catch does not handle. An empty array throws nothing, so it
    /// counts as allowed.
    /// </summary>
    private static void EnsureOneOfOperationAllowed(
      IConfigurationRestrictorOperation[] operations)
    {
      if (operations == null)
      {
        throw new ArgumentNullException("operations");
      }
      Daldalio.Adaxes.Web.Core.Common.Errors.ActionNotAllowedException actionNotAllowedException = null;
      for (int i = 0; i < operations.Length; i++)
      {
        try
        {
          EnsureOperationIsAllowed(operations[i]);
          return;
        }
        catch (Daldalio.Adaxes.Web.Core.Common.Errors.ActionNotAllowedException anae)
        {
          actionNotAllowedException = anae;
        }
      }
      if (actionNotAllowedException != null)
      {
        throw actionNotAllowedException;
      }
    }

    private static void EnsureOperationIsAllowed(
      IConfigurationRestrictorOperation operation)
    {
      if (operation == null)
      {
        throw new ArgumentNullException("operation");
      }

      // A denied operation throws the exception built by ErrorUtils with null arguments;
      // EnsureOneOfOperationAllowed catches it so it can try the next operation.
      if (!operation.IsAllowed)
      {
        throw Common.Utils.ErrorUtils.CreateActionNotAllowedException(
          null, null);
      }
    }

    /// <summary>
    /// Keeps only the characters for which char.IsDigit is true, so "+1 (555) 010-2345" becomes
    /// "15550102345". Null, empty or digit-free input gives an empty string.
    /// </summary>
    private static string TrimTelephoneNumber(string phoneNumber)
    {
      if (string.IsNullOrEmpty(phoneNumber))
      {
        return string.Empty;
      }

      var builder = new StringBuilder();

      foreach (var c in phoneNumber)
      {
        if (char.IsDigit(c))
        {
          builder.Append(c);
        }
      }

      if (builder.Length == 0)
      {
        return string.Empty;
      }

      return builder.ToString();
    }

    /// <summary>
    /// Collects the distinct domain names of the given objects, ignoring case, so two keys in one
    /// domain yield one entry. Objects that come back null are skipped, so an unresolvable key adds
    /// no domain.
    /// </summary>
    private async Task<string[]> GetDomainNames(DirectoryObjectKey[] keys)
    {
      var domainNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

      foreach (var key in keys)
      {
        var o = await GetDirectoryObjectAsync(key, true);

        if (o != null)
        {
          var dto = await o.ToDtoAsync(
            new Daldalio.Adaxes.Web.Core.Common.Dto.CreateDirectoryObjectDtoParameters());

          domainNames.Add(dto.DomainName);
        }
      }

      // HashSet order is unspecified, so callers should not rely on the order of the returned
      // domain names.
      var result = new string[domainNames.Count];
      domainNames.CopyTo(result);

      return result;
    }

    /// <summary>
    /// Allowed if the host app permits any one of moving a mailbox, creating a mailbox or editing
    /// mailbox storages. The cast expects HostAppRestrictions to be an IAppConfigurationRestrictor
    /// and throws InvalidCastException if it is not.
    /// </summary>
    private void EnsureGetMailboxStoragesAllowed()
    {
      var restrictor = (IAppConfigurationRestrictor)this.HostAppRestrictions;

      EnsureOneOfOperationAllowed(new IConfigurationRestrictorOperation[]
      {
        restrictor.MoveMailbox,
        restrictor.CreateMailbox,
        restrictor.ExchangeProperties.MailboxStorages
      });
    }
  }
}
