// net48 only (net10.0 has MailAddress.TryCreate): the static MailAddress.TryCreate that
// PropertyModificationExecutorBase calls, over the MailAddress constructor.
using System;
using System.Net.Mail;

namespace Daldalio.Adaxes
{
	internal static class MailAddressPolyfill
	{
		extension(MailAddress)
		{
			/// <summary>
			/// Creates a <see cref="MailAddress"/> from <paramref name="address"/>; false when it is
			/// null, empty or not a valid address.
			/// </summary>
			public static bool TryCreate(string address, out MailAddress result)
			{
				result = null;
				if (string.IsNullOrEmpty(address))
				{
					return false;
				}

				try
				{
					result = new MailAddress(address);
					return true;
				}
				catch (FormatException)
				{
					return false;
				}
			}
		}
	}
}
