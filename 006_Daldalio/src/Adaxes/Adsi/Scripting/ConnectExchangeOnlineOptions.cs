/*
 * Flags for connecting to Exchange Online; None is 0 and IPPSSession is bit 1.
 */
#nullable disable
using System;

namespace Daldalio.Adaxes.Adsi.Scripting;

[Flags]
public enum ConnectExchangeOnlineOptions
{
	None = 0,
	IPPSSession = 1
}
