using Daldalio.Adaxes.Web.Common.UserControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// A directory object picker limited to users and groups that can also list the well-known
	/// security principals (<see cref="SelectPrincipalControl"/>).
	/// </summary>
	public interface ISelectPrincipalControl : ISelectDirectoryObjectControl
	{
	}
}
