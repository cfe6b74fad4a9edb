using System;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebUI.Browsing
{
  /// <summary>
  /// Contains settings for a browsing view column.
  /// </summary>
  [Serializable]
  public class AdmWebUIGridViewColumnSettings : IAdmWebUIGridViewColumnSettings
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AdmWebUIGridViewColumnSettings"/> class.
    /// </summary>
    public AdmWebUIGridViewColumnSettings() {}

    /// <summary>
    /// Creates a new object with default visibility customizations.
    /// </summary>
    /// <param name="columnName">
    /// The name of the column.
    /// </param>
    public AdmWebUIGridViewColumnSettings(string columnName)
    {
      // A null or empty column name is rejected here, but the ColumnName setter and the
      // parameterless constructor used by XmlSerializer do not check, so a loaded instance can
      // still hold one.
      ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");
      this.columnName = columnName;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AdmWebUIGridViewColumnSettings"/> class.
    /// </summary>
    /// <param name="columnName">
    /// The name of the column.
    /// </param>
    /// <param name="defaultVisibilityCustomizations">
    /// The initial value of the DefaultVisibilityCustomizations property.
    /// </param>
    public AdmWebUIGridViewColumnSettings(string columnName,
      AdmWebUIGridViewColumnVisibilityCustomization[] defaultVisibilityCustomizations)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");
      this.columnName = columnName;
      // The array is stored as given, not copied, so later changes to the caller's array show
      // through here.
      this.defaultVisibilityCustomizations = defaultVisibilityCustomizations;
    }

    /// <summary>
    /// Gets or sets the name of the column.
    /// </summary>
    [XmlAttribute("columnName")]
    public string ColumnName
    {
      get { return columnName; }
      set { columnName = value; }
    }

    /// <summary>
    /// Gets or sets the set of visibility customizations for this column.
    /// </summary>
    [XmlIgnore]
    public IAdmWebUIGridViewColumnVisibilityCustomization[] DefaultVisibilityCustomizations
    {
      get
      {
        // A missing list reads as an empty array, so callers never need a null check; the XML form
        // still keeps null and writes no element.
        if (defaultVisibilityCustomizations == null)
        {
          return Array.Empty<IAdmWebUIGridViewColumnVisibilityCustomization>();
        }
        return defaultVisibilityCustomizations
          .Cast<IAdmWebUIGridViewColumnVisibilityCustomization>()
          .ToArray();
      }
      set
      {
        if (value == null)
        {
          defaultVisibilityCustomizations = null;
          return;
        }
        // Null items are dropped before the cast. An item of any other implementing type throws
        // InvalidCastException here, because only the concrete type can be serialized.
        defaultVisibilityCustomizations = value
          .Where(item => item != null)
          .Cast<AdmWebUIGridViewColumnVisibilityCustomization>()
          .ToArray();
      }
    }

    /// <summary>
    /// XmlSerializer only handles concrete types, so this public twin of
    /// DefaultVisibilityCustomizations carries the data; it hands out the stored array itself, null
    /// included, without filtering.
    /// </summary>
    [XmlArray("defaultVisibilityCustomizations", Namespace = "http://vendor.example/schema")]
    [XmlArrayItem("add", typeof(AdmWebUIGridViewColumnVisibilityCustomization))]
    public AdmWebUIGridViewColumnVisibilityCustomization[] DefaultVisibilityCustomizationsInternal
    {
      get { return defaultVisibilityCustomizations; }
      set { defaultVisibilityCustomizations = value; }
    }

    private string columnName;
    private AdmWebUIGridViewColumnVisibilityCustomization[] defaultVisibilityCustomizations;
  }
}
