/*
 * Carries the inputs for exporting list view items: a required document, an optional title that
 * may be null, and a flag that limits the export to selected items.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.ListView;

public class ExportListViewItemsModel
{
    private readonly Core.Export.Dto.DocumentDto document;
    private readonly string? title;
    private readonly bool selectedOnly;

    public ExportListViewItemsModel(Core.Export.Dto.DocumentDto document, string? title, bool selectedOnly)
    {
        if (document == null)
        {
            throw new ArgumentNullException(nameof(document));
        }

        this.document = document;
        this.title = title;
        this.selectedOnly = selectedOnly;
    }

    public Core.Export.Dto.DocumentDto Document => this.document;

    public string? Title => this.title;

    public bool SelectedOnly => this.selectedOnly;
}
