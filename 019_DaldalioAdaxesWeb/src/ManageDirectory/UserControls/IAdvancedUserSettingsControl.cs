using System;
using System.Collections.Generic;
using System.Net;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Provides the web form for Advanced User Settings operation
	/// </summary>
	public interface IAdvancedUserSettingsControl : IDirectoryObjectControl
	{
		/// <summary>
		/// Occurs when the "Cancel" button is clicked.
		/// </summary>
		event EventHandler Cancel;

		/// <summary>
		/// Occurs when the "Save" button is clicked.
		/// </summary>
		event EventHandler Save;

		/// <summary>
		/// Gets or sets a value specifying whether to allow dial-in access.
		/// </summary>
		bool AllowLogon { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to apply static routes.
		/// </summary>
		bool ApplyStaticRoutes { get; set; }

		/// <summary>
		/// Gets or sets a value specifying whether to assign a static IP address.
		/// </summary>
		bool AssignStaticIPAddress { get; set; }

		/// <summary>
		/// Gets or sets a value describing what to do if a connection is broken.
		/// </summary>
		BrokenConnectionAction BrokenConnectionAction { get; set; }

		/// <summary>
		/// Gets or sets a value specifying the callback options.
		/// </summary>
		CallbackOption CallbackOptions { get; set; }

		/// <summary>
		/// Gets or sets a value representing a network service.
		/// </summary>
		string CallbackCaller { get; set; }

		/// <summary>
		/// Gets or sets a value representing a caller ID.
		/// </summary>
		string CallerId { get; set; }

		/// <summary>
		/// Gets or sets a value specifying if callback options can be changed.
		/// </summary>
		bool CanChangeCallbackOptions { get; set; }

		/// <summary>
		/// Gets or sets a value specifying if caller ID can be changed.
		/// </summary>
		bool CanChangeCallerId { get; set; }

		/// <summary>
		/// Gets or sets a value specifying if environment section can be changed.
		/// </summary>
		bool CanChangeEnvironmentSection { get; set; }

		/// <summary>
		/// Gets or sets a value specifying if remote access permission can be changed.
		/// </summary>
		bool CanChangeRemoteAccessPermission { get; set; }

		/// <summary>
		/// Gets or sets a value specifying if remote control section can be changed.
		/// </summary>
		bool CanChangeRemoteControlSection { get; set; }

		/// <summary>
		/// Gets or sets a value specifying if session section can be changed.
		/// </summary>
		bool CanChangeSessionSection { get; set; }

		/// <summary>
		/// Gets or sets a value specifying if a static IP can be changed.
		/// </summary>
		bool CanChangeStaticIP { get; set; }

		/// <summary>
		/// Gets or sets a value specifying if static routes can be changed.
		/// </summary>
		bool CanChangeStaticRoutes { get; set; }

		/// <summary>
		/// Gets or sets a value specifying if terminal services profile section can be changed.
		/// </summary>
		bool CanChangeTerminalServicesProfileSection { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to connect client drives at logon.
		/// </summary>
		bool ConnectClientDrivesAtLogon { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to connect client printers at logon.
		/// </summary>
		bool ConnectClientPrintersAtLogon { get; set; }

		/// <summary>
		/// Gets or sets a value specifying remote control settings.
		/// </summary>
		RemoteControlSettings RemoteControlSettings { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to default to the main client printer.
		/// </summary>
		bool DefaultToMainPrinter { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the dial-in remote access qualifier to set.
		/// </summary>
		DialInRemoteAccessQualifier DialInRemoteAccessQualifier { get; set; }

		/// <summary>
		/// Gets or sets the maximum connection time.
		/// </summary>
		int MaxConnectionTime { get; set; }

		/// <summary>
		/// Gets or sets the maximum disconnection time.
		/// </summary>
		int MaxDisconnectionTime { get; set; }

		/// <summary>
		/// Gets or sets the maximum idle time.
		/// </summary>
		int MaxIdleTime { get; set; }

		/// <summary>
		/// Gets or sets a value describing allowing reconnections.
		/// </summary>
		ReconnectionAction ReconnectionAction { get; set; }

		/// <summary>
		/// Gets or sets the static IP address to be assigned.
		/// </summary>
		IPAddress StaticIPAddress { get; set; }

		/// <summary>
		/// Gets or sets the initial terminal server program.
		/// </summary>
		string TerminalServicesInitialProgram { get; set; }

		/// <summary>
		/// Gets or sets the terminal server work directory.
		/// </summary>
		string TerminalServicesWorkDirectory { get; set; }

		/// <summary>
		/// Gets or sets the terminal services profile path.
		/// </summary>
		string TerminalServicesProfilePath { get; set; }

		/// <summary>
		/// Gets or sets the terminal services home directory.
		/// </summary>
		string TerminalServicesHomeDirectory { get; set; }

		/// <summary>
		/// Gets or sets the terminal services home drive path.
		/// </summary>
		string TerminalServicesHomeDrive { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to verify the caller ID or not.
		/// </summary>
		bool VerifyCallerId { get; set; }

		/// <summary>
		/// Returns a collection of objects representing static routes
		/// </summary>
		ICollection<StaticRouteInfo> GetStaticRoutes();

		/// <summary>
		/// Sets the collection of static route controls.
		/// </summary>
		void SetStaticRoutes(ICollection<StaticRouteInfo> staticRoutes);
	}
}
