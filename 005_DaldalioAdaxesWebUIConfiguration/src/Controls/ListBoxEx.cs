using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	/// <summary>
	/// The list box of the configurator's forms; the form code uses it as a plain <see cref="ListBox"/>.
	/// </summary>
	internal class ListBoxEx : ListBox
	{
	}
}
