using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
	/// <summary>
	/// Represents a view for a custom Home page action that allows moving
	/// a target object between two containers.
	/// </summary>
	public interface IMoveObjectHomeActionControl : ITargetObjectHomeActionControl
	{
		/// <summary>
		/// Gets a panel that contains <see cref="ISelectDirectoryContainerControl"/> object.
		/// </summary>
		IPanel SelectTargetContainerPanel { get; }

		/// <summary>
		/// Gets a <see cref="ISelectDirectoryContainerControl"/> object which represents the second
		/// step of the action wizard (the user can select a target object in the first
		/// step using <see cref="ITargetObjectHomeActionControl.SelectTargetObjectControl"/> embedded
		/// to a parent <see cref="IHomeActionControl"/> object).
		/// </summary>
		ISelectDirectoryContainerControl SelectTargetContainerControl { get; }
	}
}
