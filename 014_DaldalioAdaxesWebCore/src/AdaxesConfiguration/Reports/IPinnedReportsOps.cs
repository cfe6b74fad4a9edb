using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	/// <summary>
	/// The reports pinned by the current user.
	/// </summary>
	public interface IPinnedReportsOps
	{
		/// <summary>
		/// Only the reports whose IDs pass <paramref name="predicate"/> are returned; null returns
		/// all of them.
		/// </summary>
		Task<PinnedReportDto[]> GetPinnedReportsAsync(Func<Guid, bool>? predicate);
	}
}
