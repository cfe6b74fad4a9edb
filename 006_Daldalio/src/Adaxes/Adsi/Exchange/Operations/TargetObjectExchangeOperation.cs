/*
 * Base for Exchange operations on one directory object. The constructor obtains the object's
 * recipient info and throws when none is available. For a linked mailbox master account it binds
 * the linked mailbox as PureRecipient; otherwise PureRecipient is the target itself. Inheritors
 * call the static ThrowIf helpers from their own constructors once this state is set, and use
 * BuildTargetObjectDisplayName for their ToString text.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using DirectoryType =  Daldalio.Adaxes.Directory.DirectoryType;
using IADs = Daldalio.Adaxes.Interop.Adsi.IADs;
using ComHresult = Daldalio.Adaxes.Interop.ComHresult;
using AdsiResources = Daldalio.Adaxes.Resources.AdsiStrings;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
  /// <summary>
  /// Base class for Exchange operations applied to a single target object.
  /// </summary>
  internal abstract class TargetObjectExchangeOperation: ExchangeOperation
	{
    #region  Construction

    /// <summary>
    /// The default provider requires the target to implement IExchangeRecipient and asks for
    /// recipient info with the throwing option.
    /// </summary>
    protected TargetObjectExchangeOperation(IAdmObject targetObject) :
      this(targetObject,
      obj =>  ((IExchangeRecipient)obj).GetRecipientInfo(GetExchangeRecipientInfoOptions.ThrowException))
    {
    }

    protected TargetObjectExchangeOperation(IAdmObject targetObject, Func<IAdmObject, ExchangeRecipientInfo> recipientInfoProvider)
    {
      this.targetObject = targetObject ?? throw new ArgumentNullException("targetObject");
      this.recipientInfo = recipientInfoProvider.Invoke(targetObject);

      if (this.recipientInfo == null)
      {
        throw CreateExchangeNotAvailableInDomain(targetObject);
      }

      if (this.recipientInfo.RecipientType == ExchangeRecipientType.LinkedMailboxMasterAccount)
      {
        // Binds with the target's client context, so the linked mailbox is accessed under the same
        // context as the target.
        this.pureRecipient = AdmObjectBinder.BindToObject(
          this.RecipientInfo.LinkedMailboxPath, targetObject.ObjectInfo.ClientContext, false, null);
      }
      else
      {
        this.pureRecipient = targetObject;
      }
    }

    #endregion

    #region ExchangeOperation implementation

    /// <summary>
    /// Inheritors override this when the relevant organization differs from the recipient's, as the
    /// mail-enable and Exchange Online synchronization operations do.
    /// </summary>
    public override ExchangeOrganization ExchangeOrganization
    {
      get { return RecipientInfo.Organization; }
    }

    #endregion

    #region Public members

    public IAdmObject TargetObject
    {
      get { return this.targetObject; }
    }

    /// <summary>
    /// Recipient object that corresponds to linked mail account.
    /// If current Exchange recipient is 'pure' recipient, Pure
    /// recipient object is the same object as Target object.
    /// </summary>
    public IAdmObject PureRecipient
    {
      get { return this.pureRecipient; }
    }

    /// <summary>
    /// Returns recipient info for the target object (passed in constructor)
    /// </summary>
    public ExchangeRecipientInfo RecipientInfo
    {
      get { return this.recipientInfo; }
      // Protected so inheritors can replace the info after re-reading it. PureRecipient is fixed
      // at construction and is not updated along with it.
      protected set { this.recipientInfo = value; }
    }
    #endregion

    /// <summary>
    /// Names PureRecipient, so for a linked mailbox master account the text shows the linked
    /// mailbox object, with its type name and parent path.
    /// </summary>
    protected string BuildTargetObjectDisplayName()
    {
      return ObjectNameHelper.GetObjectName(
        (IADs)PureRecipient, 
        ObjectNameFormattingOptions.UseObjectTypeName | ObjectNameFormattingOptions.IncludeParentPath
      );
    }

    protected static void ThrowIfRecipientHasMailboxOrMailEnabled(ExchangeRecipientInfo recipientInfo)
    {
      // A type of None means the object is not yet a recipient, so it passes. Otherwise a
      // mail-enabled recipient is rejected before a mailbox owner is checked, and the first
      // matching message is reported.
      if (recipientInfo.RecipientType == ExchangeRecipientType.None)
      {
        // if not recipient, can do everything
        return;
      }
      
      if (recipientInfo.IsMailEnabled())
      {
        throw new DirectoryComException(
          Adaxes.Resources.Strings.ErrorExchangeRecipientTypeAlreadyMailEnabled,
          ComHresult.FromWin32(8245),
          null);
      }

      if (recipientInfo.IsMailboxEnabled())
      {
        throw new DirectoryComException(
          Adaxes.Resources.Strings.ErrorExchangeRecipientTypeAlreadyHasMailbox,
          ComHresult.FromWin32(8245),
          null);
      }
    }

    protected static void ThrowIfOrganizationIsExchangeOnline(ExchangeOrganization organization)
    {
      if (organization.Location == ExchangeLocation.ExchangeOnline)
      {
        throw new NotSupportedException(AdsiResources.ErrorOperationNotSupportedExchangeOnline);
      }
    }

    /// <summary>
    /// Azure AD objects get the same Exchange Online not-supported message.
    /// </summary>
    protected static void ThrowIfObjectFromAzureADDomain(IAdmObject admObj)
    {
      if (((IAdmTop)admObj).DirectoryType == DirectoryType.AzureAD)
      {
        throw new NotSupportedException(AdsiResources.ErrorOperationNotSupportedExchangeOnline);
      }
    }

    #region Internal members

    private readonly IAdmObject targetObject;
    private readonly IAdmObject pureRecipient; 
    private ExchangeRecipientInfo recipientInfo;

    #endregion
  }
}
