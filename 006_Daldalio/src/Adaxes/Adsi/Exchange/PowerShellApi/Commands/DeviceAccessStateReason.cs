namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Why a mobile device has its access state, as the <c>DeviceAccessStateReason</c> property
	/// of <c>Get-MobileDeviceStatistics</c> names it. The numbers follow
	/// ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM, which lists the same reasons in the same order.
	/// </summary>
	internal enum DeviceAccessStateReason
	{
		Unknown = 0,
		Global = 1,
		Individual = 2,
		DeviceRule = 3,
		Upgrade = 4,
		Policy = 5,
		UserAgentsChanges = 6,
		RecentCommands = 7,
		Watsons = 8,
		OutOfBudgets = 9,
		SyncCommands = 10,
		EnableNotificationEmail = 11,
		CommandFrequency = 12,
		AadBlockDueToAccessPolicy = 13,
		AadBlockDueToCompromisedPassword = 14,
		AadInteractionRequiredDueToCompromisedPassword = 15,
		AadRequireMfa = 16,
		DeviceNotKnownWithManagedApp = 17,
		ExternalCompliance = 18,
		ExternalEnrollment = 19,
		ExternallyManaged = 20,
		OutlookDesktopBlockDueToConsumerMigration = 21,
		OutlookMobileUpsellInterrupt = 22,
		UnfamiliarLocation = 23
	}
}
