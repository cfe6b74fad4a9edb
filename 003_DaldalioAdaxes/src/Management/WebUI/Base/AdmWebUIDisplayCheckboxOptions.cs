using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
  /// <summary>
  /// Contains visibility and availability settings for a checkbox in a dialog.
  /// </summary>
  [Serializable]
  public class AdmWebUIDisplayCheckboxOptions : IAdmWebUIDisplayCheckboxOptions
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AdmWebUIDisplayCheckboxOptions"/> class.
    /// </summary>
    public AdmWebUIDisplayCheckboxOptions() {}

    /// <summary>
    /// Order is defaultValue, isReadOnly, isHidden; all three are bools, so swapping arguments
    /// compiles without error.
    /// </summary>
    public AdmWebUIDisplayCheckboxOptions(
      bool defaultValue, bool isReadOnly, bool isHidden)
    {
      this.defaultValue = defaultValue;
      this.isReadOnly = isReadOnly;
      this.isHidden = isHidden;
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the checkbox is checked by default.
    /// </summary>
    [XmlAttribute("defaultValue")]
    public bool DefaultValue
    {
      get { return defaultValue; }
      set { defaultValue = value; }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the checkbox is read-only.
    /// </summary>
    [XmlAttribute("isReadOnly")]
    public bool IsReadOnly
    {
      get { return isReadOnly; }
      set { isReadOnly = value; }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the checkbox is hidden in the dialog.
    /// </summary>
    [XmlAttribute("isHidden")]
    public bool IsHidden
    {
      get { return isHidden; }
      set { isHidden = value; }
    }

    private bool defaultValue;
    private bool isReadOnly;
    private bool isHidden;
  }
}
