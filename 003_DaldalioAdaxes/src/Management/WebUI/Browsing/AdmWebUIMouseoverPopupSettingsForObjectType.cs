using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;

namespace Daldalio.Adaxes.Management.WebUI.Browsing
{
  /// <summary>
  /// Contains settings for a mouseover popup for an object type.
  /// </summary>
  [Serializable]
  public class AdmWebUIMouseoverPopupSettingsForObjectType : IAdmWebUIMouseoverPopupSettingsForObjectType
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AdmWebUIMouseoverPopupSettingsForObjectType"/> class.
    /// </summary>
    public AdmWebUIMouseoverPopupSettingsForObjectType() {}

    /// <summary>
    /// All three values are stored as given; displayAttributes is neither copied nor filtered, so
    /// null or empty entries remain.
    /// </summary>
    public AdmWebUIMouseoverPopupSettingsForObjectType(bool enabled, string objectType, string[] displayAttributes)
    {
      this.enabled = enabled;
      this.objectType = objectType;
      this.displayAttributes = displayAttributes;
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the mouseover popup is enabled for the object type.
    /// </summary>
    [XmlAttribute("enabled")]
    public bool Enabled
    {
      get { return enabled; }
      set { enabled = value; }
    }

    /// <summary>
    /// Gets or sets the object type for which the mouseover popup is configured.
    /// </summary>
    [XmlAttribute("objectType")]
    public string ObjectType
    {
      get { return objectType; }
      set { objectType = value; }
    }

    /// <summary>
    /// Gets or sets the list of attributes, whose values are shown in the mouseover tooltip for the object type.
    /// </summary>
    [XmlArray("displayAttributes", Namespace = "http://vendor.example/schema")]
    [XmlArrayItem("add")]
    public string[] DisplayAttributes
    {
      // Unlike ObjectTypes in the child objects filter, null is returned as null and no empty
      // names are removed, so callers must handle both.
      get { return displayAttributes; }
      set { displayAttributes = value; }
    }

    private bool enabled;
    private string objectType;
    private string[] displayAttributes;
  }
}
