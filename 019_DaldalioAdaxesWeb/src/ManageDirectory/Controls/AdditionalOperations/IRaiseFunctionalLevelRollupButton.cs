using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
	/// <summary>
	/// Represents a collapsible section control that is capable of raising a Active
	/// Directory funcional level of a domain or forest.
	/// </summary>
	public interface IRaiseFunctionalLevelRollupButton : IRollupButton
	{
		/// <summary>
		/// Gets a panel that is displayed when the current functional level is the highest available.
		/// </summary>
		IPanel HighestLevelPanel { get; }

		/// <summary>
		/// Gets a panel that is displayed when the current funcional level can not be raised for
		/// some reason (e.g. forest and domain controller's operating system is not compatible
		/// with the new functional level).
		/// </summary>
		IPanel CanNotRaiseReasonPanel { get; }

		/// <summary>
		/// Gets a label that is designed to display a reason of why a current functional level
		/// can not be raised.
		/// </summary>
		ILabel CanNotRaiseReasonLabel { get; }

		/// <summary>
		/// Gets a panel that is desinged to provide an available functional level selection.
		/// </summary>
		IPanel AvailableLevelsPanel { get; }

		/// <summary>
		/// Gets a drop down list with the available domain or forest functional levels.
		/// </summary>
		IDropDownList AvailableLevelsDropDownList { get; }

		/// <summary>
		/// Gets a panel that is designed to display a "Raise fucntional level" button.
		/// </summary>
		IPanel FooterPanel { get; }

		/// <summary>
		/// Gets a button that is transmitting a request to raise a funcional level of
		/// a domain or forest.
		/// </summary>
		IButton RaiseLevelButton { get; }
	}
}
