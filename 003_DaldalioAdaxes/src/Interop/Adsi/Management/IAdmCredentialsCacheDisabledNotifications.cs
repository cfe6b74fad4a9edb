namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides access to Adaxes Self-Service Client credentials cache disabled notification settings.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("539A213B-0584-48DB-B001-56AD8971B780")]
	public interface IAdmCredentialsCacheDisabledNotifications
	{
		/// <summary>
		/// When false, the notification fields below are kept but not shown.
		/// </summary>
		bool Enabled { get; set; }

		string NotificationTitle { get; set; }

		string NotificationText { get; set; }

		/// <summary>
		/// Interval between repeated notifications, in minutes.
		/// </summary>
		int NotificationIntervalMins { get; set; }

		/// <summary>
		/// Caption of the menu item that stops the notification from being shown.
		/// </summary>
		string NotificationMenuDoNotShow { get; set; }
	}
}
