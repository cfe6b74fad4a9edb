using System;
using System.Net;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Reports {

  /// <summary>
  /// Provides scripting context for calculate report custom column scripts.
  /// </summary>
  public class ReportCustomColumnScriptContext : ReportScriptContextBase {

    private readonly int[] itemIds;
    private readonly object[] results;
    private readonly IAdmListItems reportItems;
    private int itemId;
    private IAdmListItem reportItem;
    private readonly string columnId;
    private readonly string columnDisplayName;
    private readonly ADM_REPORTCUSTOMCOLUMNTYPE_ENUM valueType;
    private object columnValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportCustomColumnScriptContext"/> class.
    /// </summary>
    /// <exception cref="ArgumentNullException">Is thrown if <paramref name="arguments"/> is a null reference (Nothing in Visual Basic).</exception>
    public ReportCustomColumnScriptContext(IAdmListItems reportItems, IAdmReportArguments arguments, ClientContext recipientClientContext, NetworkCredential runAs,
      string columnId, string columnDisplayName, ADM_REPORTCUSTOMCOLUMNTYPE_ENUM valueType, int[] itemIds) : base(recipientClientContext, runAs, arguments) {
        // Checked again even though the base constructor has already received the arguments.
        if (arguments == null) {
        throw new ArgumentNullException("arguments");
      }

      this.reportItems = reportItems ?? throw new ArgumentNullException("reportItems");
      this.columnId = columnId;
      this.columnDisplayName = columnDisplayName;
      this.valueType = valueType;
      this.itemIds = itemIds ?? throw new ArgumentNullException("itemIds");
      // One result slot per item ID, in the same order. An empty ID array gives an empty result
      // array.
      this.results = new object[this.itemIds.Length];
    }

    internal override void PerformPostExecutionTasks() {
      // nothing to do here
    }

    internal override string GetContextVariableName() {
      return "Context";
    }

    public string ColumnId {
      get {
        return columnId;
      }
    }

    public string ColumnDisplayName {
      get {
        return columnDisplayName;
      }
    }

    public ADM_REPORTCUSTOMCOLUMNTYPE_ENUM ValueType {
      get {
        return this.valueType;
      }
    }

    public object Value {
      get {
        return columnValue;
      }
      set {
        columnValue = value;
      }
    }

    public IAdmListItem ReportItem {
      get {
        // Fetched lazily for the current ItemID. Setting ItemID clears it.
        return (reportItem ?? (reportItem = reportItems.GetItem(ItemID)));
      }
    }

    public int[] ItemIds {
      get {
        return itemIds;
      }
    }

    public object[] Results {
      get {
        return results;
      }
    }

    public int ItemID {
      get {
        return itemId;
      }
      set {
        // Resets the cached item so that ReportItem follows the new ID.
        itemId = value;
        reportItem = null;
      }
    }

    /// <summary>
    /// Gets the directory object associated with the report item.
    /// </summary>
    /// <returns>Directory object.</returns>
    public IAdmTop GetDirectoryObject() {
      // Uses the field directly and does not read through ReportItem. The object is returned
      // non-pipelined.
      IAdmTop rv = reportItems.GetDirectoryObject(itemId);
      if (rv != null) {
        return rv.GetPipelined<IAdmTop>(false);
      } else {
        return null;
      }
    }

    /// <summary>
    /// Gets the directory object associated with the report item.
    /// </summary>
    /// <returns>Directory object.</returns>
    [Obsolete("Use the GetDirectoryObject method instead.")]
    public IAdmTop GetADObject() {
      return GetDirectoryObject();
    }
  }
}
