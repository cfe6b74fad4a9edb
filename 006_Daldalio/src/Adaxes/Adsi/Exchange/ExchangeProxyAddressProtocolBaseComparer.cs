using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// Orders proxy addresses by their protocol (the prefix, such as smtp or x500), then by the
	/// address, both without regard to case, so that two lists of the same addresses sort alike
	/// and can be compared item by item.
	/// </summary>
	internal class ExchangeProxyAddressProtocolBaseComparer : IComparer<AdmExchangeProxyAddress>
	{
		public int Compare(AdmExchangeProxyAddress x, AdmExchangeProxyAddress y)
		{
			if (ReferenceEquals(x, y))
			{
				return 0;
			}
			if (x == null)
			{
				return -1;
			}
			if (y == null)
			{
				return 1;
			}

			int result = StringComparer.OrdinalIgnoreCase.Compare(x.Prefix, y.Prefix);
			return result != 0 ? result : StringComparer.OrdinalIgnoreCase.Compare(x.Address, y.Address);
		}
	}
}
