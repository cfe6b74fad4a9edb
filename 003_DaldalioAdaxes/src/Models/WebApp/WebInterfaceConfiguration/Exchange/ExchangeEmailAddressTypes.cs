/*
 * Bit flags for Exchange email address types; None is 0 and Smtp|X500 is 0x5.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
	[Flags]
	public enum ExchangeEmailAddressTypes // WI_EMAILADDRESSTYPES_ENUM
	{
		None = 0x0,
		Smtp = 0x1,
		Sip = 0x2,
		X500 = 0x4,
		Eum = 0x8,
		Other = 0x10,
		X400 = 0x20,
		Federated = 0x40,
	}
}
