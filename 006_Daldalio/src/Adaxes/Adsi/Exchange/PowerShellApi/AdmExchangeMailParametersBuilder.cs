/*
 * Base class for reading a recipient's Exchange mail parameters into an AdmExchangeMailParameters
 * object. Callers invoke BuildMailParameters, which first creates an empty, version-specific
 * parameters object through CreateEmptyMailParameters. It then lets the subclass's
 * BuildMailParametersCore fetch a property set and pass it to the shared helpers here.
 * BuildFromMailRecipientProperties registers the property set's object ids with the adapter's
 * converter and converts them in one batch before reading any field. It then copies the common
 * recipient fields and the mail-flow settings. BuildSendAsParameter reads Send-As rights from the
 * security descriptor, and the operation mode decides whether a failure throws or is stored on the
 * result.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

internal abstract class AdmExchangeMailParametersBuilder
{
    /// <summary>
    /// Name of the directory extended right used for Send-As. It is exposed to other classes in the
    /// assembly.
    /// </summary>
    internal const string SendAsExtendedRightName = "Send-As";
    private readonly IMailParametersExchangeApiAdapter apiAdapter;
    /// <summary>
    /// This stays null until BuildMailParameters runs. The protected helpers below all dereference
    /// it, so none of them may be called before that.
    /// </summary>
    private AdmExchangeMailParameters mailParameters;

    /// <summary>
    /// Pure get operation associated with builder.
    /// Can be used for storing inbetween build steps data.
    /// </summary>
    private readonly GetMailParametersOperation operation;

    protected AdmExchangeMailParametersBuilder(GetMailParametersOperation operation,
        IMailParametersExchangeApiAdapter apiAdapter)
    {
        this.operation = operation;
        this.apiAdapter = apiAdapter;
    }

    public AdmExchangeMailParameters MailParameters
    {
        get { return mailParameters; }
    }

    public GetMailParametersOperation Operation
    {
        get { return operation; }
    }

    protected IMailParametersExchangeApiAdapter ApiAdapter
    {
        get { return apiAdapter; }
    }

    /// <summary>
    /// The object must exist before the core step, because subclasses cast MailParameters and fill
    /// it. Each call starts from a fresh object for the adapter's API version.
    /// </summary>
    public void BuildMailParameters()
    {
        mailParameters = CreateEmptyMailParameters(ApiAdapter.ApiVersion);
        BuildMailParametersCore();
    }

    protected abstract AdmExchangeMailParameters CreateEmptyMailParameters(ADM_EXCHANGE_VERSION exchangeVersion);

    protected abstract void BuildMailParametersCore();

    protected void BuildFromMailRecipientProperties(MailRecipientPropertySet mailRecipientPropertySet)
    {
        // Every object id in the property set is registered and converted in one batch before any
        // field below is read.
        mailRecipientPropertySet.AddContainedObjectIdsToConverter(apiAdapter.ObjectReferenceConverter);
        apiAdapter.ObjectReferenceConverter.ConvertAllToObjectReferences();

        mailParameters.Alias = mailRecipientPropertySet.Alias;
        mailParameters.SimpleDisplayName = mailRecipientPropertySet.SimpleDisplayName;

        //Get Custom Attributes 
        for (int i = 1; i <= AdmExchangeCustomAttributes.MaxIndexInternal; i++)
        {
            // Every slot from 1 to MaxIndexInternal inclusive is set with whatever the property
            // set returns for that index.
            string customAttributeValue = mailRecipientPropertySet.GetCustomAttributeValue(i);
            mailParameters.CustomAttributesInternal.SetCustomAttribute(i, customAttributeValue);
        }

        //Get Email Addresses 
        if (mailRecipientPropertySet.EmailAddresses is not null)
        {
            // Each string is parsed into a proxy address. A null collection leaves
            // EmailAddressesInternal unset rather than empty.
            List<AdmExchangeProxyAddress> proxyAddresses = new List<AdmExchangeProxyAddress>();
            foreach (string emailAddress in mailRecipientPropertySet.EmailAddresses)
            {
                AdmExchangeProxyAddress proxyAddress = AdmExchangeProxyAddress.Parse(emailAddress);
                proxyAddresses.Add(proxyAddress);
            }

            // sort for being able to compare old and new modicied collections with Equals()
            proxyAddresses.Sort(new ExchangeProxyAddressProtocolBaseComparer());

            // The collection is initialized from the sorted array, so it starts out in the
            // comparer's order.
            AdmExchangeProxyAddressModificationCollection proxyAddressesModification =
                new AdmExchangeProxyAddressModificationCollection { OverrideOldValues = true };
            proxyAddressesModification.Init(proxyAddresses.ToArray());
            mailParameters.EmailAddressesInternal = proxyAddressesModification;
        }

        mailParameters.EmailAddressPolicyEnabled = mailRecipientPropertySet.EmailAddressPolicyEnabled;

        // This becomes null when there are no send-on-behalf entries, and never an empty
        // collection.
        mailParameters.GrantSendOnBehalfToInternal =
            ConvertToObjectReferences(mailRecipientPropertySet.GrantSendOnBehalfTo);

        mailParameters.HiddenFromExchangeAddressList = mailRecipientPropertySet.HiddenFromAddressListsEnabled;

        mailParameters.MailTip = mailRecipientPropertySet.MailTip;
        // Mail-flow settings are filled last, after the batch conversion at the top of this
        // method.
        PopulateMailFlowParameters(mailRecipientPropertySet);
    }

    protected void BuildSendAsParameter()
    {
        try
        {
            // Any failure while getting the descriptor or building the parameter is caught below.
            ADObjectSecurityDescriptor adObjectSecurityDescriptor =
                ApiAdapter.SecurityDescriptorProvider.GetADObjectSecurityDescriptor(Operation.PureRecipient);
            MailParameters.SendAsInternal = adObjectSecurityDescriptor.BuildSendAsParameter();
        }
        catch (Exception ex)
        {
            DirectoryComException exception =
                ExchangeApi.CreateGetParameterException(AdsiStrings.ErrorReadSendAsParameter, ex);
            // In SendAsOnly mode Send-As is the only value requested, so the error is thrown. In
            // any other mode it is stored on the result, and the rest of the parameters are still
            // returned.
            if (Operation.Mode == GetExchangeParameterMode.SendAsOnly)
            {
                throw exception;
            }

            MailParameters.GetSendAsException = exception;
        }
    }

    protected bool IsModeAllOrSpecified(GetExchangeParameterMode mode)
    {
        // For example, mode All matches every requested mode, while mode SendAsOnly matches only a
        // request for SendAsOnly.
        return operation.Mode == GetExchangeParameterMode.All || operation.Mode == mode;
    }

    internal static AdmByteQuantifiedSize ConvertToAdmByteQuantifiedSize(ByteQuantifiedSize? byteQuantifiedSize)
    {
        // A missing size becomes null. Otherwise the byte count is cast to long and wrapped.
        if (!byteQuantifiedSize.HasValue)
        {
            return null;
        }

        return new AdmByteQuantifiedSize((long) byteQuantifiedSize.Value.Bytes);
    }

    protected AdmObjectReferenceModificationCollection ConvertToObjectReferences(string[] apiSpecificObjectIds)
    {
        AdmObjectReference[] admObjectReferences =
            ApiAdapter.ObjectReferenceConverter.ConvertToObjectReferences(apiSpecificObjectIds);

        // A null result and an empty result both give null, so callers never receive an empty
        // collection.
        if (admObjectReferences is null || admObjectReferences.Length == 0)
        {
            return null;
        }

        AdmObjectReferenceModificationCollection admObjectReferencesModification =
            new AdmObjectReferenceModificationCollection { OverrideOldValues = true };
        admObjectReferencesModification.Init(admObjectReferences);
        return admObjectReferencesModification;
    }

    protected AdmExchangeConfigurationObjectReference ConvertToObjectReference(string objectName,
        ExchangeConfigurationObjectReferenceType configurationObjectReferenceType)
    {
        // A null or empty name yields no reference at all.
        if (String.IsNullOrEmpty(objectName))
        {
            return null;
        }

        AdmExchangeConfigurationObjectReference objectReference =
            new AdmExchangeConfigurationObjectReference(configurationObjectReferenceType);

        // The raw name is stored as an unknown id first. An object the organization cannot find
        // therefore still yields a reference that carries its name.
        objectReference.UnknownObjectId = objectName;

        // if we can get the real object, let's build the real object reference and change the value to this one
        if (Operation.ExchangeOrganization
            .TryGetObject(objectReference, out ExchangeConfigurationObject ecObject))
        {
            // When the object is found, a reference built from it replaces the name-only one and
            // keeps the same reference type.
            objectReference = new AdmExchangeConfigurationObjectReference(ecObject.BuildObjectReference(),
                configurationObjectReferenceType);
        }

        return objectReference;
    }

    #region Mail flow settings parameters

    /// <summary>
    /// The four groups of mail-flow settings are filled independently of each other, and each one
    /// writes into its own part of MailFlowSettingsInternal.
    /// </summary>
    private void PopulateMailFlowParameters(MailRecipientPropertySet mailRecipientPropertySet)
    {
        PopulateDeliveryOptionsParameters(mailRecipientPropertySet);
        PopulateMessageDeliveryRestrictions(mailRecipientPropertySet);
        PopulateMessageModerationParameters(mailRecipientPropertySet);
        PopulateMessageSizeRestrictions(mailRecipientPropertySet);
    }

    private void PopulateDeliveryOptionsParameters(MailRecipientPropertySet mailRecipientPropertySet)
    {
        // Only mailbox property sets carry forwarding fields. For any other recipient the as-cast
        // gives null, and only the recipient limits are set.
        MailboxPropertySet mailboxPropertySet = mailRecipientPropertySet as MailboxPropertySet;

        // mailbox specific fields
        AdmExchangeDeliveryOptions deliveryOptions =
            mailParameters.MailFlowSettingsInternal.DeliveryOptionsInternal;
        if (mailboxPropertySet is not null)
        {
            deliveryOptions.DeliverToMailboxAndForward = mailboxPropertySet.DeliverToMailboxAndForward;

            // A forwarding recipient takes precedence. The SMTP forwarding address is used only
            // when no forwarding address is set.
            if (!string.IsNullOrEmpty(mailboxPropertySet.ForwardingAddress))
            {
                deliveryOptions.ForwardingAddressInternal =
                    ApiAdapter.ObjectReferenceConverter
                        .ConvertToObjectReference(mailboxPropertySet.ForwardingAddress);
            }
            else if (!string.IsNullOrEmpty(mailboxPropertySet.ForwardingSmtpAddress))
            {
                deliveryOptions.ForwardingAddressInternal =
                    ApiAdapter.ObjectReferenceConverter.ConvertForwardingSmtpAddressToObjectReference(
                        mailboxPropertySet.ForwardingSmtpAddress);
            }
        }

        deliveryOptions.RecipientLimitsInternal = mailRecipientPropertySet.RecipientLimits;
    }

    private void PopulateMessageDeliveryRestrictions(MailRecipientPropertySet mailRecipientPropertySet)
    {
        AdmExchangeMessageDeliveryRestrictions messageDeliveryRestrictions =
            mailParameters.MailFlowSettingsInternal.MessageDeliveryRestrictionsInternal;

        messageDeliveryRestrictions.AcceptMessagesOnlyFromInternal =
            GetAcceptMessagesOnlyFrom(mailRecipientPropertySet);

        messageDeliveryRestrictions.RejectMessagesFromInternal =
            GetRejectMessagesFrom(mailRecipientPropertySet);

        messageDeliveryRestrictions.RequireSenderAuthentication =
            mailRecipientPropertySet.RequireSenderAuthenticationEnabled;
    }

    private void PopulateMessageModerationParameters(MailRecipientPropertySet mailRecipientPropertySet)
    {
        AdmExchangeMessageModeration moderation =
            mailParameters.MailFlowSettingsInternal.MessageModerationInternal;

        moderation.ModerationEnabled = mailRecipientPropertySet.ModerationEnabled;

        moderation.ModeratedByInternal = ConvertToObjectReferences(mailRecipientPropertySet.ModeratedBy);

        moderation.BypassModerationFromInternal =
            ConvertToObjectReferences(mailRecipientPropertySet.BypassModerationFromSendersOrMembers);

        moderation.SendModerationNotificationType = mailRecipientPropertySet.SendModerationNotifications;
    }

    private void PopulateMessageSizeRestrictions(MailRecipientPropertySet mailRecipientPropertySet)
    {
        AdmExchangeMessageSizeRestrictions messageSizeRestrictions =
            mailParameters.MailFlowSettingsInternal.MessageSizeRestrictionsInternal;

        messageSizeRestrictions.MaxReceiveSizeInternal =
            ConvertToAdmByteQuantifiedSize(mailRecipientPropertySet.MaxReceiveSize);

        messageSizeRestrictions.MaxSendSizeInternal =
            ConvertToAdmByteQuantifiedSize(mailRecipientPropertySet.MaxSendSize);
    }

    private AdmObjectReferenceModificationCollection GetAcceptMessagesOnlyFrom(
        MailRecipientPropertySet mailRecipientPropertySet)
    {
        // get from AcceptMessagesOnlyFromSendersOrMembers
        if (mailRecipientPropertySet.AcceptMessagesOnlyFromSendersOrMembers is not null)
        {
            // A non-null combined list is used on its own, even when it is empty, and the two
            // older lists are then ignored.
            return ConvertToObjectReferences(mailRecipientPropertySet.AcceptMessagesOnlyFromSendersOrMembers);
        }

        // get from deprecated AcceptMessagesOnlyFrom and AcceptMessagesOnlyFromDLMembers
        List<string> values = new List<string>();
        // Otherwise the senders list and the group-members list are concatenated in that order. If
        // both are null, an empty array is passed on and the null-or-empty check in
        // ConvertToObjectReferences applies.
        if (mailRecipientPropertySet.AcceptMessagesOnlyFrom is not null)
        {
            values.AddRange(mailRecipientPropertySet.AcceptMessagesOnlyFrom);
        }

        if (mailRecipientPropertySet.AcceptMessagesOnlyFromDLMembers is not null)
        {
            values.AddRange(mailRecipientPropertySet.AcceptMessagesOnlyFromDLMembers);
        }

        return ConvertToObjectReferences(values.ToArray());
    }

    private AdmObjectReferenceModificationCollection GetRejectMessagesFrom(
        MailRecipientPropertySet mailRecipientPropertySet)
    {
        // get from RejectMessagesFromSendersOrMembers
        if (mailRecipientPropertySet.RejectMessagesFromSendersOrMembers is not null)
        {
            // This uses the same precedence as for accepted senders: the combined list if it is
            // non-null, else the two older lists merged.
            return ConvertToObjectReferences(mailRecipientPropertySet.RejectMessagesFromSendersOrMembers);
        }

        // get from deprecated RejectMessagesFrom and RejectMessagesFromDLMembers
        List<string> values = new List<string>();
        if (mailRecipientPropertySet.RejectMessagesFrom is not null)
        {
            values.AddRange(mailRecipientPropertySet.RejectMessagesFrom);
        }

        if (mailRecipientPropertySet.RejectMessagesFromDLMembers is not null)
        {
            values.AddRange(mailRecipientPropertySet.RejectMessagesFromDLMembers);
        }

        return ConvertToObjectReferences(values.ToArray());
    }

    #endregion
}
