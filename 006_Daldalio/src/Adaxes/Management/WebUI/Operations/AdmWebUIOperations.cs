/*
 * Defines the XML-serializable settings objects for Web UI operations, one class per operation
 * type shown here. Each class derives from AdmWebUIOperation and gives that base a fixed
 * OperationType plus fixed DefaultGroupIndex and DefaultOrderPriority values. Classes with nested
 * settings share one pattern: a private field is exposed twice, once through an [XmlIgnore]
 * interface-typed property for callers and once through a concrete-typed *Internal property that
 * XmlSerializer reads and writes. The public getter substitutes a fresh default object when the
 * field is null, while the *Internal getter returns the raw field, so an unset value can be left
 * out of the XML. The create operation also normalises its list of object types on every
 * assignment.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Exchange;

namespace Daldalio.Adaxes.Management.WebUI.Operations
{
  [XmlRoot(ElementName = "addMembers", Namespace = AdaxesXml.NamespaceUri)]
  public class AdmWebUIAddMembersOperation : AdmWebUIOperation, IAdmWebUIAddMembersOperation
  {
    /// <summary>
    /// Starts as true, so a deserialized instance whose XML lacks the autoStartSearchEnabled
    /// attribute keeps true, while filterEnabled stays false in the same case.
    /// </summary>
    private bool autoStartSearchEnabled = true;
    private bool filterEnabled;
    /// <summary>
    /// Stays null until assigned, and while null no filterSettings element is written.
    /// </summary>
    private AdmWebUIMembersFilterSettings filterSettings;

    [XmlAttribute("filterEnabled")]
    public bool FilterEnabled
    {
      get { return this.filterEnabled; }
      set { this.filterEnabled = value; }
    }

    [XmlIgnore]
    public IAdmWebUIMembersFilterSettings FilterSettings
    {
      // When nothing is stored, a new default object is returned on each call and is not kept, so
      // changes made to that returned object are lost unless it is assigned back through the
      // setter.
      get { return this.filterSettings ?? new AdmWebUIMembersFilterSettings(); }
      // The cast accepts only the concrete AdmWebUIMembersFilterSettings, and any other
      // implementation of the interface throws InvalidCastException. A null value passes the cast
      // and clears the field.
      set { this.filterSettings = (AdmWebUIMembersFilterSettings)value; }
    }

    [XmlAttribute("autoStartSearchEnabled")]
    public bool AutoStartSearchEnabled
    {
      get { return this.autoStartSearchEnabled; }
      set { this.autoStartSearchEnabled = value; }
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
    {
      get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ADD_MEMBERS; }
    }

    protected override int DefaultGroupIndex
    {
      get { return 0; }
    }

    protected override int DefaultOrderPriority
    {
      get { return 1; }
    }

    /// <summary>
    /// Serialization view of the same field: it returns null when unset so XmlSerializer omits the
    /// element, and deserialization stores the parsed object straight into the field.
    /// </summary>
    [XmlElement("filterSettings", Namespace = AdaxesXml.NamespaceUri)]
    public AdmWebUIMembersFilterSettings FilterSettingsInternal
    {
      get { return this.filterSettings; }
      set { this.filterSettings = value; }
    }
  }

  [XmlRoot(ElementName = "addToBasket", Namespace = AdaxesXml.NamespaceUri)]
  public class AdmWebUIAddToBasketOperation : AdmWebUIOperation
  {
    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
    {
      get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ADD_TO_BASKET; }
    }

    protected override int DefaultGroupIndex
    {
      get { return 5; }
    }

    protected override int DefaultOrderPriority
    {
      get { return 4; }
    }
  }

  [XmlRoot(ElementName = "addToGroup", Namespace = AdaxesXml.NamespaceUri)]
  public class AdmWebUIAddToGroupOperation : AdmWebUIOperation, IAdmWebUIAddToGroupOperation
  {
    /// <summary>
    /// Same defaults as the add-members operation: auto-start on, filter off, filter settings null.
    /// </summary>
    private bool autoStartSearchEnabled = true;
    private bool filterEnabled;
    private AdmWebUIGroupFilterSettings filterSettings;

    [XmlAttribute("filterEnabled")]
    public bool FilterEnabled
    {
      get { return this.filterEnabled; }
      set { this.filterEnabled = value; }
    }

    [XmlIgnore]
    public IAdmWebUIGroupFilterSettings FilterSettings
    {
      // Same fallback as above: a default object that is not stored when unset, and a setter that
      // casts to the concrete group filter settings type.
      get { return this.filterSettings ?? new AdmWebUIGroupFilterSettings(); }
      set { this.filterSettings = (AdmWebUIGroupFilterSettings)value; }
    }

    [XmlAttribute("autoStartSearchEnabled")]
    public bool AutoStartSearchEnabled
    {
      get { return this.autoStartSearchEnabled; }
      set { this.autoStartSearchEnabled = value; }
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
    {
      get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ADD_TO_GROUP; }
    }

    protected override int DefaultGroupIndex
    {
      get { return 0; }
    }

    protected override int DefaultOrderPriority
    {
      get { return 4; }
    }

    [XmlElement("filterSettings", Namespace = AdaxesXml.NamespaceUri)]
    public AdmWebUIGroupFilterSettings FilterSettingsInternal
    {
      get { return this.filterSettings; }
      set { this.filterSettings = value; }
    }
  }

  [XmlRoot(ElementName = "changePassword", Namespace = AdaxesXml.NamespaceUri)]
  public class AdmWebUIChangePasswordOperation : AdmWebUIOperation, IAdmWebUIChangePasswordOperation2
  {
    /// <summary>
    /// Both fields stay null until assigned, so neither customMessage nor parameters is serialized
    /// by default.
    /// </summary>
    private AdmWebUICustomMessage customMessage;
    private AdmWebUIChangePasswordSettings parameters;

    [XmlIgnore]
    public IAdmWebUICustomMessage CustomMessage
    {
      get { return this.customMessage ?? new AdmWebUICustomMessage(); }
      set { this.customMessage = (AdmWebUICustomMessage)value; }
    }

    [XmlIgnore]
    public IAdmWebUIChangePasswordSettings Parameters
    {
      // Here the fallback parameters come from a constructor with fixed arguments rather than a
      // parameterless one. The object is still new on each call and is not stored.
      get { return this.parameters ?? new AdmWebUIChangePasswordSettings("", false, true, true, true); }
      set { this.parameters = (AdmWebUIChangePasswordSettings)value; }
    }

    /// <summary>
    /// Has an empty body and changes no state when called.
    /// </summary>
    public void PingAdmWebUIChangePasswordOperation2()
    {
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
    {
      get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CHANGE_PASSWORD; }
    }

    protected override int DefaultGroupIndex
    {
      get { return 0; }
    }

    protected override int DefaultOrderPriority
    {
      get { return 6; }
    }

    [XmlElement("customMessage", Namespace = AdaxesXml.NamespaceUri)]
    public AdmWebUICustomMessage CustomMessageInternal
    {
      get { return this.customMessage; }
      set { this.customMessage = value; }
    }

    [XmlElement("parameters", Namespace = AdaxesXml.NamespaceUri)]
    public AdmWebUIChangePasswordSettings ParametersInternal
    {
      get { return this.parameters; }
      set { this.parameters = value; }
    }
  }

  [XmlRoot(ElementName = "convertToRegularMailbox", Namespace = AdaxesXml.NamespaceUri)]
  public class AdmWebUIConvertToRegularMailboxOperation : AdmWebUIOperation
  {
    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
    {
      get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CONVERT_TO_REGULAR_MAILBOX; }
    }

    protected override int DefaultGroupIndex
    {
      get { return 0; }
    }

    protected override int DefaultOrderPriority
    {
      get { return 4; }
    }
  }

  [XmlRoot(ElementName = "convertToSharedMailbox", Namespace = AdaxesXml.NamespaceUri)]
  public class AdmWebUIConvertToSharedMailboxOperation : AdmWebUIOperation
  {
    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
    {
      get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CONVERT_TO_SHARED_MAILBOX; }
    }

    protected override int DefaultGroupIndex
    {
      get { return 0; }
    }

    protected override int DefaultOrderPriority
    {
      get { return 3; }
    }
  }

  [XmlRoot(ElementName = "copy", Namespace = AdaxesXml.NamespaceUri)]
  public class AdmWebUICopyOperation : AdmWebUIOperation
  {
    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
    {
      get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_COPY; }
    }

    protected override int DefaultGroupIndex
    {
      get { return 2; }
    }

    protected override int DefaultOrderPriority
    {
      get { return 1; }
    }
  }

  [XmlRoot(ElementName = "createMailbox", Namespace = AdaxesXml.NamespaceUri)]
  public class AdmWebUICreateMailboxOperation : AdmWebUIOperation, Interop.Adsi.Management.WebUI.Operations.IAdmWebUICreateMailboxOperation
  {
    private AdmWebUICreateExchangeMailboxSettings createMailboxSettings;

    [XmlIgnore]
    public IAdmWebUICreateExchangeMailboxSettings CreateMailboxSettings
    {
      // Same fallback rule: a default object that is not stored while the field is null. The
      // setter accepts only the concrete settings type.
      get { return this.createMailboxSettings ?? new AdmWebUICreateExchangeMailboxSettings(); }
      set { this.createMailboxSettings = (AdmWebUICreateExchangeMailboxSettings)value; }
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
    {
      get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CREATE_MAILBOX; }
    }

    protected override int DefaultGroupIndex
    {
      get { return 0; }
    }

    protected override int DefaultOrderPriority
    {
      get { return 1; }
    }

    [XmlElement("createMailboxSettings", Namespace = AdaxesXml.NamespaceUri)]
    public AdmWebUICreateExchangeMailboxSettings CreateMailboxSettingsInternal
    {
      get { return this.createMailboxSettings; }
      set { this.createMailboxSettings = value; }
    }
  }

  [XmlRoot(ElementName = "create", Namespace = AdaxesXml.NamespaceUri)]
  public class AdmWebUICreateOperation : AdmWebUIOperation, IAdmWebUICreateOperation
  {
    /// <summary>
    /// False when the XML has no allObjectTypesEnabled attribute.
    /// </summary>
    private bool allObjectTypesEnabled;

    [XmlAttribute("allObjectTypesEnabled")]
    public bool AllObjectTypesEnabled
    {
      get { return this.allObjectTypesEnabled; }
      set { this.allObjectTypesEnabled = value; }
    }

    /// <summary>
    /// Starts as an empty array, and the setter never stores null, so the field holds an array from
    /// construction on.
    /// </summary>
    private string[] specificObjectTypes = GetDefaultSpecificObjectTypes();
    [XmlArray("specificObjectTypes")]
    [XmlArrayItem("add", typeof(string))]
    public string[] SpecificObjectTypes
    {
      // Callers and XmlSerializer both go through these helpers, so every read returns a copy and
      // every write is filtered.
      get { return GetSpecificObjectTypes(); }
      set { SetSpecificObjectTypes(value); }
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
    {
      get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CREATE; }
    }

    protected override int DefaultGroupIndex
    {
      get { return 0; }
    }

    protected override int DefaultOrderPriority
    {
      get { return 0; }
    }

    /// <summary>
    /// ToArray returns a copy, so changing the returned array does not alter the stored list. A
    /// null field yields a new empty array.
    /// </summary>
    private string[] GetSpecificObjectTypes()
    {
      if (this.specificObjectTypes == null)
      {
        return GetDefaultSpecificObjectTypes();
      }

      return this.specificObjectTypes.ToArray();
    }

    /// <summary>
    /// Null resets the list to the empty default. Otherwise null and empty entries are dropped and
    /// duplicates are removed ignoring case, so { "user", null, "", "User", "group" } is stored as
    /// two entries: one of user/User, and group.
    /// </summary>
    private void SetSpecificObjectTypes(string[] values)
    {
      if (values == null)
      {
        this.specificObjectTypes = GetDefaultSpecificObjectTypes();
      }
      else
      {
        this.specificObjectTypes = values
          .Where(item => !string.IsNullOrEmpty(item))
          .Distinct(StringComparer.OrdinalIgnoreCase)
          .ToArray();
      }
    }

    /// <summary>
    /// Builds a new empty array on each call, so no two instances share the same default array.
    /// </summary>
    private static string[] GetDefaultSpecificObjectTypes()
    {
      return new string[0];
    }
  }

  [XmlRoot(ElementName = "custom", Namespace = AdaxesXml.NamespaceUri)]
  public class AdmWebUICustomCommandOperation : AdmWebUIOperation, Interop.Adsi.Management.WebUI.Operations.IAdmWebUICustomCommandOperation2
  {
    /// <summary>
    /// Holds Guid.Empty until set through either CustomCommandId or CustomCommandIdInternal.
    /// </summary>
    private Guid customCommandId;
    private AdmWebUICustomCommandSettings settings;

    [XmlIgnore]
    public string CustomCommandId
    {
      // An empty format string gives Guid's standard form of 32 hex digits with hyphens and no
      // braces, formatted with the invariant culture.
      get { return this.customCommandId.ToString(string.Empty, System.Globalization.CultureInfo.InvariantCulture); }
      // new Guid(string) throws ArgumentNullException for null and FormatException for text that
      // is not a GUID, and in both cases the stored id is left unchanged.
      set { this.customCommandId = new Guid(value); }
    }

    [XmlIgnore]
    public IAdmWebUICustomCommandSettings Settings
    {
      get { return this.settings ?? new AdmWebUICustomCommandSettings(); }
      set { this.settings = (AdmWebUICustomCommandSettings)value; }
    }

    public void PingIAdmWebUICustomCommandOperation2()
    {
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
    {
      get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CUSTOM; }
    }

    protected override int DefaultGroupIndex
    {
      get { return 3; }
    }

    protected override int DefaultOrderPriority
    {
      get { return 0; }
    }

    /// <summary>
    /// XmlSerializer writes the Guid itself as the customCommandId attribute. The string property
    /// above is only a view of it for callers.
    /// </summary>
    [XmlAttribute("customCommandId")]
    public Guid CustomCommandIdInternal
    {
      get { return this.customCommandId; }
      set { this.customCommandId = value; }
    }

    [XmlElement("settings", Namespace = AdaxesXml.NamespaceUri)]
    public AdmWebUICustomCommandSettings CustomizedValueInternal
    {
      get { return this.settings; }
      // Unlike the other *Internal setters, this one replaces null with a new default, so the
      // field is not null after this setter runs, including after deserialization.
      set { this.settings = value ?? new AdmWebUICustomCommandSettings(); }
    }
  }
}
