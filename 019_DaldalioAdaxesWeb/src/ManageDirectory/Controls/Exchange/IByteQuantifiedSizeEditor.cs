using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents web-control that allows to specify an amount of bytes quantified by a formatting rule
	/// (kilobytes, megabytes and so on).
	/// </summary>
	public interface IByteQuantifiedSizeEditor : INumberEditor, IWebControl
	{
		/// <summary>
		/// Gets or sets a value controling how the value should be edited and displayed.
		/// </summary>
		ByteQuantifiedSizeEditorDisplayMode DisplayMode { get; set; }

		/// <summary>
		/// Gets or sets the value in the editor. It might be <c>null</c> reference, 
		/// which means that the value is not specified.
		/// </summary>
		Interop.Adsi.Exchange.IAdmByteQuantifiedSize Value { get; set; }

		/// <summary>
		/// Gets or sets the minimum value allowed by the editor. If minimum isn't set then its equals to null.
		/// In this case any value is valid.
		/// </summary>
		Interop.Adsi.Exchange.IAdmByteQuantifiedSize MinValue { get; set; }

		/// <summary>
		/// Gets or sets the maximum value allowed by the editor. If maximum isn't set then its equals to null.
		/// In this case any value is valid.
		/// </summary>
		Interop.Adsi.Exchange.IAdmByteQuantifiedSize MaxValue { get; set; }
	}
}
