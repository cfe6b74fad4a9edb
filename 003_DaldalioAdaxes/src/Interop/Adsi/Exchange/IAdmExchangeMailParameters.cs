using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// COM visible interface for mail parameters container.
    /// </summary>
    [ComVisible(true)]
    [Guid("327A8875-6B38-4079-BAB5-A58086E7A53A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailParameters : IAdmExchangeParametersContainer
    {
        /// <summary>
        /// Administrative group.
        /// </summary>
        string AdministrativeGroup { get; }


        /// <summary>
        /// Alias.
        /// </summary>
        string Alias { get; set; }


        /// <summary>
        /// Identifies whether modification for Alias property is enabled.
        /// </summary>
        bool AliasModificationEnabled { get; set; }


        /// <summary>
        /// Custom attributes.
        /// </summary>
        IAdmExchangeCustomAttributes CustomAttributes { get; }


        /// <summary>
        /// Email addresses.
        /// </summary>
        IAdmExchangeProxyAddressModificationCollection EmailAddresses { get; set; }


        /// <summary>
        /// Identifies whether modification for EmailAddresses property is enabled.
        /// </summary>
        bool EmailAddressesModificationEnabled { get; set; }


        /// <summary>
        /// Specifies whether email addresses policy is enabled.
        /// </summary>
        bool EmailAddressPolicyEnabled { get; set; }


        /// <summary>
        /// Identifies whether modification for EmailAddressPolicyEnabled property is enabled.
        /// </summary>
        bool EmailAddressPolicyEnabledModificationEnabled { get; set; }


        /// <summary>
        /// Exchange version.
        /// </summary>
        ADM_EXCHANGE_VERSION ExchangeVersion { get; }


        /// <summary>
        /// Whether object is hidden from Exchange Address List.
        /// </summary>
        bool HiddenFromExchangeAddressList { get; set; }


        /// <summary>
        /// Identifies whether modification for HiddenFromExchangeAddressList property is enabled.
        /// </summary>
        bool HiddenFromExchangeAddressListModificationEnabled { get; set; }
        

        /// <summary>
        /// Mail flow settings.
        /// </summary>
        IAdmExchangeMailFlowSettings MailFlowSettings { get; }


        /// <summary>
        /// Simple display name.
        /// </summary>
        string SimpleDisplayName { get; set; }


        /// <summary>
        /// Identifies whether modification for SimpleDisplayName property is enabled.
        /// </summary>
        bool SimpleDisplayNameModificationEnabled { get; set; }


        /// <summary>
        /// User or group that are grant Send As permission for DS object.
        /// </summary>
        IAdmObjectReferenceModificationCollection SendAs { get; set; }


        /// <summary>
        /// Identifies whether modification for SendAs property is enabled.
        /// </summary>
        bool SendAsModificationEnabled { get; set; }


        /// <summary>
        /// User or group that are grant Send on Behalf permission for DS object.
        /// </summary>
        IAdmObjectReferenceModificationCollection GrantSendOnBehalfTo { get; set; }


        /// <summary>
        /// Identifies whether modification for SendOnBehalf property is enabled.
        /// </summary>
        bool GrantSendOnBehalfToModificationEnabled { get; set; }


        /// <summary>
        /// MailTip proprety.
        /// </summary>
        string MailTip { get; set; }


        /// <summary>
        /// Identifies whether modification for MailTip property is enabled.
        /// </summary>
        bool MailTipModificationEnabled { get; set; }


        /// <summary>
        /// Mail parameters type.
        /// </summary>
        ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType { get; }


        /// <summary>
        /// Gets list of warning generated while Load or Save operation.
        /// </summary>
        /// <returns>Warnings.</returns>
        string[] GetWarnings ();


        /// <summary>
		/// Synchronizes object with Exchange version.
		/// </summary>
        void SynchronizeWithExchangeVersions(ADM_EXCHANGE_VERSION[] versionsArg,
                                             out bool newModificationsAddedArg,
                                             out bool unsupportedModificationsRemovedArg);


        /// <summary>
		/// Reloads container with data from other ops object container.
		/// </summary>
        void Reload(IAdmExchangeMailParametersOps sourceArg);
            
    }
}
