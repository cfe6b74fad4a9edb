using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.Common.Controls {
	/// <summary>
	/// Validator that checks the value of the control it validates against a regular expression.
	/// </summary>
	[AspNetHostingPermission( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	[AspNetHostingPermission( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	public interface IRegExpValidator : IBaseValidator {
	}
}
