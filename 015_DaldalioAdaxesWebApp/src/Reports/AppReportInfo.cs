/*
 * Copies a report DTO through the base constructor and adds a fixed flag telling whether it is
 * browsable.
 */
using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.App.Reports
{
	public class AppReportInfo : ReportInfoDto
	{
		public AppReportInfo(ReportInfoDto prototype, bool isBrowsable) :
			base(prototype)
		{
			this.isBrowsable = isBrowsable;
		}

		public bool IsBrowsable
		{
			get { return isBrowsable; }
		}

		private readonly bool isBrowsable;
	}
}
