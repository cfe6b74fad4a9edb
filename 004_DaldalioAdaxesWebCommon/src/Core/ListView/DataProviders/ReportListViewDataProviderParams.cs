/*
 * Carries the report generation id for a report list view. Its ProviderType is fixed to Report,
 * matching the converter's Report case.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
    /// <summary>
	/// Params of ReportListViewDataProvider.
	/// </summary>
	public class ReportListViewDataProviderParams : ListViewDataProviderParams
    {
        /// <summary>
        /// This is Guid.Empty until the setter is called.
        /// </summary>
        private Guid generationId;

        public override ListViewDataProviderType ProviderType
        {
            get { return ListViewDataProviderType.Report; }
        }

        /// <summary>
		/// Id of report generation
		/// </summary>
		public Guid GenerationId
		{
            get { return generationId; }
            set { generationId = value; }
		}
	}
}
