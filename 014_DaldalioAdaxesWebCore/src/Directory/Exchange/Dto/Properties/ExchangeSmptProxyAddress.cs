/*
 * Models an SMTP proxy address that compares by its exact address text and its Primary flag, with
 * a hash code consistent with that equality.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
	public class ExchangeSmptProxyAddress : ExchangeProxyAddress
	{
		#region Fields
		private string address;
		#endregion

		#region Properties

		public override ExchangeEmailAddressType AddressType { get { return ExchangeEmailAddressType.Smtp; } }

		public string Address
		{
			get { return address; }
			set { address = value; }
		}

		#endregion

		#region Object overrides

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (!(obj is ExchangeSmptProxyAddress))
			{
				return false;
			}

			var other = (ExchangeSmptProxyAddress)obj;
			// Ordinal comparison is case-sensitive, so "A@x" and "a@x" differ, while two null
			// addresses count as equal.
			if (!StringComparer.Ordinal.Equals(this.address, other.address))
			{
				return false;
			}

			return this.Primary == other.Primary;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var result = 776397253;

				// Setting bits 397 for a primary address usually separates it from the same
				// non-primary address.
				result ^= this.Primary ? 397 : 0;
				result ^= this.AddressType.GetHashCode();

				if (this.address != null)
				{
					// A null address skips this step, matching Equals treating two nulls alike.
					result = (result * 397) ^ StringComparer.Ordinal.GetHashCode(this.address);
				}

				return result;
			}
		}

		#endregion
	}
}
