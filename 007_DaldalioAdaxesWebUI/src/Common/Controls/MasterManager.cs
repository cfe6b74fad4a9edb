using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// The master manager of the Dialog, Print and SimpleMasterPage masters: their MasterManager
	/// holds a <see cref="BaseMasterManager"/>, which is abstract; the Skeleton master holds the
	/// <see cref="SkeletonMasterManager"/>.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.MasterManager")]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class MasterManager : BaseMasterManager
	{
	}
}
