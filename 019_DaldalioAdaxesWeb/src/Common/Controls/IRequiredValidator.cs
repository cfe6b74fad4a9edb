using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.Common.Controls {
	/// <summary>
	/// Validator that rejects an empty value of the control it validates.
	/// </summary>
	[AspNetHostingPermission( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	[AspNetHostingPermission( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	public interface IRequiredValidator : IBaseValidator {
	}
}
