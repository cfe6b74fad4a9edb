/*
 * Base for operations that change mail settings. At construction it sorts the target's recipient
 * type into one of four mail-parameter categories and records the recipient's Exchange version.
 * Inheritors read MailParametersType to choose their validation and text, may overwrite it through
 * the protected setter, and can call ReInitMailParametersType after the recipient changes.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using IADs = Daldalio.Adaxes.Interop.Adsi.IADs;
using ActionNameTemplates = Daldalio.Adaxes.Resources.ActionNameTemplates;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
  internal abstract class MailParametersOperationBase: TargetObjectExchangeOperation
	{
    private Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM mailParametersType;
    private readonly Interop.Adsi.Exchange.ADM_EXCHANGE_VERSION recipientVersion;

    #region Construction

    protected MailParametersOperationBase(IAdmObject targetObject):
      base(targetObject)
    {
      mailParametersType = GetMailParametersType(RecipientInfo.RecipientType);
      // Captured once: ReInitMailParametersType does not refresh it, so after re-initialisation it
      // still reflects the original recipient info.
      recipientVersion = RecipientInfo.Version;
    }

    #endregion

    #region Public members

    /// <summary>
    /// Used to change operation if target\pure recipient was changed.
    /// </summary>
    public Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM MailParametersType
    {
      get { return mailParametersType; }

      // special for some inheritors setter to override determined value
      protected set { mailParametersType = value; }
    }

    public Interop.Adsi.Exchange.ADM_EXCHANGE_VERSION RecipientVersion
    {
      get { return recipientVersion; }
    }

    /// <summary>
    /// Re-reads recipient info from TargetObject (not PureRecipient), replaces RecipientInfo and
    /// recomputes the category. A null result throws, and a type outside the mapping throws
    /// NotExchangeRecipientException. PureRecipient is not re-bound.
    /// </summary>
    public void ReInitMailParametersType()
    {
      ExchangeRecipientInfo recipientInfo =
        ((IExchangeRecipient)TargetObject).GetRecipientInfo(
        GetExchangeRecipientInfoOptions.ThrowException);

      if (recipientInfo == null)
      {
        throw CreateExchangeNotAvailableInDomain(TargetObject);
      }

      this.RecipientInfo = recipientInfo;
      mailParametersType = GetMailParametersType(recipientInfo.RecipientType);
    }

    #endregion

    /// <summary>
    /// Mail users and mail contacts share the contact category. Room and equipment mailboxes get
    /// the resource category, and the other mailbox kinds get the mailbox category. Any other type,
    /// including None, throws, so the base constructor rejects objects that are not recipients.
    /// </summary>
    private static Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM GetMailParametersType(ExchangeRecipientType recipientType)
    {
      switch (recipientType)
      {
        case ExchangeRecipientType.MailGroup:
        case ExchangeRecipientType.UnifiedGroup:
          return Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP;

        case ExchangeRecipientType.MailUser:
        case ExchangeRecipientType.MailContact:
          return Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT;

        case ExchangeRecipientType.UserMailbox:
        case ExchangeRecipientType.SharedMailbox:
        case ExchangeRecipientType.LinkedMailbox:
        case ExchangeRecipientType.LinkedMailboxMasterAccount:
        case ExchangeRecipientType.PublicFolderMailbox:
        case ExchangeRecipientType.SystemMailbox:
          return Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX;

        case ExchangeRecipientType.RoomMailbox:
        case ExchangeRecipientType.EquipmentMailbox:
          return Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX;

        default:
          throw new NotExchangeRecipientException();
      }
    }
  }
}
