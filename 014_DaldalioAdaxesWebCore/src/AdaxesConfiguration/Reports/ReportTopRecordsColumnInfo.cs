namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

/// <summary>
/// Represents a column set for report top 10 records item.
/// </summary>
public class ReportTopRecordsColumnInfo
{
    /// <summary>
    /// Describes a column header for the top-records view: the property the values come from and
    /// the label shown.
    /// </summary>
    private readonly string propertyName;
    private readonly string displayName;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportTopRecordsColumnInfo"/> class.
    /// </summary>
    /// <param name="propertyName">Name of the directory object property.</param>
    /// <param name="displayName">Displayed name of the column.</param>
    public ReportTopRecordsColumnInfo(string propertyName, string displayName)
    {
        this.propertyName = propertyName;
        this.displayName = displayName;
    }

    /// <summary>
    /// Gets the name of the directory object property, the column values refer to.
    /// </summary>
    public string PropertyName
    {
        get { return propertyName; }
    }

    /// <summary>
    /// Gets the displayed name of the column.
    /// </summary>
    public string DisplayName
    {
        get { return displayName; }
    }
}

/// <summary>
/// Represents a column value for report top 10 records item.
/// </summary>
public class ReportTopRecordsColumnValue
{
    /// <summary>
    /// Value is untyped because property values can be of any directory type. Consumers must check
    /// its runtime type before formatting it.
    /// </summary>
    private readonly object value;
    private readonly string linkDn;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportTopRecordsColumnValue"/> class.
    /// </summary>
    /// <param name="value">The value of the directory object property.</param>
    /// <param name="linkDn">Distinguished name to access more details about the column value. Can be <see langword="null"/>.</param>
    public ReportTopRecordsColumnValue(object value, string linkDn)
    {
        // A null linkDn means the value is shown as plain text with no link to details.
        this.value = value;
        this.linkDn = linkDn;
    }

    /// <summary>
    /// Gets the value of the directory object property.
    /// </summary>
    public object Value
    {
        get { return value; }
    }

    /// <summary>
    /// Gets the distinguished name to access more details about the column value. Can be <see langword="null"/>.
    /// </summary>
    public string LinkDn
    {
        get { return linkDn; }
    }
}

/// <summary>
/// Represents a report top 10 records item.
/// </summary>
public class ReportTopRecordsItem
{
    /// <summary>
    /// Each row holds exactly two cells: the identifying first column and the column the records
    /// are sorted by.
    /// </summary>
    private readonly ReportTopRecordsColumnValue firstColumn;
    private readonly ReportTopRecordsColumnValue sortByColumn;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportTopRecordsItem"/> class.
    /// </summary>
    /// <param name="firstColumn">First column value.</param>
    /// <param name="sortByColumn">Second column value.</param>
    public ReportTopRecordsItem(ReportTopRecordsColumnValue firstColumn, ReportTopRecordsColumnValue sortByColumn)
    {
        // Neither cell is checked, so either may be null and consumers must allow for it.
        this.firstColumn = firstColumn;
        this.sortByColumn = sortByColumn;
    }

    /// <summary>
    /// Gets the first column.
    /// </summary>
    public ReportTopRecordsColumnValue FirstColumn
    {
        get { return firstColumn; }
    }

    /// <summary>
    /// Gets the second column.
    /// </summary>
    public ReportTopRecordsColumnValue SortByColumn
    {
        get { return sortByColumn; }
    }
}
