namespace Daldalio.Adaxes.Web.Common.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Web;

	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Management;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Web.Resources;

	/// <summary>
	/// Controls the viewing of notices for service.
	/// </summary>
	public class ServiceNoticeViewerPresenter
		: AuthenticatedUserPresenter<IServiceNoticeViewer>
	{
		/// <summary>
		/// The text after this prefix in a cookie name is taken as the notice id.
		/// </summary>
		private const string closedNoticesCookieNamePrefix = "ClosedNotices_";

		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="ServiceNoticeViewerPresenter"/> class.
		/// </summary>
		/// <param name="view">Interacts with viewing notices for service.</param>
		public ServiceNoticeViewerPresenter(IServiceNoticeViewer view)
			: base(view)
		{
		}

		/// <summary>
		/// Loads the view.
		/// </summary>
		public void Load()
		{
			IAdmService nearestService = NearestService;
			IAdmServiceNoticeBoard serviceNoticeBoard = nearestService.GetNoticeBoard();
			
			View.DialogTitle = nearestService.DnsHostName;

			// The returned dictionary is never null, so the null test below never succeeds.
			var closedNotices = GetClosedNotices();

			int noticeCount = serviceNoticeBoard.Count;
			for (int i = 0; i < noticeCount; i++)
			{
				IAdmServiceNotice notice = (IAdmServiceNotice)serviceNoticeBoard.GetItem(i);
				// Only warning and severe notices are shown; other types are skipped whatever
				// their cookie state.
				if (notice.Type == ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_ALERT
					|| notice.Type == ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_CRITICALISSUE)
				{
					// A closed notice comes back when its type differs from the one stored in the
					// cookie, for example a closed warning that becomes severe.
					if (closedNotices == null
						|| !closedNotices.ContainsKey(notice.Id)
						|| closedNotices[notice.Id] != notice.Type)
					{
						View.ServiceNotices.Add(notice);
					}
				}
			}

			// The viewer is hidden when nothing is left to show; otherwise the first remaining
			// notice is displayed.
			if (View.ServiceNotices.Count == 0)
			{
				View.Visible = false;
			}
			else
			{
				View.DisplayNotice(View.ServiceNotices[0]);
			}
		}

		/// <summary>
		/// Returns the notices which have been closed by the current 
		/// administrator.
		/// </summary>
		/// <returns></returns>
		/// <remarks>The cookie's value contains the notice severity (in decimal format).</remarks>
		/// <example>
		/// ClosedNotices_078b5913-097c-45a2-998c-b681e8cb2e53: 1 (warning)
		/// </example>
		private Dictionary<string, ADM_SERVICENOTICETYPE_ENUM> GetClosedNotices()
		{
			// Notice ids are compared without regard to case, so ids differing only in case count
			// as one.
			var result = new Dictionary<string, ADM_SERVICENOTICETYPE_ENUM>(StringComparer.OrdinalIgnoreCase);

			for (int i = 0; i < View.Context.Request.Cookies.Count; i++)
			{
				var cookie = View.Context.Request.Cookies[i];
				if (cookie.Name.StartsWith(closedNoticesCookieNamePrefix, StringComparison.Ordinal))
				{
					string noticeId = cookie.Name.Substring(closedNoticesCookieNamePrefix.Length);
					string value = cookie.Value;

					int severity;
					// Values that are not integers or not defined enum members are ignored, so a
					// damaged cookie only re-shows its notice.
					if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out severity)
						&& Enum.IsDefined(typeof(ADM_SERVICENOTICETYPE_ENUM), severity))
					{
						ADM_SERVICENOTICETYPE_ENUM noticeSeverity = (ADM_SERVICENOTICETYPE_ENUM)severity;

						// When several cookies map to the same id, the first one read wins.
						if (!result.ContainsKey(noticeId))
						{
							result.Add(noticeId, noticeSeverity);
						}
					}
				}
			}

			return result;
		}
	}
}
