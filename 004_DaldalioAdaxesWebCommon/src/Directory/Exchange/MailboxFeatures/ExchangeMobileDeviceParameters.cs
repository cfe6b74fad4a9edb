/*
 * Immutable description of one mobile device's requested state: its id, access state, wipe status
 * and whether it is pending deletion, as carried in the Outlook App feature's MobileDevices array.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures {
	public class ExchangeMobileDeviceParameters {
		private string id;
		private ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM accessState;
		private ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM wipeStatus;
		private bool isWaitingForDeletion;

		public ExchangeMobileDeviceParameters(string id, ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM accessState
			, ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM wipeStatus, bool isWaitingForDeletion
		) {
			// An empty id is rejected too, also with ArgumentNullException, so Id is never null or
			// empty.
			if(string.IsNullOrEmpty(id)) {
				throw new ArgumentNullException("id");
			}
			this.id = id;
			this.accessState = accessState;
			this.wipeStatus = wipeStatus;
			this.isWaitingForDeletion = isWaitingForDeletion;
		}

		public string Id {
			get { return id; }
		}

		public ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM AccessState {
			get { return accessState; }
		}

		public ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM WipeStatus {
			get { return wipeStatus; }
		}

		public bool IsWaitingForDeletion {
			get { return isWaitingForDeletion; }
		}
	}
}
