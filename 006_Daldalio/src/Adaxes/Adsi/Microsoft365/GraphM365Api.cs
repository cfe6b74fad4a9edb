/*
 * Implements the Microsoft 365 account operations of M365Api on top of a Microsoft Graph beta
 * GraphServiceClient. It looks users up by object id, UPN or mail, creates and patches them, sets
 * passwords and licenses, loads tenant, SKU and domain data, and checks admin roles. Every Graph
 * call is waited on synchronously, and failures are funneled through CreateM365Exception, which
 * unwraps AggregateException and turns Graph OData errors into M365Exception. Paged results are
 * walked by small PagedCollectionVisitor subclasses that fill lists, maps or flags through Graph's
 * PageIterator. After a user is created or its licenses change, the new state is also written to
 * the local Azure AD object store of the matching managed domain, when one exists and is
 * operating.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Text;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.Users;
using Microsoft.Graph.Beta.Models.ODataErrors;
using Microsoft.Kiota.Abstractions.Serialization;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Connectors.Azure.Executors;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
  /// <summary>
  /// Holds the Graph client, the national cloud and the tenant credential for the object's
  /// lifetime; the client is disposed together with this object.
  /// </summary>
  internal class GraphM365Api : M365Api
  {
    /// <summary>
    /// Compared case-sensitively with a license plan's ProvisioningStatus; any other value,
    /// including null, counts as enabled.
    /// </summary>
    private const string provisioningStatusDisabled = "Disabled";
    /// <summary>
    /// CreateUserAccount tries generated passwords of lengths 8, 9 and 10 in turn, so at most three
    /// create requests are sent.
    /// </summary>
    private const int generatedPwdMinLength = 8;
    private const int generatedPwdMaxLength = 10;

    private readonly GraphServiceClient adClient;
    private readonly M365NationalCloudInfo nationalCloud;
    private readonly M365TenantCredential credential;

    public GraphM365Api(M365ApiParameters apiParams, GraphServiceClient adClient)
    {
      // These asserts run only in debug builds; a null apiParams in a release build fails on the
      // next line with NullReferenceException instead.
      Debug.Assert(apiParams != null);
      Debug.Assert(adClient != null);

      this.nationalCloud = apiParams.NationalCloud;
      this.credential = apiParams.Credential;
      this.adClient = adClient;
    }

    public override M365AccountInfo GetUserAccountByObjectId(string objectId, GetUserAccountOptions options)
    {
      // Object-id lookups report only a 404 as not found; any other Graph error is raised as
      // M365Exception.
      return CreateAccountInfo(objectId, options, treatBadRequestAsNotFound: false);
    }

    public override M365AccountInfo GetUserAccountByUpn(string userPrincipalName, GetUserAccountOptions options)
    {
      // For UPN lookups a 400 answer is treated like a 404 and gives null instead of an exception.
      return CreateAccountInfo(userPrincipalName, options, treatBadRequestAsNotFound: true);
    }

    public override M365AccountInfo GetUserAccountByEmail(string email, GetUserAccountOptions options)
    {
      string[] select = GetSelectPropsForGetUserRequest();
      string encodedEmail = EncodeFilterLiteral(email);
      string filterCondition = "mail eq '" + encodedEmail + "'";

      User graphUser;
      M365AccountInfo accountInfo;
      try
      {
        UserCollectionResponse response = adClient.Users.GetAsync(request =>
        {
          request.QueryParameters.Select = select;
          request.QueryParameters.Filter = filterCondition;
        }).ExecuteSync();

        // Zero matches and more than one match both give null, so an address shared by several
        // users never resolves to an arbitrary one of them.
        if (response?.Value == null || response.Value.Count != 1)
        {
          return null;
        }

        graphUser = response.Value[0];
        accountInfo = CreateAccountInfo(graphUser);
      }
      catch (Exception e)
      {
        throw CreateM365Exception(e);
      }

      // Licenses are fetched outside the try block because FetchUserLicenses already converts its
      // own failures.
      if ((options & GetUserAccountOptions.SkipLicenses) == 0)
      {
        FetchUserLicenses(graphUser.Id, accountInfo.Licenses);
      }

      return accountInfo;
    }

    public override IList<M365UserLicense> GetUserAccountLicenses(string objectId)
    {
      List<M365UserLicense> result = new List<M365UserLicense>();
      FetchUserLicenses(objectId, result);
      return result;
    }

    public override NewM365UserAccountInfo CreateUserAccount(CreateM365UserAccountProperties properties)
    {
      string password = null;
      string objectId = null;

      // Each pass rebuilds the user and generates a fresh password one character longer. A 400
      // with a valid UPN moves on to the next length, and a success reaches the break at the end
      // of the body.
      for (int pwdLength = generatedPwdMinLength; pwdLength <= generatedPwdMaxLength; pwdLength++)
      {
        User user = ToUser(properties);
        password = GeneratePassword(pwdLength);
        user.PasswordProfile = new PasswordProfile { Password = password };

        try
        {
          var createdUser = adClient.Users.PostAsync(user).ExecuteSync();
          // If Graph returns no body, objectId stays null and is returned as null.
          objectId = createdUser?.Id;

          // Mirrors the created user into the local store; the projection passed along names the
          // User properties handed to the store.
          SaveUserToAzureADDomainStore(createdUser, x => new
          {
            x.DisplayName,
            x.UserPrincipalName,
            x.OnPremisesImmutableId,
            x.UsageLocation,
            x.AccountEnabled,
            x.MailNickname,
            x.PasswordProfile,
          });
        }
        catch (Exception e) when (e is ODataError graphServiceException && graphServiceException.ResponseStatusCode == 400)
        {
          // Check for exception caused by UPN with invalid characters is thrown.
          if (!IsUserPrincipalNameValid(properties.UserPrincipalName))
          {
            // The UPN check runs first, so a UPN with invalid characters yields a readable
            // property error at once instead of a generic 400, and no longer password is tried for
            // it.
            string attrDisplayName = PropertyNameHelper.GetDisplayName("userPrincipalName", "user", ServiceContext.Instance);
            throw new M365Exception(string.Format(System.Globalization.CultureInfo.CurrentCulture,
              Microsoft365Strings.ErrorPropertyHasInvalidCharsTemplate,
              attrDisplayName));
          }

          // Example: a 400 at length 8 or 9 retries with 9 or 10; a 400 at length 10 falls through
          // to the throw below.
          if (pwdLength < generatedPwdMaxLength)
          {
            continue;
          }

          throw CreateM365Exception(e);
        }
        catch (Exception e)
        {
          throw CreateM365Exception(e);
        }

        // Reached only after a successful create. It ends the loop, leaving password and objectId
        // with that attempt's values.
        break;
      }

      return new NewM365UserAccountInfo(objectId, password);
    }

    public override void UpdateUserAccount(string objectId, UpdateM365UserAccountProperties properties)
    {
      // Only non-null inputs are assigned on the patch object, so an update with every property
      // null sends an empty User.
      User user = new User();
      if (properties.Location != null)
      {
        user.UsageLocation = properties.Location;
      }
      if (properties.SignInBlocked != null)
      {
        // SignInBlocked is inverted into AccountEnabled: blocked true gives enabled false. The
        // guard above keeps the lifted negation from ever seeing null.
        user.AccountEnabled = !properties.SignInBlocked;
      }
      if (properties.ImmutableId != null)
      {
        user.OnPremisesImmutableId = properties.ImmutableId;
      }

      try
      {
        // Wait rethrows failures wrapped in AggregateException, which CreateM365Exception unwraps
        // to reach the Graph error.
        adClient.Users[objectId].PatchAsync(user).Wait();
      }
      catch (Exception e)
      {
        throw CreateM365Exception(e);
      }
    }

    public override void SetUserAccountPassword(string objectId, string newPassword, bool mustChangePwdAtNextLogon)
    {
      User user = new User();
      // ForceChangePasswordNextSignIn carries the caller's flag, so the same patch sets the
      // password and the change-at-next-logon requirement together.
      PasswordProfile passwordProfile = new PasswordProfile
      {
        Password = newPassword,
        ForceChangePasswordNextSignIn = mustChangePwdAtNextLogon,
      };
      user.PasswordProfile = passwordProfile;

      try
      {
        adClient.Users[objectId].PatchAsync(user).Wait();
      }
      catch (Exception e)
      {
        throw CreateM365Exception(e);
      }
    }

    /// <summary>
    /// Builds a single assignLicense request from all modifications and returns false, without
    /// calling Graph, when nothing would be added or removed.
    /// </summary>
    public override bool SetUserAccountLicenses(string objectId, IList<M365LicenseAssignmentModification> licenseModifications)
    {
      List<AssignedLicense> addLicenses = new List<AssignedLicense>();
      List<Guid?> removeLicenses = new List<Guid?>();
      Dictionary<string, Guid> serviceName2Guid = null;

      foreach (M365LicenseAssignmentModification modification in licenseModifications)
      {
        if (modification.IsBeingAssigned == null)
        {
          // Operation "no change".
          continue;
        }

        if (modification.IsBeingAssigned.Value)
        {
          // Assigning new license (or service plans regardless whether the license was already assigned or not).

          AssignedLicense license = new AssignedLicense
          {
            SkuId = modification.Sku.SkuId,
          };

          // Services switched off in the modification are translated from plan name to plan GUID;
          // names not found among the tenant's subscribed SKUs are dropped without error.
          var disabledPlans = new List<Guid?>();
          foreach (AdmM365Service service in modification.Sku.Services)
          {
            if (!service.Enabled)
            {
              // The name-to-GUID map costs a subscribedSkus request, so it is built at most once
              // per call and only when a disabled service is met; the error path below reuses it.
              if (serviceName2Guid == null)
              {
                serviceName2Guid = GetServiceName2GuidMap();
              }
              Guid guid;
              if (serviceName2Guid.TryGetValue(service.ServiceName, out guid))
              {
                disabledPlans.Add(guid);
              }
            }
          }

          // DisabledPlans stays unset when every service of the SKU is enabled.
          if (disabledPlans.Count > 0)
          {
            license.DisabledPlans = disabledPlans;
          }

          addLicenses.Add(license);
          continue;
        }

        // Example: IsBeingAssigned false with IsAssigned true removes the SKU, while false with
        // false is skipped because there is nothing to revoke.
        if (modification.IsBeingAssigned.Value != modification.IsAssigned)
        {
          // Revoking license - not making sense in other cases.
          removeLicenses.Add(modification.Sku.SkuId);
        }
      }

      // Returning false tells the caller no request was sent.
      if (addLicenses.Count == 0 && removeLicenses.Count == 0)
      {
        return false;
      }

      Microsoft.Graph.Beta.Users.Item.AssignLicense.AssignLicensePostRequestBody body = new Microsoft.Graph.Beta.Users.Item.AssignLicense.AssignLicensePostRequestBody
      {
        AddLicenses = addLicenses,
        RemoveLicenses = removeLicenses,
      };

      try
      {
        var updatedUser = adClient.Users[objectId].AssignLicense.PostAsync(body, r =>
        {
          // Retrying on bad request is turned on only when licenses are being added; see
          // CreateRetryOptionForSetLicenses for the exact rules.
          r.Options.Add(CreateRetryOptionForSetLicenses(addLicenses.Count != 0));
        }).ExecuteSync();
        // The returned user is merged with the add and remove lists before it is saved locally.
        SaveUserLicensesToAzureADDomainStore(updatedUser, addLicenses, removeLicenses);
        return true;
      }
      catch (Exception e)
      {
        if (e is ODataError graphServiceException && graphServiceException.ResponseStatusCode == 400)
        {
          // There might be a lot of reasons of such exception.
          // One of them - incompatibility between license being added and disabled service plans.
          //For example, "Microsoft 365 F3" can't be assigned with EXCHANGE_S_ENTERPRISE plan disabled.
          // The error is not so informative - that's why replace unfriendly GUIDs with friendly product names.
          string graphServiceErrorMessage;
          if (graphServiceException.Error != null && !string.IsNullOrEmpty(graphServiceException.Error.Message))
          {
            graphServiceErrorMessage = graphServiceException.Error.Message;
          }
          else
          {
            graphServiceErrorMessage = graphServiceException.Message;
          }

          if (serviceName2Guid == null)
          {
            // Reuse this info to replace GUIDs with friendly names (SKU display name or service display name).
            serviceName2Guid = GetServiceName2GuidMap();
          }
          // Every plan GUID, written in lowercase hyphenated D format, is replaced by the plan's
          // display name, then each requested SKU GUID by the SKU's display name. Replace is
          // ordinal, so only text in exactly that format is changed.
          StringBuilder errorMessageBuilder = new StringBuilder(graphServiceErrorMessage);
          foreach (var pair in serviceName2Guid)
          {
            string guidText = pair.Value.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
            string friendlyServiceName = ServiceDisplayNameProvider.GetServiceDisplayName(pair.Key);
            errorMessageBuilder.Replace(guidText, friendlyServiceName);
          }

          foreach (var modification in licenseModifications)
          {
            if (modification.IsBeingAssigned != null)
            {
              string skuGuid = modification.Sku.SkuId.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
              errorMessageBuilder.Replace(skuGuid, modification.Sku.DisplayName);
            }
          }

          // The Graph error's inner exception, not the error itself, is kept as the cause of the
          // rewritten message.
          throw new M365Exception(errorMessageBuilder.ToString(), e.InnerException);

        }

        throw CreateM365Exception(e);
      }
    }

    public override M365Tenant GetTenantInfo()
    {
      OrganizationCollectionResponse organizationFetchResult;
      Organization organization;
      try
      {
        // Only the organization request is guarded by the permission check below; the SKU request
        // further down has its own check.
        organizationFetchResult = adClient.Organization.GetAsync().ExecuteSync();
      }
      catch (ODataError graphServiceException) when (graphServiceException.ResponseStatusCode == 403)
      {
        // The error can arise when MS Graph application does not have permission to get organization.
        // Check if this is results of incorrect permissions settings for the admin service application.

        var appCredential = credential as M365AppSecretTenantCredential;
        // Only app-secret credentials are checked. A null from HasUserReadWritePermission, like a
        // true, falls through to the generic error.
        if (appCredential != null)
        {
          M365TenantAppRightsValidator rightsValidator = new M365TenantAppRightsValidator(appCredential.AppId, adClient);
          bool? hasReadWritePermission = rightsValidator.HasUserReadWritePermission();
          if (hasReadWritePermission != null && !hasReadWritePermission.Value)
          {
            ServicePrincipal sp = GetServicePrincipalByAppId(appCredential.AppId);
            throw new M365Exception(string.Format(System.Globalization.CultureInfo.CurrentCulture,
              AccessControlStrings.ErrorAppNeedsUserReadWriteAllPermission,
              sp.AppDisplayName));
          }
        }
        throw CreateM365Exception(graphServiceException);
      }
      catch (Exception e)
      {
        throw CreateM365Exception(e);
      }

      // An empty organization list gets its own message rather than failing on the index below.
      if (organizationFetchResult?.Value == null || organizationFetchResult.Value.Count == 0)
      {
        throw new M365Exception(Microsoft365Strings.ErrorLoadTenantNoCompanyInfo);
      }

      // Only the first organization is used. Its Id must parse as a GUID, or the Guid constructor
      // throws FormatException.
      organization = organizationFetchResult.Value[0];
      Guid objectId = new Guid(organization.Id);
      string name = GetTenantNameSafe(organization.DisplayName);
      var directoryInfo = CreateCompanyInfo(organization);
      // SKUs and domains come from separate work done after the organization has loaded, so a SKU
      // failure fails the whole call.
      List<M365Sku> skus = FetchSubscribedSkus();
      List<M365Domain> domains = CreateDomains(organization);

      // The remaining constructor arguments are fixed values and are not read from Graph.
      return new M365Tenant(
        objectId, name, null,
        directoryInfo, -1, false, false, false, null, skus, domains,
        nationalCloud: nationalCloud.NationalCloud);
    }

    public override bool DoesUserAccountHasManagementRights(string userPrincipalName)
    {
      DirectoryObjectCollectionResponse memberOfCollection;
      try
      {
        // memberOf lists groups as well as roles; the visitor below considers only directory
        // roles.
        memberOfCollection = adClient.Users[userPrincipalName].MemberOf.GetAsync().ExecuteSync();
      }
      catch (Exception e)
      {
        throw CreateM365Exception(e);
      }
      
      DoesPrincipalAccountHasManagementRightsVisitor v = new DoesPrincipalAccountHasManagementRightsVisitor(this);
      v.VisitAll(memberOfCollection);
      return v.Result;
    }

    public override EntraIdAppRightsValidator GetRightsValidator(M365AppSecretTenantCredential appCredential)
    {
      // The organization supplies the display name for the new credential and the verified domains
      // used to find the initial domain name.
      var organization = GetOrganization();
      M365TenantCredential tenantCredentials = new M365AppSecretTenantCredential(appCredential.AppId, appCredential.GetSecret(),
        appCredential.TenantId, organization.DisplayName);

      // Guid.Parse throws FormatException when the credential's tenant id is not a GUID.
      var paramsForPSOnlineExecutor = new ExchangeOnlinePSCommandExecutorParams(Guid.Parse(appCredential.TenantId),
        GetInitialDomainName(organization.VerifiedDomains), tenantCredentials, new M365NationalCloudInfo(nationalCloud.NationalCloud));
      return new M365TenantAppRightsValidator(appCredential.AppId, adClient, paramsForPSOnlineExecutor);
    }

    public override string GetAppDisplayName(string appId)
    {
      // Gives null when no service principal, or more than one, matches the app id.
      return GetServicePrincipalByAppId(appId)?.AppDisplayName;
    }

    public override void RevokeM365SignInSessions(string objectId)
    {
      adClient.Users[objectId].RevokeSignInSessions.PostAsRevokeSignInSessionsPostResponseAsync()
        .ToComException().ExecuteSync();
    }

    public override void ResetM365Mfa(string objectId)
    {
      ResetM365MfaAzureADExecutor.Execute(objectId, adClient);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The client is disposed only on an explicit Dispose, not from a finalizer.
        this.adClient.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Shared by the object-id and UPN lookups, since Graph accepts either in the users/{id} path;
    /// treatBadRequestAsNotFound decides whether a 400 also means not found.
    /// </summary>
    private M365AccountInfo CreateAccountInfo(string userId, GetUserAccountOptions options, bool treatBadRequestAsNotFound)
    {
      string[] select = GetSelectPropsForGetUserRequest();
      M365AccountInfo accountInfo;
      User user;

      try
      {
        user = adClient.Users[userId].GetAsync(request =>
        {
          request.QueryParameters.Select = select;
        }).ExecuteSync();
        accountInfo = CreateAccountInfo(user);
      }
      catch (Exception e)
      {
        if (e is ODataError graphServiceException)
        {
          // A 404 always means not found; a 400 counts only for UPN lookups.
          if (graphServiceException.ResponseStatusCode == 404 || (treatBadRequestAsNotFound && graphServiceException.ResponseStatusCode == 400))
          {
            // Not found.
            return null;
          }
        }

        throw CreateM365Exception(e);
      }

      if ((options & GetUserAccountOptions.SkipLicenses) == 0)
      {
        FetchUserLicenses(user.Id, accountInfo.Licenses);
      }

      return accountInfo;
    }

    private ServicePrincipal GetServicePrincipalByAppId(string appId)
    {
      // A null appId is replaced before encoding because EncodeFilterLiteral reads val.Length.
      string filter = "appId eq '" + EncodeFilterLiteral(appId ?? string.Empty) + "'";
      ServicePrincipalCollectionResponse spFilterResult;
      try
      {
        spFilterResult = adClient.ServicePrincipals.GetAsync(request =>
        {
          request.QueryParameters.Filter = filter;
        }).Result;
      }
      catch (Exception e)
      {
        throw CreateM365Exception(e);
      }

      // Zero or several matches give null, so callers must allow for a missing principal.
      if (spFilterResult?.Value == null || spFilterResult.Value.Count != 1)
      {
        return null;
      }

      return spFilterResult.Value[0];
    }

    /// <summary>
    /// Lists the properties CreateAccountInfo(User) reads. Graph returns only selected properties,
    /// so a newly read field must also be added here or it stays null. A new array is returned on
    /// each call.
    /// </summary>
    private static string[] GetSelectPropsForGetUserRequest()
    {
      return new string[]
      {
        "id",
        "userPrincipalName",
        "accountEnabled",
        "usageLocation",
        "onPremisesLastSyncDateTime",
        "onPremisesImmutableId",
      };
    }

    private static M365AccountInfo CreateAccountInfo(User user)
    {
      // A missing AccountEnabled counts as sign-in blocked, the same as false.
      bool signInBlocked = user.AccountEnabled == null || !user.AccountEnabled.Value;
      DateTime? onPremisesLastSyncTime = null;
      if (user.OnPremisesLastSyncDateTime != null)
      {
        // The DateTimeOffset is converted to a UTC DateTime; a missing value stays null.
        onPremisesLastSyncTime = user.OnPremisesLastSyncDateTime.Value.UtcDateTime;
      }
      return new M365AccountInfo(user.UserPrincipalName, user.Id, user.UsageLocation, signInBlocked, user.OnPremisesImmutableId, onPremisesLastSyncTime);
    }

    /// <summary>
    /// Appends to the caller's list rather than replacing it, so a list that already has items
    /// keeps them.
    /// </summary>
    private void FetchUserLicenses(string objectId, IList<M365UserLicense> container)
    {
      Microsoft.Graph.Beta.Models.LicenseDetailsCollectionResponse licensesResponse;
      try
      {
        // Only the first response is requested here; the visitor follows any further pages.
        licensesResponse = adClient.Users[objectId].LicenseDetails.GetAsync().Result;
      }
      catch (Exception e)
      {
        throw CreateM365Exception(e);
      }
      AddLicensesVisitor v = new AddLicensesVisitor(container, this);
      v.VisitAll(licensesResponse);
    }

    /// <summary>
    /// AccountEnabled defaults to true when SignInBlocked is not given. MailNickname, which Graph
    /// requires when creating a user, is taken from the UPN.
    /// </summary>
    private User ToUser(CreateM365UserAccountProperties properties)
    {
      User user = new User()
      {
        DisplayName = properties.DisplayName,
        OnPremisesImmutableId = properties.ImmutableId,
        UserPrincipalName = properties.UserPrincipalName,
      };

      if (properties.Location != null)
      {
        user.UsageLocation = properties.Location;
      }
      if (properties.SignInBlocked != null)
      {
        user.AccountEnabled = !properties.SignInBlocked;
      }
      else
      {
        user.AccountEnabled = true;
      }

      user.MailNickname = ExtractMailNickname(properties.UserPrincipalName);

      return user;
    }

    /// <summary>
    /// Minimum and maximum are both length, so the password is exactly that long. The character
    /// sets leave out some letters, and the digits 0 and 1.
    /// </summary>
    private static string GeneratePassword(int length)
    {
      const string lowercase = "abcdefgijkmnopqrstwxyz";
      const string upperCase = "ABCDEFGHJKLMNPQRSTWXYZ";
      const string special = "@#$%^&*-_";
      const string numbers = "23456789";

      return PasswordGenerator.Generate(length, length, upperCase, lowercase, special, numbers, null);
    }

    /// <summary>
    /// Keys compare case-insensitively. When a plan name appears in several SKUs, the first GUID
    /// seen is kept.
    /// </summary>
    private Dictionary<string, Guid> GetServiceName2GuidMap()
    {
      try
      {
        var visitor = new CollectSubscribedServicesVisitor(this);
        visitor.VisitAll(adClient.SubscribedSkus.GetAsync().ExecuteSync());
        return visitor.Result;
      }
      catch (Exception e)
      {
        throw CreateM365Exception(e);
      }
    }

    private static AdmM365TenantCompanyInfo CreateCompanyInfo(Organization organization)
    {
      AdmM365TenantCompanyInfo info = new AdmM365TenantCompanyInfo();

      info.City = organization.City;
      info.Country = organization.Country;
      info.CountryLetterCode = organization.CountryLetterCode;
      if (organization.OnPremisesSyncEnabled != null)
      {
        info.DirectorySynchronizationEnabled = organization.OnPremisesSyncEnabled.Value;
      }
      if (organization.OnPremisesLastSyncDateTime != null)
      {
        info.LastDirSyncTime = organization.OnPremisesLastSyncDateTime.Value.UtcDateTime;
      }
      if (organization.MarketingNotificationEmails != null)
      {
        // Copied into a new array so the info object does not share Graph's collection.
        info.MarketingNotificationEmails = new List<string>(organization.MarketingNotificationEmails).ToArray();
      }
      info.OrganizationName = organization.DisplayName;
      info.PostalCode = organization.PostalCode;
      info.PreferredLanguage = organization.PreferredLanguage;
      info.State = organization.State;
      info.Street = organization.Street;
      if (organization.TechnicalNotificationMails != null)
      {
        info.TechnicalNotificationEmails = new List<string>(organization.TechnicalNotificationMails).ToArray();
      }
      if (organization.BusinessPhones != null)
      {
        // Only the first business phone is kept; an empty list gives null.
        info.TelephoneNumber = organization.BusinessPhones.FirstOrDefault();
      }

      return info;
    }

    private List<M365Sku> FetchSubscribedSkus()
    {
      Microsoft.Graph.Beta.Models.SubscribedSkuCollectionResponse data;

      try
      {
        // Result rethrows failures wrapped in AggregateException, which CreateM365Exception
        // unwraps.
        data = adClient.SubscribedSkus.GetAsync().Result;
      }
      catch (Exception e)
      {
        // Any failure, not only a permission error, triggers the rights check for app-secret
        // credentials. If the app cannot read SKUs, a permission-specific message replaces the raw
        // error.
        var appCredential = credential as M365AppSecretTenantCredential;
        if (appCredential != null)
        {
          M365TenantAppRightsValidator rightsValidator = new M365TenantAppRightsValidator(appCredential.AppId, adClient);
          if (!rightsValidator.CanReadSku())
          {
            ServicePrincipal sp = GetServicePrincipalByAppId(appCredential.AppId);
            throw new M365Exception(string.Format(System.Globalization.CultureInfo.CurrentCulture,
              AccessControlStrings.ErrorAppDoesNotHaveLicenseAssignmentReadPermission,
              sp.AppDisplayName));
          }
        }

        throw CreateM365Exception(e);
      }

      CollectSubscribedSkusVisitor v = new CollectSubscribedSkusVisitor(this);
      v.VisitAll(data);
      return v.Skus;
    }

    /// <summary>
    /// Every domain is marked Verified because the list is the organization's VerifiedDomains; a
    /// null IsDefault or IsInitial counts as false. A null list gives an empty result.
    /// </summary>
    private static List<M365Domain> CreateDomains(Organization organization)
    {
      try
      {
        List<M365Domain> result = new List<M365Domain>();
        if (organization.VerifiedDomains != null)
        {
          foreach (var graphDomain in organization.VerifiedDomains)
          {
            bool isDefault = false;
            if (graphDomain.IsDefault != null)
            {
              isDefault = graphDomain.IsDefault.Value;
            }
            bool isInitial = false;
            if (graphDomain.IsInitial != null)
            {
              isInitial = graphDomain.IsInitial.Value;
            }

            M365Domain domain = new M365Domain(graphDomain.Name, isDefault, M365DomainStatus.Verified, isInitial);
            result.Add(domain);
          }
        }

        return result;
      }
      catch (Exception e)
      {
        throw CreateM365Exception(e);
      }
    }

    /// <summary>
    /// Doubles each single quote for an OData string literal, so it's becomes it''s. val must not
    /// be null.
    /// </summary>
    private static string EncodeFilterLiteral(string val)
    {
      StringBuilder b = new StringBuilder(val.Length);
      foreach (char c in val)
      {
        if (c == '\'')
        {
          b.Append('\'');
        }
        b.Append(c);
      }
      return b.ToString();
    }

    /// <summary>
    /// Returns the exception for the caller to throw, except for an ObjectConflict detail, which it
    /// throws itself; callers write throw in front either way, so the effect is the same.
    /// </summary>
    private static M365Exception CreateM365Exception(Exception origE)
    {
      var e = ExtractSourceException(origE);
      if (e is ODataError graphServiceException && graphServiceException.Error != null)
      {
        // Graph's own error message is preferred, falling back to the exception's message when it
        // is empty.
        string errorMessage = graphServiceException.Error.Message;
        if (string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = e.Message;
        }
        if (graphServiceException.Error.Details != null)
        {
          var detail = graphServiceException.Error.Details.FirstOrDefault();
          if (detail != null)
          {
            // Only the first detail is checked, with its code compared case-insensitively.
            if (System.StringComparer.OrdinalIgnoreCase.Equals(detail.Code, "ObjectConflict"))
            {
              throw new M365Exception(graphServiceException.Error.Message, M365ErrorCode.ObjectConflict);
            }
          }
        }
        
        return new M365Exception(errorMessage);
      }

      // An M365Exception coming out of a Graph call is reworded with the connect-error template.
      if (e is M365Exception m365exception)
      {
        return new M365Exception(string.Format(System.Globalization.CultureInfo.CurrentCulture,
          Microsoft365Strings.ErrorConnectM365Template, m365exception.Message));
      }
      return new M365Exception(e.Message);
    }

    /// <summary>
    /// For AggregateException, GetBaseException gives the innermost cause. When that cause wraps an
    /// M365Exception, the wrapped M365Exception is returned instead, so its own message is kept.
    /// </summary>
    private static Exception ExtractSourceException(Exception e)
    {
      if (e is AggregateException)
      {
        var eb = e.GetBaseException();
        if (eb.InnerException is M365Exception)
        {
          return eb.InnerException;
        }
        return eb;
      }
      return e;
    }

    /// <summary>
    /// Returns the text before the first '@'; a UPN without '@' is returned whole.
    /// </summary>
    private static string ExtractMailNickname(string userPrincipalName)
    {
      StringBuilder b = new StringBuilder(userPrincipalName.Length);
      foreach (char c in userPrincipalName)
      {
        if (c == '@')
        {
          break;
        }
        b.Append(c);
      }
      return b.ToString();
    }

    private static bool IsUserPrincipalNameValid(string userPrincipalName)
    {
      // See: https://learn.microsoft.com/en-au/windows/win32/ad/naming-properties#userprincipalname

      bool atFound = false;
      
      for(int i = 0; i < userPrincipalName.Length; i++)
      {
        char c = userPrincipalName[i];
        if ('A' <= c && c <= 'Z' || 'a' <= c && c <= 'z' || '0' <= c && c <= '9')
        {
          continue;
        }
        if (c == '_' || c == '-' || c == '\'')
        {
          continue;
        }
        if (c == '.')
        {
          // Dot can not be first or last character.
          if (i == 0 || i == userPrincipalName.Length - 1)
          {
            return false;
          }
          // Indexing at i + 1 is in range because the check above has already ruled out the last
          // position.
          if (userPrincipalName[i + 1] == '@')
          {
            return false;
          }
          continue;
        }
        if (c == '@')
        {
          // A second '@' makes the UPN invalid.
          if (atFound)
          {
            return false;
          }
          if (i == 0 || i == userPrincipalName.Length - 1)
          {
            return false;
          }
          atFound = true;
          continue;
        }

        // Any other character, including spaces and non-ASCII letters, rejects the UPN.
        return false;
      }

      // A UPN with no '@' at all, such as jane.doe, is invalid.
      if (!atFound)
      {
        return false;
      }

      return true;
    }

    private Organization GetOrganization()
    {
      // Failures here pass through ToComException rather than CreateM365Exception.
      var fetchResult = adClient.Organization.GetAsync().ToComException().ExecuteSync();
      if (fetchResult.Value.Count == 0)
      {
        throw new M365Exception(Microsoft365Strings.ErrorLoadTenantNoCompanyInfo);
      }
      return fetchResult.Value[0];
    }

    /// <summary>
    /// Returns the name of the first domain flagged initial, or null if none is.
    /// </summary>
    private static string GetInitialDomainName(IEnumerable<VerifiedDomain> domains)
    {
      foreach (var domain in domains)
      {
        if ((domain.IsInitial != null) && domain.IsInitial.Value)
        {
          return domain.Name;
        }
      }

      return null;
    }

    /// <summary>
    /// Example: when adding licenses, a 400 is retried while retryCount is at most 3; a 409 is
    /// retried whether adding or not; any other status ends the retries. MaxRetry caps the total at
    /// 4.
    /// </summary>
    private Microsoft.Kiota.Http.HttpClientLibrary.Middleware.Options.RetryHandlerOption CreateRetryOptionForSetLicenses(bool retryIfBadRequest)
    {
      // See: Graph does not support fully changing the number of retries, see Max 4 retries in https://learn.microsoft.com/en-us/graph/throttling
      const int maxRetryCount = 4;

      Microsoft.Kiota.Http.HttpClientLibrary.Middleware.Options.RetryHandlerOption retryOption =
        new Microsoft.Kiota.Http.HttpClientLibrary.Middleware.Options.RetryHandlerOption
        {
          MaxRetry = maxRetryCount,
          ShouldRetry = (int delay, int retryCount, System.Net.Http.HttpResponseMessage response) =>
          {
            if (retryIfBadRequest && response.StatusCode == System.Net.HttpStatusCode.BadRequest && retryCount <= maxRetryCount - 1)
            {
              return true;
            }
            if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
            {
              return true;
            }
            return false;
          },
        };
      return retryOption;
    }

    private void SaveUserLicensesToAzureADDomainStore(User user, List<AssignedLicense> addedLicenses, List<Guid?> removedLicenses)
    {
      // Nothing is stored when no managed domain matches the tenant or the domain is not
      // operating.
      AzureADManagedDomain domain = TryGetAzureADDomain();
      if (domain == null || !domain.Status.IsOperating)
      {
        return;
      }

      if (user.AssignedLicenses == null)
      {
        // Populate licenses for user.
        AzureADObjectBackendStore store = new AzureADObjectBackendStore(domain);
        // Only AssignedLicenses is loaded from the store; a user missing there starts from an
        // empty list.
        var userWithLicenses = store.GetAzureUser(user.Id, x => x.AssignedLicenses);
        user.AssignedLicenses = userWithLicenses?.AssignedLicenses ?? new List<AssignedLicense>();
      }

      // Add/update license. Existing license will be replaced. Service plans might be different and that is fine.
      foreach (AssignedLicense assignedLicense in addedLicenses)
      {
        // There must be sku id, otherwise updating such a license is useless.
        if (assignedLicense.SkuId != null)
        {
          // Update a license if it exists in the list.
          bool replacedExistingLicense = false;
          // Matching is by SKU id, and only the first match is replaced.
          for (int i = 0; i < user.AssignedLicenses.Count; i++)
          {
            if (user.AssignedLicenses[i].SkuId != null)
            {
              Guid skuId = user.AssignedLicenses[i].SkuId.Value;
              if (skuId.Equals(assignedLicense.SkuId.Value))
              {
                user.AssignedLicenses[i] = assignedLicense;
                replacedExistingLicense = true;
                break;
              }
            }
          }

          // Add a new license in case of absence.
          if (!replacedExistingLicense)
          {
            user.AssignedLicenses.Add(assignedLicense);
          }
        }
      }

      // For each removed SKU, only the first license with that id is removed.
      foreach (Guid? guid in removedLicenses)
      {
        if (guid != null)
        {
          for (int i = 0; i < user.AssignedLicenses.Count; i++)
          {
            if (user.AssignedLicenses[i].SkuId != null)
            {
              Guid skuId = user.AssignedLicenses[i].SkuId.Value;
              if (skuId.Equals(guid.Value))
              {
                user.AssignedLicenses.RemoveAt(i);
                break;
              }
            }
          }
        }
      }

      // Only AssignedLicenses is named for the save, so the merged license list is what the store
      // receives.
      SaveUserToAzureADDomainStore(domain, user, x => x.AssignedLicenses);
    }

    private void SaveUserToAzureADDomainStore(User user, Expression<Func<User, object>> selectExpression)
    {
      // Skips the save when no operating Azure AD domain matches the tenant, so local mirroring is
      // optional for create.
      AzureADManagedDomain domain = TryGetAzureADDomain();
      if (domain == null || !domain.Status.IsOperating)
      {
        return;
      }
      SaveUserToAzureADDomainStore(domain, user, selectExpression);
    }

    private void SaveUserToAzureADDomainStore(AzureADManagedDomain azureDomain, User user, Expression<Func<User, object>> selectExpression)
    {
      AzureADObjectBackendStore store = new AzureADObjectBackendStore(azureDomain);
      // WhenChangedToSet stamps the save with the current UTC time.
      SaveAzureADUserContext irContext = new SaveAzureADUserContext(azureDomain,
        selectExpression, false, false, System.Threading.CancellationToken.None)
      {
        WhenChangedToSet = DateTime.UtcNow
      };
      store.SaveUsers(new List<User>(1) { user }, irContext);

      // The hybrid attribute fill runs only for users linked to an on-premises object through an
      // immutable id.
      if (user.OnPremisesImmutableId != null)
      {
        // Populate non-editable hybrid attributes without waiting inbound SmartSync tick
        store.OnPremiseAttributesSyncer.FillMissingAttributes(new[] { user.Id }, SyncOnPremiseAttributesOptions.None, System.Threading.CancellationToken.None);
      }
    }

    /// <summary>
    /// The credential's tenant id is looked up as a GUID when it parses as one, otherwise as text.
    /// The cast below throws InvalidCastException if the domain found is not an
    /// AzureADManagedDomain.
    /// </summary>
    private AzureADManagedDomain TryGetAzureADDomain()
    {
      ManagedDomain managedDomain;
      string tenantIdText = credential.ExtractTenantId();
      if (Guid.TryParse(tenantIdText, out Guid tenantId))
      {
        if (!ManagedDomainServices.TryGetManagedDomain(tenantId, out managedDomain))
        {
          return null;
        }
      }
      else
      {
        if (!ManagedDomainServices.TryGetManagedDomain(tenantIdText, out managedDomain))
        {
          return null;
        }
      }
      return (AzureADManagedDomain)managedDomain;
    }

    /// <summary>
    /// Base visitor for visiting results returned by GraphServiceClient. Use to visit all pages.
    /// </summary>
    /// <typeparam name="TCollection"></typeparam>
    /// <typeparam name="TItem"></typeparam>
    private abstract class PagedCollectionVisitor<TCollection, TItem> where TCollection : IParsable, IAdditionalDataHolder, new()
    {
      /// <summary>
      /// Gives subclasses access to the outer API, whose Graph client the page iterator needs.
      /// </summary>
      protected readonly GraphM365Api Api;

      protected PagedCollectionVisitor(GraphM365Api api)
      {
        Api = api;
      }

      /// <summary>
      /// Returning true continues paging; returning false stops the PageIterator early.
      /// </summary>
      protected abstract bool Visit(TItem item);

      /// <summary>
      /// Walks the given page and follows next-page links through Graph's PageIterator, calling
      /// Visit for each item; errors from any page are converted to M365Exception.
      /// </summary>
      public void VisitAll(TCollection collection)
      {
        // NOTE: GraphServiceClient could NOT be used to execute sync operations in AD module:
        //  does not work correctly regarding exception handling.

        var pageIterator = Microsoft.Graph.PageIterator<TItem, TCollection>.CreatePageIterator(Api.adClient, collection, Visit);
        try
        {
          pageIterator.IterateAsync().ExecuteSync();
        }
        catch (Exception e)
        {
          throw CreateM365Exception(e);
        }
      }
    }

    private class AddLicensesVisitor : PagedCollectionVisitor<Microsoft.Graph.Beta.Models.LicenseDetailsCollectionResponse, Microsoft.Graph.Beta.Models.LicenseDetails>
    {
      private readonly IList<M365UserLicense> licenses;

      public AddLicensesVisitor(IList<M365UserLicense> licenses, GraphM365Api api)
        : base(api)
      {
        this.licenses = licenses;
      }

      /// <summary>
      /// Each license detail becomes one M365UserLicense named by its SKU part number; a null
      /// ServicePlans gives an empty service list.
      /// </summary>
      protected override bool Visit(Microsoft.Graph.Beta.Models.LicenseDetails item)
      {
        List<AdmM365Service> services = new List<AdmM365Service>();
        if (item.ServicePlans != null)
        {
          foreach (Microsoft.Graph.Beta.Models.ServicePlanInfo info in item.ServicePlans)
          {
            bool enabled = provisioningStatusDisabled != info.ProvisioningStatus;
            AdmM365Service service = new AdmM365Service(info.ServicePlanName, enabled, false);
            services.Add(service);
          }
        }

        M365UserLicense license = new M365UserLicense(item.SkuPartNumber, services);
        licenses.Add(license);

        return true;
      }
    }

    private class CollectSubscribedSkusVisitor : PagedCollectionVisitor<Microsoft.Graph.Beta.Models.SubscribedSkuCollectionResponse, Microsoft.Graph.Beta.Models.SubscribedSku>
    {
      private readonly List<M365Sku> skus = new List<M365Sku>();

      public CollectSubscribedSkusVisitor(GraphM365Api api)
        : base(api)
      {
      }

      protected override bool Visit(Microsoft.Graph.Beta.Models.SubscribedSku item)
      {
        // The AppliesTo comparison is case-insensitive.
        if (!System.StringComparer.OrdinalIgnoreCase.Equals(item.AppliesTo, "User"))
        {
          // Include only user licenses.
          return true;
        }

        IList<AdmM365Service> services;

        // Fill services.
        if (item.ServicePlans != null)
        {
          services = new List<AdmM365Service>();
          foreach (ServicePlanInfo info in item.ServicePlans)
          {
            // Plans that ShouldServiceBeIgnored matches are left out. The last constructor flag is
            // set when the plan's AppliesTo is not User.
            if (!ShouldServiceBeIgnored(info.ServicePlanName))
            {
              AdmM365Service service = new AdmM365Service(info.ServicePlanName, true,
                !System.StringComparer.OrdinalIgnoreCase.Equals(info.AppliesTo, "User"));
              services.Add(service);
            }
          }
        }
        else
        {
          services = Array.Empty<AdmM365Service>();
        }

        // Example: Enabled 20, Warning 5 and ConsumedUnits 30 give total 25 and used 25, because
        // used is capped at total.
        int total = 0;
        if (item.PrepaidUnits != null)
        {
          if (item.PrepaidUnits.Enabled != null)
          {
            total += item.PrepaidUnits.Enabled.Value;
          }
        }
        if (item.PrepaidUnits != null)
        {
          if (item.PrepaidUnits.Warning != null)
          {
            total += item.PrepaidUnits.Warning.Value;
          }
        }

        int used = 0;
        if (item.ConsumedUnits != null)
        {
          used = item.ConsumedUnits.Value;
        }
        if (used > total)
        {
          used = total;
        }

        // SKUs without an id are skipped after counting, and paging continues.
        if (item.SkuId == null)
        {
          return true;
        }

        // The display name is left empty here.
        M365Sku sku = new M365Sku(
            item.SkuId.Value,
            string.Empty,
            item.SkuPartNumber,
            total,
            used,
            null,
            true,
            services);
        skus.Add(sku);
        
        return true;
      }

      public List<M365Sku> Skus
      {
        get { return skus; }
      }
    }

    private class CollectSubscribedServicesVisitor : PagedCollectionVisitor<Microsoft.Graph.Beta.Models.SubscribedSkuCollectionResponse, Microsoft.Graph.Beta.Models.SubscribedSku>
    {
      private readonly Dictionary<string, Guid> result = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);

      public CollectSubscribedServicesVisitor(GraphM365Api api)
        : base(api)
      {
      }

      protected override bool Visit(Microsoft.Graph.Beta.Models.SubscribedSku item)
      {
        if (item.ServicePlans == null)
        {
          return true;
        }

        foreach (ServicePlanInfo servicePlanInfo in item.ServicePlans)
        {
          if (servicePlanInfo.ServicePlanId != null && servicePlanInfo.ServicePlanName != null)
          {
            // The first GUID seen for a plan name wins; later duplicates are ignored.
            if (!result.TryGetValue(servicePlanInfo.ServicePlanName, out _))
            {
              result.Add(servicePlanInfo.ServicePlanName, servicePlanInfo.ServicePlanId.Value);
            }
          }
        }

        return true;
      }

      public Dictionary<string, Guid> Result => result;
    }

    /// <summary>
    /// Visitor class to check if a user has management rights.<br/>
    /// To have management rights a user has to be assigned 'Company administratos' (fully) role or
    /// <br/> both 'User acount administrator' and 'Exchange management administrator' roles.
    /// </summary>
    private class DoesPrincipalAccountHasManagementRightsVisitor : PagedCollectionVisitor<Microsoft.Graph.Beta.Models.DirectoryObjectCollectionResponse, Microsoft.Graph.Beta.Models.DirectoryObject>
    {
      private bool result;
      private bool isUserAccountAdmin;
      private bool isExchangeAdmin;

      public DoesPrincipalAccountHasManagementRightsVisitor(GraphM365Api api)
        : base(api)
      {
      }

      protected override bool Visit(Microsoft.Graph.Beta.Models.DirectoryObject item)
      {
        // Groups and other non-role objects are skipped.
        if (!(item is Microsoft.Graph.Beta.Models.DirectoryRole directoryRole))
        {
          return true;
        }

        // Check 'RoleTemplateId' correctness.
        if (!Guid.TryParse(directoryRole.RoleTemplateId, out Guid roleId))
        {
          return true;
        }

        // 'Company administratos' (fully) right.
        if (roleId == M365RoleIds.CompanyAdministrator)
        {
          result = true;
          // Returning false stops paging, since the answer is already known.
          return false;
        }

        // 'User account administrator' and 'Exchange admin' rights together (As admin center does).
        if (roleId == M365RoleIds.UserAccountAdministrator)
        {
          isUserAccountAdmin = true;
        }

        if (roleId == M365RoleIds.ExchangeServiceAdministrator)
        {
          isExchangeAdmin = true;
        }

        // Both flags persist across pages, so the two roles may be found on different pages.
        if (isExchangeAdmin && isUserAccountAdmin)
        {
          result = true;
          return false;
        }
        return true;
      }

      public bool Result => result;
    }
  }
}
