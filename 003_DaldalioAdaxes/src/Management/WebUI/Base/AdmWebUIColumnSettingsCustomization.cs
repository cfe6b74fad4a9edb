using System;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
  /// <summary>
  /// Contains customized settings for a column.
  /// </summary>
  [Serializable]
  public class AdmWebUIColumnSettingsCustomization : IAdmWebUIColumnSettingsCustomization
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AdmWebUIColumnSettingsCustomization"/> class.
    /// </summary>
    public AdmWebUIColumnSettingsCustomization() {}

    /// <summary>
    /// Initializes a new instance of the <see cref="AdmWebUIColumnSettingsCustomization"/> class.
    /// </summary>
    /// <param name="overrideDefaults">
    /// The new value of the <see cref="OverrideDefaults"/> property.
    /// </param>
    /// <param name="customizedValue">
    /// The new value of the <see cref="CustomizedValue"/> property
    /// </param>
    public AdmWebUIColumnSettingsCustomization(bool overrideDefaults, IAdmColumnSettings customizedValue)
    {
      this.overrideDefaults = overrideDefaults;
      // The hard cast throws InvalidCastException for any other IAdmColumnSettings implementation;
      // null passes through.
      this.customizedValue = (AdmColumnSettings) customizedValue;
    }

    /// <summary>
    /// Gets or sets a value that indicates whether to use the column settings from
    /// <see cref="CustomizedValue"/> instead of the default settings.
    /// </summary>
    [XmlAttribute("overrideDefaults")]
    public bool OverrideDefaults
    {
      get { return overrideDefaults; }
      set { overrideDefaults = value; }
    }

    /// <summary>
    /// Gets or sets the customized column settings.
    /// </summary>
    [XmlIgnore]
    public IAdmColumnSettings CustomizedValue
    {
      get { return customizedValue; }
      // Same cast rule as the constructor: only AdmColumnSettings can be kept, because only the
      // concrete type is serialized.
      set { customizedValue = (AdmColumnSettings) value; }
    }

    /// <summary>
    /// Serialized twin of CustomizedValue; no element is written while the value is null.
    /// </summary>
    [XmlElement("customizedValue", Namespace = "http://vendor.example/schema")]
    public AdmColumnSettings CustomizedValueInternal
    {
      get { return customizedValue; }
      set { customizedValue = value; }
    }

    private bool overrideDefaults;
    private AdmColumnSettings customizedValue;
  }
}
