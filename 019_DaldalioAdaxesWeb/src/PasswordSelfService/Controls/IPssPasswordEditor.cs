using Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.PasswordSelfService.Controls
{
	/// <summary>
	/// The same as <see cref="IPasswordEditor"/> regular password editor control
	/// but with the Password Self Service extension. If the element with name
	/// 'pss-cookie' appears in the form the value will be passed together
	/// with the other parameters.
	/// </summary>
	public interface IPssPasswordEditor : IPasswordEditor
	{
		/// <summary>
		/// Gets or sets the cookie.
		/// </summary>
		string PssCookie { get; set; }
	}
}
