namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
    /// <summary>
    /// Provides parameters of <see cref="ScheduledReportsListViewDataProvider"/>
    /// </summary>
    public class ScheduledReportsListViewDataProviderParams : ListViewDataProviderParams
    {
        /// <summary>
        ///Overrides provider type from <see cref="ListViewDataProviderParams"/>
        /// </summary>
        public override ListViewDataProviderType ProviderType
        {
            // This provider has no settings of its own. Only the type discriminator is needed for
            // JSON resolution.
            get { return ListViewDataProviderType.ScheduledReports; }
        }
    }
}
