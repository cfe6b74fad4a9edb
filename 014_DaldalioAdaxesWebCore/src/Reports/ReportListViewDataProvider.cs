using System;
using Autofac;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Export.Dto;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using ColumnsDto = Daldalio.Adaxes.Models.Common.ColumnsDto;

namespace Daldalio.Adaxes.Web.Core.Reports;

/// <summary>
/// Provides a data source for the list view.
/// </summary>
[ServiceRegistration]
public sealed class ReportListViewDataProvider : ListViewDataProvider<ReportDataProviderCreateParams, ReportListViewDataProviderContext>
{
    private readonly Guid reportId;
    private readonly ReportArgumentsDto reportArguments;
    private readonly ReportColumns reportColumns;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportListViewDataProvider"/> class.
    /// </summary>
    /// <param name="createParams">Parameters for the instance of the <see cref="ReportListViewDataProvider"/> class.</param>
    /// <param name="context">Data provider context.</param>
    public ReportListViewDataProvider(ReportDataProviderCreateParams createParams, ReportListViewDataProviderContext context) : base(createParams, context)
    {
        reportId = createParams.GenerateReportResult.ReportId;
        reportArguments = createParams.GenerateReportResult.ReportArguments;
        reportColumns = createParams.ReportColumns;
    }

    // <inheritdoc/>
    protected override object[] ConvertToColumns(string[] propertyNames)
    {
        if (propertyNames == null)
        {
            throw new ArgumentNullException(nameof(propertyNames));
        }

        return reportColumns.ConvertToRawColumns(propertyNames);
    }

    // <inheritdoc/>
    public override int[] GetNextIDs(int pageSize)
    {
        int[] result = base.GetNextIDs(pageSize);
        if (result == null)
        {
            return null;
        }

        if (ListItems.HasUnreadableItems(result, Context.ConfigurationRestrictor))
        {
            return ListItems.RemoveUnreadableItemIds(result, Context.ConfigurationRestrictor);
        }

        return result;
    }

    /// <inheritdoc/>
    public override ListViewExportOperationParams CreateExportOperationParams(int[] ids, string title, ColumnsDto columns, DocumentDto document)
    {
        ExceptionHelper.ThrowIfNull(ids, nameof(ids));

        return new ListViewExportOperationParams
        {
            Items = ListItems.Copy(ids),
            ReportId = reportId,
            ReportArguments = reportArguments,

            Columns = columns,
            Document = document,
            Title = title
        };
    }
}
