/*
 * Validates and captures the inputs needed to mail-enable a directory object, and fails early in
 * the constructor when any precondition is broken. The constructor rejects Azure AD objects and
 * objects that already have a mailbox or are mail-enabled. It then resolves the target
 * administrative group, either from an explicit path or as a default picked from the on-premises
 * organization, and checks that the group shares the recipient's forest and has servers. Finally
 * it validates the alias and the optional external address. The resulting values are exposed
 * through read-only properties, and ToString turns them into a localized action description.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;

using IADs = Daldalio.Adaxes.Interop.Adsi.IADs;
using ComHresult = Daldalio.Adaxes.Interop.ComHresult;
using ActionNameTemplates = Daldalio.Adaxes.Resources.ActionNameTemplates;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
  /// <summary>
  /// Represents operation that is used to mail-enable a recipient.
  /// </summary>
	internal class MailEnableOperation: TargetObjectExchangeOperation
	{
    /// <summary>
    /// Longest accepted address type: "X400" (4 characters) passes, and a 10-character type is
    /// rejected by ValidateEmailAddressType.
    /// </summary>
    private const int mailAddressTypeMaxLength = 9;

    private readonly ExchangeAdministrativeGroup administrativeGroup;
    private readonly string alias;
    private readonly string mailAddress;
    private readonly string mailAddressType;
    private readonly bool isRecipientGroup;

    #region Construction

    public MailEnableOperation(IAdmObject targetObject, string adminGroupPath, string alias, string mailAddress, string mailAddressType):
      this(targetObject, adminGroupPath, alias, mailAddress, mailAddressType, ExchangeConfigurationCache.Instance.ExchangeConfiguration)
    {
    }

    public MailEnableOperation(IAdmObject targetObject, string adminGroupPath, string alias, string mailAddress, string mailAddressType, ExchangeConfiguration exchangeConfiguration):
      base(targetObject)
    {
      ThrowIfObjectFromAzureADDomain(this.TargetObject);
      ThrowIfRecipientHasMailboxOrMailEnabled(RecipientInfo);
      // Resolved against PureRecipient, so for a linked mailbox master account the organization
      // and forest come from the linked mailbox object rather than from the account passed in.
      administrativeGroup = GetAdministrativeGroup(adminGroupPath, PureRecipient, exchangeConfiguration);

      ThrowIfAdminGroupIsInDifferentForest(PureRecipient, administrativeGroup);

      // A group with no servers is refused before the alias and address are examined.
      if (administrativeGroup.Servers.Count == 0)
      {
        throw new DirectoryComException(
          Adaxes.Resources.Strings.ErrorNoServersInExchangeAdminGroup, ComHresult.FromWin32(8245), null);
      }

      ExceptionHelper.ThrowIfNullOrEmpty(alias, "alias");
      AliasValidator.ValidateAlias(alias);
      this.alias = alias;
      
      // The type is validated as given and only the stored copy is upper-cased, so "smtp" is
      // stored as "SMTP"; validation compares case-insensitively either way.
      ValidateMailAddress(PureRecipient, mailAddress, mailAddressType);
      this.mailAddress = mailAddress;
      // When no type is given the field stays null, which matches mail-enabling without an
      // external address.
      if (!string.IsNullOrEmpty(mailAddressType))
      {
        this.mailAddressType = mailAddressType.ToUpper(CultureInfo.InvariantCulture);
      }

      // The directory class name is compared case-insensitively, so "Group" and "group" both set
      // the flag.
      this.isRecipientGroup = StringComparer.OrdinalIgnoreCase.Equals(((IADs)PureRecipient).Class, "group");
    }

    #endregion

    #region Public members

    public override ExchangeOrganization ExchangeOrganization
    {
      get { return administrativeGroup.Organization; }
    }

    /// <summary>
    /// The alias is always included. The external address and administrative group are appended
    /// only when present, each preceded by ", ", and the whole list fills the second slot of the
    /// action template.
    /// </summary>
    public override string ToString()
    {
      StringBuilder actionNameDetails = new StringBuilder();

      actionNameDetails.AppendFormat(
        CultureInfo.CurrentCulture,
        ActionNameTemplates.AliasTemplate,
        this.alias
      );

      if (!string.IsNullOrEmpty(mailAddress))
      {
        actionNameDetails.Append(", ");
        actionNameDetails.AppendFormat(
          CultureInfo.CurrentCulture,
          ActionNameTemplates.ExternalEmailAddressTemplate,
          this.mailAddress
        );
      }

      if (administrativeGroup != null)
      {
        actionNameDetails.Append(", ");
        actionNameDetails.AppendFormat(
          CultureInfo.CurrentCulture,
          ActionNameTemplates.AdministrativeGroupTemplate,
          administrativeGroup.Name
        );
      }

      return string.Format(CultureInfo.CurrentCulture,
        ActionNameTemplates.ExchangeMailEnablePresentSpecificCapitalized,
        BuildTargetObjectDisplayName(),
        actionNameDetails
      );
    }

    #endregion

    #region Public properties

    public ExchangeAdministrativeGroup AdministrativeGroup
    {
      get { return administrativeGroup; }
    }

    public string Alias
    {
      get { return this.alias; }
    }

    public string MailAddress
    {
      get { return this.mailAddress; }
    }

    public string MailAddressType
    {
      get { return this.mailAddressType; }
    }

    public bool IsRecipientGroup
    {
      get { return isRecipientGroup; }
    }

    #endregion

    #region Internal utilities

    /// <summary>
    /// When both values are empty, no external address is set and nothing is checked. When only the
    /// address is given, the missing type makes ValidateEmailAddressType throw
    /// ArgumentNullException. X400 and SMTP addresses get format checks and other types get none.
    /// The resulting proxy string, for example "SMTP:" followed by the address, must not belong to
    /// another recipient.
    /// </summary>
    private static void ValidateMailAddress(IAdmObject obj, string mailAddress, string mailAddressType)
    {
      // we can now mail-enable without providing email address/ email address type
      if (string.IsNullOrEmpty(mailAddress) && string.IsNullOrEmpty(mailAddressType))
      {
        return;
      }

      ValidateEmailAddressType(mailAddressType);

      if (StringComparer.OrdinalIgnoreCase.Equals(mailAddressType, "X400"))
      {
        AdmExchangeHelper.ValidateX400Address(mailAddress);
      }
      else if (StringComparer.OrdinalIgnoreCase.Equals(mailAddressType, "SMTP"))
      {
        AdmExchangeHelper.ValidateSmtpAddress(mailAddress);
      }

      string proxyAddress = mailAddressType + ":" + mailAddress;
      AdsPath existingAddress = null;
      // Any failure of the duplicate search is swallowed, so when the search cannot run the
      // address is accepted unchecked.
      try
      {
        existingAddress = FindRecipientWithProxyAddress(
          obj.AsNonPipelined(), 
          proxyAddress
        );
      }
      catch (Exception)
      {
        // check failed, suppress
      }

      // A match on the object itself is accepted, so an object that already carries this proxy
      // address does not conflict with itself.
      if (existingAddress != null && existingAddress != obj.ObjectInfo.Path)
      {
        throw new DirectoryComException(
          string.Format(CultureInfo.CurrentCulture,
            Adaxes.Resources.Strings.ErrorRecipientWithAddressAlreadyExistsTemplate,
            proxyAddress,
            ObjectNameHelper.GetObjectNameForErrorMessage(existingAddress)
          ),
          ComHresult.FromWin32(8245),
          null
        );
      }
    }

    /// <summary>
    /// With no path, an organization holding exactly one group uses that group even if it is
    /// legacy. With several groups, the first non-legacy group in enumeration order wins. If there
    /// are no groups, or all are legacy, control falls through to the second empty-path check and
    /// an ArgumentException is thrown. A given path is looked up directly, with no legacy
    /// filtering.
    /// </summary>
    private static ExchangeAdministrativeGroup GetAdministrativeGroup(string adminGroupPath, IAdmObject targetObject, ExchangeConfiguration exchangeConfiguration)
    {
      if (string.IsNullOrEmpty(adminGroupPath))
      {
        var onPremiseOrganization = exchangeConfiguration.Queries.GetOnPremiseOrganization(targetObject);
        if (onPremiseOrganization.AdministrativeGroups.Count == 1)
        {
          // single group can be\should be used if only one group exists
          return onPremiseOrganization.AdministrativeGroups[0];
        }
        foreach (var group in onPremiseOrganization.AdministrativeGroups)
        {
          if (!group.IsLegacyGroup)
          {
            // in organization with multiple administrative groups mail-enable with first non-legacy group
            return group;
          }
        }
      }

      if (string.IsNullOrEmpty(adminGroupPath))
      {
        throw new ArgumentException(
          Adaxes.Resources.Strings.ErrorCantMailEnableTargetAdminGroupNotSpecified);
      }

      return exchangeConfiguration.Queries.GetAdministrativeGroup(new AdsPath(adminGroupPath));
    }

    private static void ThrowIfAdminGroupIsInDifferentForest(IAdmObject recipient, ExchangeAdministrativeGroup administrativeGroup)
    {
      // The cast assumes the group's organization is on-premises; the recipient must belong to the
      // same forest as that organization.
      if (!((OnPremiseExchangeOrganization)administrativeGroup.Organization).IsObjectFromSameForest(recipient))
      {
        throw new DirectoryComException(
          string.Format(CultureInfo.CurrentCulture,
            Adaxes.Resources.Strings.ErrorAdminGroupInDifferentForestTemplate,
            administrativeGroup.Name,
            ObjectNameHelper.GetObjectNameForErrorMessage(recipient.ObjectInfo.Path)
          ),
          ComHresult.FromWin32(8245),
          null
        );
      }
    }

    /// <summary>
    /// Checks run in order and the first failure wins: empty, contains ':', only whitespace, longer
    /// than mailAddressTypeMaxLength, then any character at or above U+0080. For example, "SM TP"
    /// passes, while "SMTP:" fails on the colon before its length is checked.
    /// </summary>
    private static void ValidateEmailAddressType(string mailAddressType)
    {
      // shouldn't contain colon
      if (string.IsNullOrEmpty(mailAddressType))
      {
        throw new ArgumentNullException("mailAddressType");
      }

      if (mailAddressType.IndexOf(':') != -1)
      {
        throw new FormatException(Adaxes.Resources.Strings.ErrorEmailTypeContainsColon);
      }

      if (mailAddressType.Length != 0 && string.IsNullOrEmpty(mailAddressType.Trim()))
      {
        throw new FormatException(Adaxes.Resources.Strings.ErrorEmailTypeContainsOnlySpaces);
      }

      if (mailAddressType.Length > mailAddressTypeMaxLength)
      {
        throw new FormatException(string.Format(CultureInfo.CurrentCulture,
          Adaxes.Resources.Strings.ErrorEmailTypeLengthExceededTemplate, mailAddressTypeMaxLength));
      }

      // Matches only strings made entirely of characters below U+0080, that is, 7-bit ASCII.
      Regex asciiOnly = new Regex("^[^\u0080-\uffff]*$", RegexOptions.Compiled);
      if (!asciiOnly.IsMatch(mailAddressType))
      {
        throw new FormatException(Adaxes.Resources.Strings.ErrorEmailTypeNonAsciiChar);
      }
    }

    /// <summary>
    /// Searches for recipient with specified proxy address.
    /// If no suitable recipient exist, null is returned.
    /// </summary>
    private static AdsPath FindRecipientWithProxyAddress(IAdmObject obj, string proxyAddress)
    {
      if (obj == null || string.IsNullOrEmpty(proxyAddress))
      {
        return null;
      }

      ManagedDomain domain = ManagedDomainServices.GetManagedDomain(
        Adsi.Utils.AdsiHelper.GetObjectDomain(obj.ObjectInfo.Path));

      // Searches the default naming context of the object's own domain through the same server as
      // the object. It stops after one hit, because only the first match's path is used.
      var searchResults = DirectorySearcherBuilder.Default(
            new AdsPath("Adaxes", obj.ObjectInfo.Path.Server, domain.DefaultNamingContext))
            .SizeLimit(1)
            .Criteria(Daldalio.Adaxes.Directory.Criteria.Criteria.Create("proxyAddresses", new[] { proxyAddress }, "*")).Build();

      foreach (AdmSearchResult searchResult in searchResults)
      {
        return searchResult.AdsPath;
      }

      return null;
    }

    #endregion

  }
}
