using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	/// <summary>
	/// Defines an interface which provides information about a bound directory object.
	/// </summary>
	public interface IDirectoryObjectPage : IPage
	{
		/// <summary>
		/// Gets or sets current object info.
		/// </summary>
		/// <value>Current object info.</value>
		BoundDirectoryObjectInfo CurrentObjectInfo { get; set; }
	}
}
