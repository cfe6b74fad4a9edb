/*
 * Flag enums for mailbox mobile and Unified Messaging settings used with the legacy Exchange API;
 * each member is a bit value, and members are combined with bitwise OR.
 */
using System;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
    [Flags]
    internal enum MobileFeaturesEnabled
	{
		None = 0x0000,
		AirSyncDisabled = 0x0004
	}

	[Flags]
	internal enum OmaAdminWirelessEnableFlags
	{
		UdnDisabled = 0x0001,
		OmaDisabled = 0x0002,
		UsnDisabled = 0x0004
	}

	[Flags]
	internal enum UMEnabledFlags
	{
		None = 0x0000,
		UMEnabled = 0x0001,
		FaxEnabled = 0x0002,
		TUIAccessToCalendarEnabled = 0x0004,
		TUIAccessToEmailEnabled = 0x0008,
		SubscriberAccessEnabled = 0x0010,
		TUIAccessToAddressBookEnabled = 0x0020,
		AnonymousCallersCanLeaveMessages = 0x0100,
		ASREnabled = 0x0200,
		/// <summary>
		/// The bits do not overlap, so the sum equals a bitwise OR:
		/// 0x02+0x04+0x08+0x10+0x20+0x100+0x200 = 0x33E, with UMEnabled (0x01) left clear.
		/// </summary>
		Default = FaxEnabled + TUIAccessToCalendarEnabled + TUIAccessToEmailEnabled
			+ SubscriberAccessEnabled + TUIAccessToAddressBookEnabled + AnonymousCallersCanLeaveMessages + ASREnabled
	}

	[Flags]
	internal enum UMMailboxEnabledFlags2
	{
		None = 0x0000,
		PlayOnPhoneEnabled = 0x0001,
		PersonalAutoAttendantEnabled = 0x0004,
		/// <summary>
		/// The value -1 sets every bit.
		/// </summary>
		Default = -1
	}
}
