using Daldalio.Adaxes.Web.Common.Core.ListView.Export;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Reports;
using Daldalio.Adaxes.Web.Common.Reports.Documents;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common.Directory.Search;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Resources;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
    /// <summary>
	/// List view data provider that collects plain data obtained from <see cref="IListItemsStorage"/>.
	/// </summary>
	public class PlainListViewDataProvider : ListViewDataProvider
    {
        /// <summary>
		/// Initializes new instance of the <see cref="PlainListViewDataProvider"/>.
		/// </summary>
		/// <param name="listItems">Items for listing.</param>
		/// <param name="admObjectProvider">Aps object provider.</param>
		/// <param name="resourceProvider">Container for localizable resources.</param>
		/// <param name="managedDomainsUtils">Managed domains utils.</param>
		/// <param name="adsiConvert">ADSI datatypes converter.</param>
		/// <exception cref="ArgumentNullException"><paramref name="listItems"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="admObjectProvider"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="resourceProvider"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="managedDomainsUtils"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="adsiConvert"/> is null.</exception>
		public PlainListViewDataProvider(
            IAdmListItemsWrapper listItems,
            IAdmObjectProvider admObjectProvider,
            IResourceProvider resourceProvider,
            IManagedDomainsUtils managedDomainsUtils,
            IAdsiConvert adsiConvert)
            : base(
                admObjectProvider,
                resourceProvider,
                managedDomainsUtils,
                adsiConvert)
        {
            // A plain provider has no other item source, so it refuses null up front rather than
            // failing later on first use of ListItems.
            if (listItems == null)
            {
                throw new ArgumentNullException("listItems");
            }

            // Base storage that the inherited paging, sorting and grouping logic reads items from.
            ListItems = listItems;
        }

        /// <summary>
		/// Initializes new instance of the <see cref="PlainListViewDataProvider"/>.
		/// </summary>
		/// <param name="admObjectProvider">Aps object provider.</param>
		/// <param name="resourceProvider">Container for localizable resources.</param>
		/// <param name="managedDomainsUtils">Managed domains utils.</param>
		/// <param name="adsiConvert">ADSI datatypes converter.</param>
		/// <exception cref="ArgumentNullException"><paramref name="admObjectProvider"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="resourceProvider"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="managedDomainsUtils"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="adsiConvert"/> is null.</exception>
		protected PlainListViewDataProvider(
            IAdmObjectProvider admObjectProvider,
            IResourceProvider resourceProvider,
            IManagedDomainsUtils managedDomainsUtils,
            IAdsiConvert adsiConvert)
            : base(
                admObjectProvider,
                resourceProvider,
                managedDomainsUtils,
                adsiConvert)
        {
        }

        /// <summary>
		/// <para>Converts list of property names to columns.</para>
		/// <para>It simply returns its argument because <see cref="PlainListViewDataProvider"/>
		/// doesn't aggregate search objects and their properties.</para>
		/// </summary>
		/// <param name="propertyNames">Names of properties to aggregate.</param>
		/// <exception cref="ArgumentNullException"><paramref name="propertyNames"/> is null.</exception>
		protected override object[] ConvertToColumns(
            string[] propertyNames)
        {
            // Plain items carry their values under the property names themselves, so the names
            // serve as the columns as they are.
            if (propertyNames == null)
            {
                throw new ArgumentNullException("propertyNames");
            }

            // A fresh object[] is built so that changes made to the columns by callers never write
            // back into the caller's string[]. An empty input gives an empty array.
            object[] result = new object[propertyNames.Length];
            propertyNames.CopyTo(result, 0);
            return result;
        }

        /// <summary>
		/// <para>Creates partially initialized instance of <see cref="IReportDocument"/>.</para>
		/// <para>The returned report document is initialized with type and title
		/// provided via <paramref name="parameters"/>.</para>
		/// </summary>
		/// <param name="documentFactory">Factory of report documents.</param>
		/// <param name="parameters">Params of template methods.</param>
		/// <exception cref="ArgumentNullException"><paramref name="documentFactory"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="parameters"/> is null.</exception>
		protected override Task<IReportDocument> CreateExportDocumentAsync(
            IReportDocumentFactory documentFactory,
            ListViewExportParams parameters)
        {
            if (documentFactory == null)
            {
                throw new ArgumentNullException("documentFactory");
            }

            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Only the document type and title are set at this point. The columns and options come
            // in through Init below and have to be applied before any rows are written.
            IReportDocument result = documentFactory.CreateDocument(
                parameters.DocumentOptions.DocumentType,
                parameters.Title);

            var columns = new ReportColumns(parameters.Columns);
            var info = new ReportDocumentInitInfo(parameters.DocumentOptions, columns);
            result.Init(info);

            // The work is synchronous, so the result is wrapped in an already completed task to
            // meet the async contract of the base class.
            return Task.FromResult(result);
        }
    }
}
