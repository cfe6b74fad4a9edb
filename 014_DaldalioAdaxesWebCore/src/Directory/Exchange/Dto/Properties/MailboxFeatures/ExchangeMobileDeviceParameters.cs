using System;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents a container for Exchange mobile device parameters.
	/// </summary>
	public class ExchangeMobileDeviceParameters
	{
		/// <summary>
		/// Initializes a new instance of the ExchangeMobileDeviceParameters class.
		/// </summary>
		/// <param name="id">The ID of the Exchange mobile device.</param>
		/// <param name="accessState">
		/// The <see cref="ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM"/> value, specifying the access state of the device.
		/// </param>
		/// <param name="wipeStatus">
		/// The <see cref="ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM"/> value, specifying the remote wipe status of the device.
		/// </param>
		/// <param name="isWaitingForDeletion">
		/// Specifies whether the device is waiting for deletion.
		/// </param>
		/// <exception cref="ArgumentNullException">The mobile device ID is either a null reference or an empty string.</exception>
		public ExchangeMobileDeviceParameters(
			string id,
			ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM accessState,
			ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM wipeStatus,
			bool isWaitingForDeletion)
		{
			// An empty string is rejected as well as null. Both throw ArgumentNullException, not
			// ArgumentException.
			if (String.IsNullOrEmpty(id))
			{
				throw new ArgumentNullException("id");
			}

			this.id = id;
			this.accessState = accessState;
			this.wipeStatus = wipeStatus;
			this.isWaitingForDeletion = isWaitingForDeletion;
		}


		/// <summary>
		/// Gets the ID of the mobile device.
		/// </summary>
		public string Id
		{
			get { return id; }
		}

		/// <summary>
		/// Gets the access state of the mobile device.
		/// </summary>
		public ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM AccessState
		{
			get { return accessState; }
		}

		/// <summary>
		/// Gets the remote wipe status on the mobile device.
		/// </summary>
		public ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM WipeStatus
		{
			get { return wipeStatus; }
		}

		/// <summary>
		/// Gets a value indicating whether the mobile device is waiting for deletion.
		/// </summary>
		public bool IsWaitingForDeletion
		{
			get { return isWaitingForDeletion; }
		}

		private readonly string id;

		private readonly ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM accessState;

		private readonly ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM wipeStatus;

		private readonly bool isWaitingForDeletion;
	}
}
