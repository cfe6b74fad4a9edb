using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	/// <summary>
	/// View of the directory tree used to choose a new parent for objects being moved.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IMoveObjectTreeView : IView
	{
        /// <summary>
        /// Path object to be moved.
        /// </summary>
	    AdsPath MovingObjectPath
        {
            get;
        }

        /// <summary>
        /// Domain of object which will be moved
        /// </summary>
        string MovingObjectsDomain
        {
            get;
        }

        /// <summary>
        /// True when the objects being moved come from the business units container.
        /// </summary>
        bool AreMovingObjectsFromBusinessUnitsContainer { get; }
	}
}
