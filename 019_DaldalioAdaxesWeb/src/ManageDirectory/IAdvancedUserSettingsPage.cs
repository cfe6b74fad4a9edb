/*
 * View contract for a page that edits a directory user's dial-in and terminal services settings.
 * Each setting is a read-write property, so the caller can fill the form from the directory and
 * read the edited values back. The CanChange flags are separate read-write booleans, one per
 * section or setting. Static routes travel as StaticRouteInfo collections through the
 * GetStaticRoutes and SetStaticRoutes pair, and DisplayObject takes an object path.
 */
using System.Collections.Generic;
using System.Net;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	public interface IAdvancedUserSettingsPage : IDirectoryObjectPage
	{
		bool AllowLogon { get; set; }
		bool ApplyStaticRoutes { get; set;}
		bool AssignStaticIPAddress { get; set; }
		BrokenConnectionAction BrokenConnectionAction { get; set; }
		CallbackOption CallbackOptions { get; set; }
		string CallbackCaller { get; set; }
		string CallerId { get; set; }
		bool CanChangeCallbackOptions { get; set; }
		bool CanChangeCollerId { get; set; }
		bool CanChangeEnvironmentSection { get; set; }
		bool CanChangeRemoteAccessPermission { get; set; }
		bool CanChangeRemoteControlSection { get; set; }
		bool CanChangeSessionSection { get; set; }
		bool CanChangeStaticIP { get; set; }
		bool CanChangeStaticRoutes { get; set; }
		bool CanChangeTerminalServicesProfileSection { get; set; }
		bool ConnectClientDrivesAtLogon { get; set; }
		bool ConnectClientPrintersAtLogon { get; set; }
		RemoteControlSettings RemoteControlSettings { get; set; }
		bool DefaultToMainPrinter { get; set; }
		DialInRemoteAccessQualifier DialInRemoteAccessQualifier { get; set; }
		/// <summary>
		/// The three time limits are plain ints; nothing here fixes their unit or range.
		/// </summary>
		int MaxConnectionTime { get; set; }
		int MaxDisconnectionTime { get; set; }
		int MaxIdleTime { get; set; }
		ReconnectionAction ReconnectionAction { get; set; }
		IPAddress StaticIPAddress { get; set; }
		string TerminalServicesInitialProgram { get; set; }
		string TerminalServicesWorkDirectory { get; set; }
		string TerminalServicesProfilePath { get; set; }
		string TerminalServicesHomeDirectory { get; set; }
		string TerminalServicesHomeDrive { get; set; }
		bool VerifyCallerId { get; set; }

		ICollection<StaticRouteInfo> GetStaticRoutes();

		void DisplayObject(string objectPath);
		
		/// <summary>
		/// Sets the static routes.
		/// </summary>
		/// <param name="staticRoutes">The static routes.</param>
		void SetStaticRoutes(ICollection<StaticRouteInfo> staticRoutes);
	}
}
