/*
 * Models a UM-type proxy address that carries an extension and a phone context, with value
 * equality over those two strings and the IsPrimary flag.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange {
	/*!
	\brief Represents UM type proxy address for Exchange object.

	Separate class is needed for access <c>Extension</c> and <c>PhoneContext</c>.
	*/
	public class ExchangeUMProxyAddress : ExchangeProxyAddress{
		public override Interop.Adsi.Exchange.ADM_EXCHANGE_ADDRTYPE_ENUM AddressType {
			get { return Interop.Adsi.Exchange.ADM_EXCHANGE_ADDRTYPE_ENUM.Adm_exAddrType_UM; }
		}
		
		private string extension;
		private string phoneContext;
		
		#region Overriding object members
		
		public override bool Equals(object obj) {
			if(obj == null) {
				return false;
			}
			if(object.ReferenceEquals(this, obj)) {
				return true;
			}
			ExchangeUMProxyAddress participant = obj as ExchangeUMProxyAddress;
			if(participant == null) {
				return false;
			}
			// Ordinal comparison is case-sensitive; two nulls compare equal, while null and an
			// empty string do not.
			if(!StringComparer.Ordinal.Equals(extension, participant.extension)) {
				return false;
			}
			if(!StringComparer.Ordinal.Equals(phoneContext, participant.phoneContext)) {
				return false;
			}
			return this.IsPrimary == participant.IsPrimary;
		}
		
		public override int GetHashCode() {
			int result = 1908919127;
			// The hash mixes in the same fields that Equals compares, so equal addresses hash
			// equally; AddressType is fixed here to the UM type.
			result = result ^ (this.IsPrimary ? 397 : 0);
			result = result ^ (this.AddressType.GetHashCode());
			if (this.extension != null) {
				// Because * binds tighter than ^, the running result is multiplied by 397 before
				// each XOR, so field order matters. The arithmetic wraps on overflow in the
				// default unchecked context, and null fields are skipped.
				result = result * 397 ^ (StringComparer.Ordinal.GetHashCode(extension));
			}
			if (this.phoneContext != null) {
				result = result * 397 ^ (StringComparer.Ordinal.GetHashCode(phoneContext));
			}
			return result;
		}
		
		#endregion
		
		public string Extension {
			get { return extension; }
			set { extension = value; }
		}
		
		public string PhoneContext {
			get { return phoneContext; }
			set { phoneContext = value; }
		}
	}
}
