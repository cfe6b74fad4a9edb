/*
 * Text box with text, a read-only switch and an autocomplete switch.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region ITextBox

	public interface ITextBox : IWebControl
	{
		bool AutoCompleteEnabled { get; set; }
		string Text { get; set; }
		bool ReadOnly { get; set; }
	}

	#endregion
}
