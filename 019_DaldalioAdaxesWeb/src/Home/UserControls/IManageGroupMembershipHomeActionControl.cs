using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
	/// <summary>
	/// Represents a view for a custom Home page action that allows adding and removing
	/// a target object to specified groups.
	/// </summary>
	public interface IManageGroupMembershipHomeActionControl : IHomeActionControl
	{
		/// <summary>
		/// Gets a <see cref="ISelectDirectoryObjectControl"/> object which represents the second
		/// step of the action wizard (the user can select a target object in the first
		/// step using <see cref="ISelectDirectoryObjectControl"/> embedded to a parent
		/// <see cref="IHomeActionControl"/> object).
		/// </summary>
		ISelectDirectoryObjectControl SelectGroupControl { get; }

		/// <summary>
		/// Gets a <see cref="IMembershipInfoControl"/> object that allows modifying the
		/// target object specified in the first step (the user can select a target object
		/// in the first step using <see cref="ISelectDirectoryObjectControl"/> embedded
		/// to a parent <see cref="IHomeActionControl"/> object).
		/// </summary>
		IMembershipInfoControl GroupMemberEditor { get; }
	}
}
