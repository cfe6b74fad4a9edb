namespace Daldalio.Adaxes.Web.Common {
	using System.Security.Permissions;
	using System.Web;
	using Controls;

	/// <summary>
	/// Interface from which all new views should be inherited
	/// instead of old <see cref="IView"/>.
	/// Views, that use new presentation model may be tested apart from <see cref="Pages.IPage"/>.
	/// </summary>
	[AspNetHostingPermissionAttribute( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	[AspNetHostingPermissionAttribute( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	public interface IView2: IView
	{
		/// <summary>
		/// Gets the presenter this view has.
		/// </summary>
		IPresenter Presenter { get; }
	}
}
