using System;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
  /// <summary>
  /// Contains settings for the Child Objects filter.
  /// </summary>
  [Serializable]
  public class AdmWebUIChildObjectsFilterSettings : IAdmWebUIChildObjectsFilterSettings
  {
    /// <summary>
    /// Gets or sets a value that indicates whether object types filter section is visible in the child objects component quick filter.
    /// </summary>
    [XmlAttribute("objectTypesEnabled")]
    public bool ObjectTypesEnabled
    {
      get { return objectTypesEnabled; }
      set { objectTypesEnabled = value; }
    }

    /// <summary>
    /// Gets or sets the list of object types for the child objects filter section.
    /// </summary>
    [XmlArray("objectTypes", Namespace = "http://vendor.example/schema")]
    [XmlArrayItem("add")]
    public string[] ObjectTypes
    {
      // Reads as an empty array when nothing is set, while null is still kept so that a cleared
      // list stays distinguishable internally.
      get { return objectTypes ?? Array.Empty<string>(); }
      set
      {
        if (value == null)
        {
          objectTypes = null;
          return;
        }
        // Null and empty names are dropped, so setting {"user", "", null} stores {"user"}. Since
        // XmlSerializer assigns arrays through this setter, loaded XML is filtered the same way.
        objectTypes = value.Where(item => !string.IsNullOrEmpty(item)).ToArray();
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether show indirect children is visible in the child objects component quick filter.
    /// </summary>
    [XmlAttribute("showIndirectChildrenEnabled")]
    public bool ShowIndirectChildrenEnabled
    {
      get { return showIndirectChildrenEnabled; }
      set { showIndirectChildrenEnabled = value; }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether LDAP filter section is visible in the child objects component quick filter.
    /// </summary>
    [XmlAttribute("ldapFilterEnabled")]
    public bool LdapFilterEnabled
    {
      get { return ldapFilterEnabled; }
      set { ldapFilterEnabled = value; }
    }

    /// <summary>
    /// Gets or sets the default LDAP filter for the child objects component quick filter.
    /// </summary>
    [XmlAttribute("ldapFilter")]
    public string LdapFilter
    {
      // Stored verbatim; the LDAP syntax is not checked here.
      get { return ldapFilter; }
      set { ldapFilter = value; }
    }

    private bool objectTypesEnabled;
    private string[] objectTypes;
    private bool showIndirectChildrenEnabled;
    private bool ldapFilterEnabled;
    private string ldapFilter;
  }
}
