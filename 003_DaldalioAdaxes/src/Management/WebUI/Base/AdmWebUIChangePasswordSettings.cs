using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
  /// <summary>
  /// Contains settings for changing the password.
  /// </summary>
  [Serializable]
  public class AdmWebUIChangePasswordSettings : IAdmWebUIChangePasswordSettings
  {
    /// <summary>
    /// Fields are stored as given; defaultTemplate is not validated against existing password
    /// policy templates.
    /// </summary>
    public AdmWebUIChangePasswordSettings(string defaultTemplate, bool isPasswordReadOnly,
      bool isGenerateLinkVisible, bool isSpelloutLinkVisible, bool isViewPasswordPolicyLinkVisible)
    {
      this.defaultTemplate = defaultTemplate;
      this.isPasswordReadOnly = isPasswordReadOnly;
      this.isGenerateLinkVisible = isGenerateLinkVisible;
      this.isSpelloutLinkVisible = isSpelloutLinkVisible;
      this.isViewPasswordPolicyLinkVisible = isViewPasswordPolicyLinkVisible;
    }

    /// <summary>
    /// XmlSerializer needs this public parameterless constructor; all flags then start false and
    /// defaultTemplate null.
    /// </summary>
    public AdmWebUIChangePasswordSettings() {}

    /// <summary>
    /// Gets or sets the name of the password policy template that is used by the Web Portal UI by default for new password generation.
    /// </summary>
    [XmlAttribute("defaultTemplate")]
    public string DefaultTemplate
    {
      get { return defaultTemplate; }
      set { defaultTemplate = value; }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the "New Password" box is read-only.
    /// </summary>
    [XmlAttribute("isPasswordReadOnly")]
    public bool IsPasswordReadOnly
    {
      get { return isPasswordReadOnly; }
      set { isPasswordReadOnly = value; }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the "Generate password" link is displayed in the Web Portal UI.
    /// </summary>
    [XmlAttribute("isGenerateLinkVisible")]
    public bool IsGenerateLinkVisible
    {
      get { return isGenerateLinkVisible; }
      set { isGenerateLinkVisible = value; }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the "Spell the password" link is displayed in the Web Portal UI.
    /// </summary>
    [XmlAttribute("isSpelloutLinkVisible")]
    public bool IsSpelloutLinkVisible
    {
      get { return isSpelloutLinkVisible; }
      set { isSpelloutLinkVisible = value; }
    }

    [XmlAttribute("isViewPasswordPolicyLinkVisible")]
    public bool IsViewPasswordPolicyLinkVisible
    {
      get { return isViewPasswordPolicyLinkVisible; }
      set { isViewPasswordPolicyLinkVisible = value; }
    }

    private string defaultTemplate;
    private bool isPasswordReadOnly;
    private bool isGenerateLinkVisible;
    private bool isSpelloutLinkVisible;
    private bool isViewPasswordPolicyLinkVisible;
  }
}
