/*
 * Runs a report export as a cancelable directory operation. It settles the column set, gets list
 * items from the subclass, polls until they finish generating, then renders a report document
 * whose bytes become the result's ExtraData. Subclasses supply GetListItems and may override
 * PrepareColumns, CreateDocument and GenerateDocumentAsync. PrepareColumns must leave Columns
 * non-null, because GetAllColumns reads it. Cancel and ExecuteAsync share one
 * CancellationTokenSource, which ExecuteAsync disposes when it ends, and PrepareResultForClient
 * later swaps the bytes for the blob publisher's return value.
 */
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Export.Dto;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Export;

/// <summary>
/// Client export settings shared by every export kind. Columns may arrive null and is filled in by
/// PrepareColumns.
/// </summary>
public class ExportOperationParams
{
    public string Title { get; set; }

    public ColumnsDto Columns { get; set; }

    public DocumentDto Document { get; set; }
}

public abstract class ExportOperation(ExportOperationParams parameters, IDirectoryObjectProvider objectProvider,
    IDirectorySearcherFactory searcherFactory, ILocalizationContextInitializer localizationContextInitializer,
    IBlobPublisher blobPublisher) : IDirectoryOperation, ICancelableOperation
{
    /// <summary>
    /// Polling starts at 125 ms and grows by 125 ms per round until it reaches 1000 ms: 125, 250,
    /// ..., 1000, then it stays at 1000.
    /// </summary>
    private const int pollMinIntervalMs = 125;
    private const int pollMaxIntervalMs = 1000;

    private readonly ExportOperationParams parameters = parameters;
    private readonly IDirectoryObjectProvider objectProvider = objectProvider;
    private readonly IDirectorySearcherFactory searcherFactory = searcherFactory;
    private readonly ILocalizationContextInitializer localizationContextInitializer = localizationContextInitializer;
    private readonly IBlobPublisher blobPublisher = blobPublisher;
    /// <summary>
    /// Signalled by Cancel and disposed in ExecuteAsync's finally block.
    /// </summary>
    private readonly CancellationTokenSource cts = new();

    public async Task<OperationResult> ExecuteAsync()
    {
        try
        {
            var cancellationToken = cts.Token;
            // The custom localization context stays active through column preparation, the search
            // and document generation, and ends with the using block.
            using (localizationContextInitializer.SetCustomContext())
            {
                // Columns must be settled before GetListItems, which derives the properties to
                // fetch from them.
                PrepareColumns();
                var listItems = await GetListItems().ConfigureAwait(false);
                var pollInterval = pollMinIntervalMs; // give server a chance generate all the items quickly at first
                if (!listItems.Completed)
                {
                    while (!listItems.Completed)
                    {
                        try
                        {
                            // Each round asks for the next 50 IDs and ignores them, then waits.
                            listItems.GetNextIDs(50); // touch enumerator

                            // The delay observes the token, so a cancel that arrives during the
                            // wait throws here. The explicit check catches a cancel that lands
                            // just as the delay completes.
                            await Task.Delay(pollInterval, cancellationToken);
                            cancellationToken.ThrowIfCancellationRequested();

                            if (pollInterval < pollMaxIntervalMs)
                                pollInterval += pollMinIntervalMs;
                        }
                        catch (OperationCanceledException)
                        {
                            // On cancellation, generation is aborted and the exception rethrown;
                            // the outer catch turns it into an error result.
                            listItems.Abort();
                            throw;
                        }
                    }
                }
                // Errors raised while the items were generating become the result, and no document
                // is built.
                if (listItems.GenerationException != null)
                {
                    return new OperationResult(listItems.GenerationException);
                }

                var retrieveReport = await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ReportRoot).ConfigureAwait(false);
                var documentFactory = retrieveReport.As<IReportDocumentFactory>();
                var document = CreateDocument(documentFactory);
                document.FromDto(Parameters.Document);
                // Columns is assigned after FromDto, so the document uses the prepared column set.
                document.Columns = this.parameters.Columns;
                var generationResult = await GenerateDocumentAsync(document, listItems).ConfigureAwait(false);
                if (generationResult.ResultType == OperationResultType.Success)
                {
                    // A successful result must carry byte[] in ExtraData. Any other type throws
                    // InvalidCastException, which the catch below reports as a failure.
                    var data = (byte[]) generationResult.ExtraData;
                    generationResult.ExtraData = data;
                }
                return generationResult;
            }
        }
        catch (Exception e)
        {
            // Any failure, including cancellation, is returned as an OperationResult instead of
            // being thrown.
            return new OperationResult(e);
        }
        finally
        {
            cts.Dispose();
        }
    }

    /// <summary>
    /// A null result throws. Byte data is published with the flag set to true and replaced by what
    /// the publisher returns. Other ExtraData, such as on a failed result, is left as it is.
    /// </summary>
    public void PrepareResultForClient(OperationResult result)
    {
        ExceptionHelper.ThrowIfNull(result, nameof(result));

        if (result.ExtraData is byte[] data)
            result.ExtraData = blobPublisher.Publish(data, true);
    }

    /// <summary>
    /// ObjectDisposedException is swallowed, so a Cancel call after ExecuteAsync has finished does
    /// nothing.
    /// </summary>
    public void Cancel()
    {
        try
        {
            cts.Cancel();
        }
        catch (ObjectDisposedException)
        {
        }
    }

    protected virtual void PrepareColumns()
    {
        if (parameters.Columns == null)
            parameters.Columns = new ColumnsDto(new[] { AttributeNames.Name, AttributeNames.Description });
    }

    protected ExportOperationParams Parameters => parameters;

    protected IDirectoryObjectProvider ObjectProvider => objectProvider;

    protected IDirectorySearcherFactory SearcherFactory => searcherFactory;

    protected virtual IReportDocument CreateDocument(IReportDocumentFactory documentFactory)
    {
        return documentFactory.CreateDocument(Parameters.Document.Type);
    }

    protected abstract Task<IListItems> GetListItems();

    protected virtual Task<OperationResult> GenerateDocumentAsync(IReportDocument document, IListItems listItems)
    {
        return document.GenerateDocumentAsync(listItems, this.parameters.Title);
    }

    /// <summary>
    /// Returns the visible columns plus the sort and group columns when they are not already there,
    /// compared case-insensitively. For example, visible [name, description], sort by Name and
    /// group by department gives [name, description, department]. The capacity leaves room for
    /// those two extras.
    /// </summary>
    protected IList<string> GetAllColumns()
    {
        var columns = new List<string>(this.Parameters.Columns.VisibleColumns.Length + 2);
        columns.AddRange(Parameters.Columns.VisibleColumns);

        var comparer = StringComparer.OrdinalIgnoreCase;
        if (Parameters.Columns.SortBy != null && !columns.Exists(prop => comparer.Equals(prop, Parameters.Columns.SortBy.Column)))
        {
            columns.Add(Parameters.Columns.SortBy.Column);
        }
        if (Parameters.Columns.GroupBy != null && !columns.Exists(prop => comparer.Equals(prop, Parameters.Columns.GroupBy)))
        {
            columns.Add(Parameters.Columns.GroupBy);
        }
        return columns;
    }

    /// <summary>
    /// Names that are not virtual columns are fetched as they are. A virtual column adds the
    /// properties it loads, or nothing when that is null. The case-insensitive set drops
    /// duplicates, so two virtual columns that need the same property fetch it once. The output
    /// order is not guaranteed.
    /// </summary>
    protected static IList<string> GetPropertiesToFetch(IList<string> columns)
    {
        var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (var columnName in columns)
        {
            var column = VirtualColumns.Instance.GetColumn(columnName);
            if (column == null)
            {
                // regular column
                result.Add(columnName);
            }
            else
            {
                var propertiesToLoad = column.GetPropertiesToLoad();
                if (propertiesToLoad != null)
                    result.UnionWith(propertiesToLoad);
            }
        }

        return result.ToArray();
    }
}
