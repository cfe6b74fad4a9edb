using System.Web.UI;
using Daldalio.Adaxes.Web.Common.UserControls;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
	/// <summary>
	/// Represents a view for a custom Home page action that allows selecting
	/// a group and a DN value of a <seealso cref="Application.HomePageActionInfo.TargetObjectSourceAttributeName"/>
	/// attribute to be added or removed to the group.
	/// </summary>
	public interface IChangeGroupMemberHomeActionControl : ITargetObjectHomeActionControl
	{
		/// <summary>
		/// Gets a <see cref="ISelectDirectoryObjectControl"/> object which represents the second
		/// step of the action wizard (the user can select a target object in the first
		/// step using <see cref="ISelectDirectoryObjectControl"/> embedded to a parent
		/// <see cref="IHomeActionControl"/> object).
		/// </summary>
		ISelectDirectoryObjectControl SelectGroupControl { get; }
	}
}
