/*
 * Check box contract extended with a radio group name.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IRadioButton

	public interface IRadioButton : ICheckBox
	{
		string GroupName { get; set; }
	}

	#endregion
}
