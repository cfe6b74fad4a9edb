using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Represents the user object (with Adaxes extensions).
	/// </summary>
	[ComVisible( true )]
	[CLSCompliant( false )]
	[Guid("69887327-FC18-4EC1-8F7D-F89E0B61955D")]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmUser4 : IAdmUser3
	{
		/// <summary>
		/// Deletes user's Outlook calendar meeting requests.
		/// </summary>
		/// <param name="startTimeArg">Start time of meetings to delete.</param>
		/// <param name="endTimeArg">End time of meetings to delete.</param>
		void CancelMeetings(object startTimeArg, object endTimeArg);

		/// <summary>
		/// Pings the COM object.
		/// </summary>
		/// <remarks>
		/// This method does nothing.
		/// </remarks>
		void PingIAdmUser4();
	}
}
