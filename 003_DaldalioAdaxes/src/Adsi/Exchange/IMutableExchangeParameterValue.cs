/*
 * Lets an Exchange parameter value notify listeners through a Changed event.
 */
using System;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    interface IMutableExchangeParameterValue
    {
        event EventHandler  Changed;
    }
}
