namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Provides names of image list indexes that are used
	/// to show Exchange properties information.
	/// </summary>
	public static class ExchangePropertyIconIndexes {
		/// <summary>
		/// Gets the index of the message records management icon
		/// in the images list.
		/// </summary>
		public const int MsgRecordsManagementIconIndex = 0;

		/// <summary>
		/// Gets the index of the Federated sharing icon
		/// in the images list.
		/// </summary>
		public const int FederatedSharingIconIndex = 1;

		/// <summary>
		/// Gets the index of the icon associated with the Storage quotas property.
		/// </summary>
		public const int StorageQuotasIconIndex = 2;

		/// <summary>
		/// Gets the index of the icon associated with the Archive quota property.
		/// </summary>
		public const int ArchiveQuotaIconIndex = 3;

		/// <summary>
		/// Gets the index of the icon associated with the Delivery options property.
		/// </summary>
		public const int DeliveryOptionsIconIndex = 4;

		/// <summary>
		/// Gets the index of the icon associated with the Message size restrictions property.
		/// </summary>
		public const int MsgSizeRestrictIconIndex = 5;

		/// <summary>
		/// Gets the index of the icon associated with the Message delivery restrictions property.
		/// </summary>
		public const int MsgDeliveryRestrictIconIndex = 6;

		/// <summary>
		/// Gets the index of the icon associated with the Message moderation property.
		/// </summary>
		public const int MsgModerationIconIndex = 7;

		/// <summary>
		/// Gets the index of the icon associated with the Exchange feature Outlook Web App.
		/// </summary>
		public const int OutlookWebAppFeatureIconIndex = 8;

		/// <summary>
		/// Gets the index of the icon associated with the Exchange feature Outlook Mobile Access.
		/// </summary>
		public const int OutlookMobileAccessFeatureIconIndex = 9;

		/// <summary>
		/// Gets the index of the icon associated with the Exchange feature Exchange ActiveSync.
		/// </summary>
		public const int ExActiveSyncFeatureIconIndex = 10;

		/// <summary>
		/// Gets the index of the icon associated with the Exchange feature Up-to-date notifications.
		/// </summary>
		public const int UpToDateNotificationsFeatureIconIndex = 11;

		/// <summary>
		/// Gets the index of the icon associated with the Exchange feature Unified Messaging.
		/// </summary>
		public const int UnifiedMsgFeatureIconIndex = 12;

		/// <summary>
		/// Gets the index of the icon associated with the Exchange feature MAPI.
		/// </summary>
		public const int MapiFeatureIconIndex = 13;

		/// <summary>
		/// Gets the index of the icon associated with the Exchange feature POP3.
		/// </summary>
		public const int Pop3FeatureIconIndex = 14;

		/// <summary>
		/// Gets the index of the icon associated with the Exchange feature IMAP4.
		/// </summary>
		public const int Imap4FeatureIconIndex = 15;

		/// <summary>
		/// Gets the index of the icon associated with the Auto-reply inside organization property.
		/// </summary>
		public const int AutoReplyInsideOrgIconIndex = 0;

		/// <summary>
		/// Gets the index of the icon associated with the Auto-reply outside organization property.
		/// </summary>
		public const int AutoReplyOutsideOrgIconIndex = 1;
	}
}
