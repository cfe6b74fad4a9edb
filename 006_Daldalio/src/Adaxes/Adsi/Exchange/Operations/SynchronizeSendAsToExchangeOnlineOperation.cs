/*
 * Takes an on-premises recipient and pairs it with the Exchange Online organization it maps to. It
 * throws NotExchangeRecipientException when the recipient is not on-premises or when no online
 * organization is found.
 */
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
  /// <summary>
  /// Operation that synchronize the SendAs permissions for Exchange Online.
  /// </summary>
	internal class SynchronizeSendAsToExchangeOnlineOperation: TargetObjectExchangeOperation
	{
    private readonly ExchangeOrganization exchangeOrganization;

    public SynchronizeSendAsToExchangeOnlineOperation(IAdmObject targetObject)
      : base(targetObject)
    {
      if (this.RecipientInfo.Organization.Location != ExchangeLocation.OnPremise)
      {
        throw new NotExchangeRecipientException();
      }

      this.exchangeOrganization = ((IExchangeRecipient)targetObject).GetOrganization(ExchangeLocation.ExchangeOnline);
      if (this.exchangeOrganization == null)
      {
        // The error names the target object as passed in, not the pure recipient.
        string targetName = ObjectNameHelper.GetConfigObjectNameForErrorMessage((Interop.Adsi.IADs)targetObject);
        throw new NotExchangeRecipientException(
          string.Format(
            System.Globalization.CultureInfo.CurrentCulture, 
            Adaxes.Resources.AdsiStrings.ErrorStampExchangeOnlinePropertiesTemplate, 
            targetName
          )
        );
      }
    }

    /// <summary>
    /// Overrides the base so the operation reports the Exchange Online organization instead of the
    /// recipient's own on-premises one.
    /// </summary>
    public override ExchangeOrganization ExchangeOrganization
    {
      get { return exchangeOrganization; }
    }
  }
}
