using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
  /// <summary>
  /// Contains settings for a custom message in the web portal UI.
  /// </summary>
  [Serializable]
  public class AdmWebUICustomMessage : IAdmWebUICustomMessage
  {
    /// <summary>
    /// Gets or sets a value that indicates whether the message is displayed.
    /// </summary>
    [XmlAttribute("enabled")]
    public bool Enabled
    {
      get { return enabled; }
      set { enabled = value; }
    }

    /// <summary>
    /// Gets or sets the message text.
    /// </summary>
    [XmlAttribute("text")]
    public string Text
    {
      get { return text; }
      set { text = value; }
    }

    /// <summary>
    /// Both start unset: disabled with null text, and a null text writes no attribute.
    /// </summary>
    private bool enabled;
    private string text;
  }
}
