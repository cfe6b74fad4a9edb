using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Integer editor where a null Value means unspecified; MinValue and MaxValue are plain ints,
	/// so a bound is always in force.
	/// </summary>
	public interface IIntegerValueEditor : INumberEditor
	{
		/// <summary>
		/// Gets or sets the value in the editor. It may be <c>null</c> reference, which means
		/// that the value is not specified.
		/// </summary>
		int? Value { get; set; }

		/// <summary>
		/// Gets or sets the minimum value allowed by the editor.
		/// </summary>
		int MinValue { get; set; }

		/// <summary>
		/// Gets or sets the maximum value allowed by the editor.
		/// </summary>
		int MaxValue { get; set; }
	}
}
