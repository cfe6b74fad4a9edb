using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Represents type of membership information shown in <see cref="MembershipInformation"/> control.
	/// </summary>
	public enum MembershipInfoType
	{
		/// <summary>
		/// List of object`s memberships.
		/// </summary>
		MemberOf,
		/// <summary>
		/// List of object`s nested members.
		/// </summary>
		Member
	}
}
