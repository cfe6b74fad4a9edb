/*
 * Pairs a target recipient with a set of mail parameters and rejects parameters whose category
 * conflicts with the recipient's. It describes itself with either a mailbox-settings or a
 * mail-settings template.
 */
using System.Globalization;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Utils;

using IADs = Daldalio.Adaxes.Interop.Adsi.IADs;
using ActionNameTemplates = Daldalio.Adaxes.Resources.ActionNameTemplates;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
  internal class SetMailParametersOperation : MailParametersOperationBase
  {
    private readonly AdmExchangeMailParameters mailParameters;

    public SetMailParametersOperation(IAdmObject targetObject, AdmExchangeMailParameters mailParameters):
      base(targetObject)
    {
      // Runs after the base constructor, so MailParametersType already holds the category derived
      // from the recipient type.
      ValidateMailParameters(mailParameters);
      this.mailParameters = mailParameters;
    }

    public override string ToString()
    {
      string displayName = BuildTargetObjectDisplayName();

      string template;
      // Resource mailboxes share the mailbox-settings wording with ordinary mailboxes; groups and
      // contacts get the general mail-settings wording.
      if (this.MailParametersType == Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX || 
          this.MailParametersType == Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX)
      {
        template = ActionNameTemplates.ModifyMailBoxSettingsPresentCapitalized;
      }
      else
      {
        template = ActionNameTemplates.ModifyMailSettingsPresentCapitalized;
      }
      
      return string.Format(CultureInfo.CurrentCulture, template, displayName);
    }

    public AdmExchangeMailParameters MailParameters
    {
      get { return mailParameters; }
    }

    /// <summary>
    /// Only two pairings are refused: mailbox parameters on a mail user or mail contact, and
    /// contact parameters on a mailbox. Other combinations, such as group parameters or any
    /// parameters on a resource mailbox, pass without a check.
    /// </summary>
    private void ValidateMailParameters(AdmExchangeMailParameters mailParameters)
    {
      // check if parameters match recipient type
      if (mailParameters.ParametersType == Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX && 
          this.MailParametersType == Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT)
      {
        throw new NotExchangeRecipientException(Adaxes.Resources.Strings.ErrorUserHasNoMailbox);
      }
      if (mailParameters.ParametersType == Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT && 
          this.MailParametersType == Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX)
      {
        throw new NotExchangeRecipientException(Adaxes.Resources.Strings.ErrorOperationParametersIsSupportedForMailEnabledUsersNotMailboxUsers);
      }
    }
	}
}
