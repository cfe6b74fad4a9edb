using System.Linq;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents web-control, which is textbox with button and link. When you click button or link,
	///  you open a popup page, where you can accomplish one of the following actions: select an object
	/// from Directory, specify DN.
	/// </summary>
	public interface ISelectObjectTextBoxBase : IWebControl
	{
		/// <summary>
		/// Gets or sets the actual value.
		/// </summary>
		string Value { get; set; }

		/// <summary>
		/// Gets or sets the text that is displayed in the text box.
		/// </summary>
		string DisplayValue { get; set; }
		
		/// <summary>
		/// Displays the provided object instead of currently assigned.
		/// </summary>
		/// <param name="objectReference">The directory object.</param>
		void DisplayObject(IAdmObjectReference objectReference); 

		/// <summary>
		/// Gets the object than corresponds to the current value.
		/// </summary>
		/// <returns>An instance of <see cref=" AdmObjectReference"/> class.</returns>
		AdmObjectReference GetObject();
	}
}
