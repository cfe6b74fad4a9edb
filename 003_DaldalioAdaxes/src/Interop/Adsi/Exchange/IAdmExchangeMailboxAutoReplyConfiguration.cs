/*
 * Dual COM interface holding auto-reply state, time window, audience and message texts as plain
 * get and set properties.
 */
using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [ComVisible(true)]
    [Guid("A51AA94E-5846-4FC8-AC7F-67953C8F72E1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxAutoReplyConfiguration
    {
        ADM_EXCHANGE_OOFSTATETYPE_ENUM AutoReplyState { get; set; }


        /// <summary>
        /// Typed as object, so COM callers pass a variant here; StartTime below is typed the same
        /// way.
        /// </summary>
        object EndTime { get; set; }
        
        
        object StartTime { get; set; }


        string InternalMessage { get; set; }
        

        ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM ExternalAudience { get; set; }


        string ExternalMessage { get; set; }       
    }
}
