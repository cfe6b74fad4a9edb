using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;

namespace Daldalio.Adaxes.Management.WebUI.Browsing
{
  /// <summary>
  /// Represents settings that are specific for an object type and specify how the type is displayed in the Web Portal UI.
  /// </summary>
  [Serializable]
  public class AdmWebUIBrowsingObjectTypeSettings : IAdmWebUIBrowsingObjectTypeSettings
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AdmWebUIBrowsingObjectTypeSettings"/> object.
    /// </summary>
    public AdmWebUIBrowsingObjectTypeSettings() {}

    /// <summary>
    /// Initializes a new instance of the <see cref="AdmWebUIBrowsingObjectTypeSettings"/> object and sets all parameters.
    /// </summary>
    /// <param name="objectType">
    /// The object type for the customization.
    /// </param>
    /// <param name="isContainer">
    /// The new value of the <see cref="IAdmWebUIBrowsingObjectTypeSettings.IsContainer"/> property.
    /// </param>
    /// <param name="iconIndex">
    /// The new value of the <see cref="IAdmWebUIBrowsingObjectTypeSettings.IconIndex"/> property.
    /// </param>
    public AdmWebUIBrowsingObjectTypeSettings(string objectType, bool isContainer, int iconIndex)
    {
      // Left null by the parameterless constructor; XmlSerializer omits the objectType attribute
      // for a null string, so an unnamed entry round-trips without one.
      this.objectType = objectType;
      this.isContainer = isContainer;
      this.iconIndex = iconIndex;
    }

    /// <summary>
    /// Gets or sets the object type for the customization.
    /// </summary>
    [XmlAttribute("objectType")]
    public string ObjectType
    {
      get { return this.objectType; }
      set { this.objectType = value; }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether objects of this type are containers and have children.
    /// </summary>
    [XmlAttribute("isContainer")]
    public bool IsContainer
    {
      get { return this.isContainer; }
      set { this.isContainer = value; }
    }

    /// <summary>
    /// Gets or sets the index of the object type icon.
    /// </summary>
    [XmlAttribute("iconIndex")]
    public int IconIndex
    {
      // No range check: any int is accepted and written as-is, so an index that has no matching
      // icon is kept until something reads it.
      get { return this.iconIndex; }
      set { this.iconIndex = value; }
    }



    /// <summary>
    /// Backing fields for the three XML attributes; an absent attribute leaves the field at its
    /// default (null, false, 0) when deserialized.
    /// </summary>
    private string objectType;
    private bool isContainer;
    private int iconIndex;
  }
}
