using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	/// <summary>
	/// View that shows the service notices of the nearest service one at a time.
	/// </summary>
	public interface IServiceNoticeViewer : IView
	{
		/// <summary>
		/// Gets or sets the title of the notice dialog.
		/// </summary>
		string DialogTitle { get; set; }

		/// <summary>
		/// Gets the notices to show.
		/// </summary>
		IList<IAdmServiceNotice> ServiceNotices { get; }

		/// <summary>
		/// Shows the given notice.
		/// </summary>
		void DisplayNotice(IAdmServiceNotice noticeToDisplay);
	}
}
