/*
 * Property list for Exchange mail parameters that also records its mail-parameter type and carries
 * one untyped additional-data object, set and read through paired methods.
 */
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    internal interface IExchangeParametersPropertyList : IAdmPropertyList
    {
        ADM_EXCHANGE_MAILPARAMSTYPE_ENUM    MailParametersType
        {
            get;
            set;
        }

        void    SetAdditionalData( object additionalDataArg );

        object  GetAdditionalData();
    }
}
