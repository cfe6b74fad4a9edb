namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides access to Adaxes Self-Service Client settings.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("D552184E-6D1A-4FEA-BBF5-6773942559E3")]
	public interface IAdmSelfServiceClientSettings : IAdmTop
	{
		/// <summary>
		/// Gets or sets a value indicating whether it is enabled.
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		bool Enabled { get; set; }

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		string Text { get; set; }

		/// <summary>
		/// Gets or sets the link text.
		/// </summary>
		string LinkText { get; set; }

		/// <summary>
		/// Gets or sets the web interface URL.
		/// </summary>
		string WebInterfaceUrl { get; set; }

		/// <summary>
		/// Gets or sets the settings priority.
		/// </summary>
		/// <value>The settings priority.</value>
		int SettingsPriority { get; set; }
	}

	/// <summary>
	/// Extends the base settings with enrollment and notification options, keeping the base
	/// interface layout for existing COM clients.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("1CAC4B07-96B1-4897-9990-10D9F6CCC481")]
	public interface IAdmSelfServiceClientSettings2 : IAdmSelfServiceClientSettings
	{
		/// <summary>
		/// When false, the notification interval, title, text and menu captions below are kept but
		/// not used.
		/// </summary>
		bool NotificationEnabled { get; set; }

		/// <summary>
		/// Interval between repeated enrollment notifications, in minutes.
		/// </summary>
		int NotificationIntervalMins { get; set; }

		string NotificationTitle { get; set; }

		string NotificationText { get; set; }

		/// <summary>
		/// Separate from WebInterfaceUrl, so enrollment can point at a different address.
		/// </summary>
		string EnrollWebInterfaceUrl { get; set; }

		/// <summary>
		/// Proxy used for the enrollment connection.
		/// </summary>
		string EnrollConnectionProxy { get; set; }

		/// <summary>
		/// Menu captions for enrolling and for exiting the client.
		/// </summary>
		string NotificationMenuEnroll { get; set; }

		/// <summary>
		/// Exit caption; shown alongside the enroll caption.
		/// </summary>
		string NotificationMenuExit { get; set; }

		/// <summary>
		/// Pings this object to make sure the RPC proxy is connected
		/// </summary>
		/// <remarks>Not to use directly</remarks>
		void PingIAdmSelfServiceClientSettings2();
	}

	/// <summary>
	/// Adds credentials cache and offline password reset options on top of the second settings
	/// version.
	/// </summary>
	[ComVisible(true),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	Guid("4949C2DF-2916-4074-A729-6A25FE677EC6")]
	public interface IAdmSelfServiceClientSettings3 : IAdmSelfServiceClientSettings2
	{
		/// <summary>
		/// Switches updates of the cached credentials on or off.
		/// </summary>
		bool UpdateCredentialsCacheEnabled { get; set; }

		/// <summary>
		/// OfflinePasswordResetSettings holds the texts for this feature; this flag switches the
		/// feature on or off.
		/// </summary>
		bool OfflinePasswordResetEnabled { get; set; }

		/// <summary>
		/// Dialog texts used by the offline password reset.
		/// </summary>
		IAdmOfflinePasswordResetSettings OfflinePasswordResetSettings { get; set; }

		/// <summary>
		/// Notifications shown when the credentials cache is disabled.
		/// </summary>
		IAdmCredentialsCacheDisabledNotifications CredentialsCacheDisabledNotifications { get; set; }

		/// <summary>
		/// EnableCachedCredentialsUpdates setting error state.
		/// </summary>
		bool UpdateCredentialsCacheErrorEnabled { get; set; }

		/// <summary>
		/// Error text that goes with UpdateCredentialsCacheErrorEnabled.
		/// </summary>
		string UpdateCredentialsCacheError { get; set; }

		/// <summary>
		/// Shown when the response key entered for offline reset is not accepted.
		/// </summary>
		string OfflinePasswordResetInvalidResponseKeyError { get; set; }

		/// <summary>
		/// Pings this object to make sure the RPC proxy is connected
		/// </summary>
		/// <remarks>Not to use directly</remarks>
		void PingIAdmSelfServiceClientSettings3();
	}
}
