/*
 * Holds the window of list view rows sent to the client, together with counts of rows outside the
 * window on either side, a stability flag and an optional total, and serializes it to JSON through
 * a write-only converter.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.ListView;

[JsonConverter(typeof(ListViewViewportConverter))]
public class ListViewViewport
{
    private readonly ListViewRowInfo[] rows;
    private readonly int countBefore;
    private readonly int countAfter;
    private readonly bool isStable;
    private readonly int? totalCount;

    public ListViewViewport(ListViewRowInfo[] rows, int countBefore, int countAfter, bool isStable, int? totalCount)
    {
        if (rows == null)
        {
            throw new ArgumentNullException(nameof(rows));
        }

        this.rows = rows;
        this.countBefore = countBefore;
        this.countAfter = countAfter;
        this.isStable = isStable;
        this.totalCount = totalCount;
    }

    public ListViewRowInfo[] Rows => this.rows;

    public int CountBefore => this.countBefore;

    public int CountAfter => this.countAfter;

    public bool IsStable => this.isStable;

    public int? TotalCount => this.totalCount;
}

public class ListViewViewportConverter : JsonConverter<ListViewViewport>
{
    private const string propertyNameCountBefore = "countBefore";
    private const string propertyNameCountAfter = "countAfter";
    private const string propertyNameIsStable = "isStable";
    private const string propertyNameTotalCount = "totalCount";
    private const string propertyNameRows = "rows";

    /// <summary>
    /// Writes countBefore, countAfter and isStable always, and totalCount only when it has a value.
    /// Rows go out as one comma-joined string of each row's ToString token, not as a JSON array.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, ListViewViewport value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        writer.WriteNumber(propertyNameCountBefore, value.CountBefore);
        writer.WriteNumber(propertyNameCountAfter, value.CountAfter);
        writer.WriteBoolean(propertyNameIsStable, value.IsStable);
        if (value.TotalCount.HasValue)
        {
            writer.WriteNumber(propertyNameTotalCount, value.TotalCount.Value);
        }

        if (value.Rows.Length > 0)
        {
            StringBuilder rowsBuilder = new StringBuilder();
            for (int i = 0; i < value.Rows.Length; i++)
            {
                if (i > 0)
                {
                    _ = rowsBuilder.Append(',');
                }

                // No Append overload takes ListViewRowInfo, so the boxed row's ToString is
                // appended; group 1 with 2 items, item 3 and selected item 4 become
                // "1:2:0:0,3,4s".
                _ = rowsBuilder.Append(value.Rows[i]);
            }

            writer.WriteString(propertyNameRows, rowsBuilder.ToString());
        }
        else
        {
            // An empty window still writes "rows" as an empty string, so the property is always
            // present.
            writer.WriteString(propertyNameRows, string.Empty);
        }

        writer.WriteEndObject();
    }

    public override ListViewViewport Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Only serialization is supported; reading a viewport from JSON throws.
        throw new NotSupportedException();
    }
}
