/*
 * Stores the configuration of one grid column: its name and its default visibility customizations,
 * mapped to an XML attribute and an array of add elements.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Browsing;

public class GridViewColumnSettings
{
    private string columnName;
    private GridViewColumnVisibilityCustomization[] defaultVisibilityCustomizations;

    public GridViewColumnSettings()
    {
    }

    /// <summary>
    /// Only the constructors pass columnName to ExceptionHelper.ThrowIfNullOrEmpty; the
    /// parameterless constructor used by XmlSerializer and the ColumnName setter take any value.
    /// </summary>
    public GridViewColumnSettings(string columnName)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");

        this.columnName = columnName;
    }

    public GridViewColumnSettings(string columnName, GridViewColumnVisibilityCustomization[] defaultVisibilityCustomizations)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");

        this.columnName = columnName;
        // The array is stored as given, without the null filtering the property setter applies.
        this.defaultVisibilityCustomizations = defaultVisibilityCustomizations;
    }

    [XmlAttribute("columnName")]
    public string ColumnName
    {
        get
        {
            return this.columnName;
        }
        set
        {
            this.columnName = value;
        }
    }

    [XmlIgnore]
    public GridViewColumnVisibilityCustomization[] DefaultVisibilityCustomizations
    {
        get { return this.defaultVisibilityCustomizations ?? (this.defaultVisibilityCustomizations = Array.Empty<GridViewColumnVisibilityCustomization>()); }
        set
        {
            // Null stores null, which the getter turns into an empty array on the next read; any
            // other array is copied without its null items.
            if (value == null)
            {
                this.defaultVisibilityCustomizations = null;
                return;
            }

            this.defaultVisibilityCustomizations = value.Where(item => item != null).ToArray();
        }
    }

    [XmlArray("defaultVisibilityCustomizations", Namespace = AdaxesXml.NamespaceUri)]
    [XmlArrayItem("add", typeof(GridViewColumnVisibilityCustomization))]
    public GridViewColumnVisibilityCustomization[] DefaultVisibilityCustomizationsInternal
    {
        // Raw field access for XmlSerializer, bypassing both the lazy empty array and the null
        // filtering.
        get { return this.defaultVisibilityCustomizations; }
        set { this.defaultVisibilityCustomizations = value; }
    }
}
