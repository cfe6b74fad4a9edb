using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents an automation object that represents additional Exchange mail operations. To get it, use
    /// the IAdmObject::GetCommandObject method.
    /// </summary>
    [ComVisible(true),
    Guid("C4E45A4D-8F89-40BD-8AA9-4BA0D4545EDD"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailOps
    {
        /// <summary>
        /// The recipient type of the object.
        /// </summary>
        ADM_EXCHANGERECIPIENTTYPE_ENUM RecipientType { get; }

        /// <summary>
        /// Pings the Management Service on the Exchange server
        /// </summary>
        void Ping();

        /// <summary>
        /// Mail-enables the selected user.
        /// </summary>
        /// <remarks>
        /// aliasArg - alias
        /// mailAddressArg - mail address without SMTP protocol prefix
        /// mailAddressTypeArg - mail address type (for example, "SMTP")
        /// administrativeGroupPathArg - Administrative Groups path
        /// </remarks>
        void MailEnable(
            string aliasArg,
            string mailAddressArg,
            string mailAddressTypeArg,
            string administrativeGroupPathArg
            );

        /// <summary>
        /// Removes Exchange attributes from the user. Mail-disables the user.
        /// </summary>
        void MailDisable();

        /// <summary>
        /// Removes Exchange attributes from the user.
        /// </summary>
        [Obsolete("The operation is not supported anymore.")]
        void RemoveExchangeAttributes();
    }
}
