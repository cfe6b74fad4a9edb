/*
 * Read-only holder of a report's id and name with three report counts, all fixed at construction.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	/// <summary>
	/// Encapsulates basic report overview data.
	/// </summary>
	public class ReportOverviewInfo
	{
		#region Constructors

		/// <summary>
		/// Nothing is range-checked here: negative counts and a null name are stored as given.
		/// </summary>
		public ReportOverviewInfo(Guid id, string name, int mainReportsCount, int sidebarReportsCount, int relatedReportsCount)
		{
			this.id = id;
			this.name = name;
			
			this.mainReportsCount = mainReportsCount;
			this.sidebarReportsCount = sidebarReportsCount;
			this.relatedReportsCount = relatedReportsCount;
		}

		/// <summary>
		/// Only id and name are set, so MainReportsCount, SidebarReportsCount and
		/// RelatedReportsCount all read as zero, the int default.
		/// </summary>
		public ReportOverviewInfo(Guid id, string name)
		{
			this.id = id;
			this.name = name;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Report ID.
		/// </summary>
		public Guid Id
		{
			get { return id; }
		}

		/// <summary>
		/// Report name.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		public int MainReportsCount
		{
			get { return mainReportsCount; }
		}

		public int SidebarReportsCount
		{
			get { return sidebarReportsCount; }
		}

		public int RelatedReportsCount
		{
			get { return relatedReportsCount; }
		}

		#endregion

		#region Private Fields

		private Guid id;
		private string name;
		private int mainReportsCount;
		private int sidebarReportsCount;
		private int relatedReportsCount;

		#endregion
	}
}
