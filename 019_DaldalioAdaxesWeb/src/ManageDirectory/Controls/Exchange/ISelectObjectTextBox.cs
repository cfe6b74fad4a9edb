using System.Linq;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents web-control, which is textbox with button and link. When you click button or link,
	/// you open a popup page, where you can perform one of the following actions:
	/// select an object from Directory; specify a DN.
	/// </summary>
	public interface ISelectObjectTextBox : ISelectObjectTextBoxBase
	{
		/// <summary>
		/// Gets or sets the recipient path.
		/// </summary>
		/// <value>An <c>IAdsPath</c> object that represents a recipient path.</value>
		AdsPath RecipientPath { get; set; }

		/// <summary>
		/// Gets or sets the recipients paths.
		/// </summary>
		/// <value>An array of <c>IAdsPath</c> objects that represent recipients paths.</value>
		AdsPath[] RecipientPaths { get; set; }
	}
}
