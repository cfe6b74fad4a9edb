/*
 * Holds maximum receive and send sizes, each with a flag that its setter raises, so only assigned
 * limits count as changed.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties {
	/// <summary>
	/// Represents maximum received or sent message size in the mail-enabled Exchange object.
	/// </summary>
	public class ExchangeMessageSizeRestrictions {
		private LargeInteger maxReceiveSize;
		private bool maxReceiveSizeModificationEnabled = false;
		private LargeInteger maxSendSize;
		private bool maxSendSizeModificationEnabled = false;

		public LargeInteger MaxReceiveSize {
			get { return maxReceiveSize; }
			set {
				maxReceiveSizeModificationEnabled = true;
				maxReceiveSize = value; 
			}
		}

		/// <summary>
		/// These flags have no JsonIgnore, so they appear in serialized output. Having no setter,
		/// they are not filled from JSON, and their values come only from the size setters.
		/// </summary>
		public bool MaxReceiveSizeModificationEnabled {
			get { return maxReceiveSizeModificationEnabled; }
		}

		public LargeInteger MaxSendSize {
			get { return maxSendSize; }
			set {
				maxSendSizeModificationEnabled = true;
				maxSendSize = value; 
			}
		}

		public bool MaxSendSizeModificationEnabled {
			get { return maxSendSizeModificationEnabled; }
		}
	}
}
