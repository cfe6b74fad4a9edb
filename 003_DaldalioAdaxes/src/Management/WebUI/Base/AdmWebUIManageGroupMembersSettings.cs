using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
  /// <summary>
  /// Contains settings for the "Manage members" action in the Web Portal UI.
  /// </summary>
  [Serializable]
  public class AdmWebUIManageGroupMembersSettings : IAdmWebUIManageGroupMembersSettings3
  {
    public AdmWebUIManageGroupMembersSettings() {}

    public AdmWebUIManageGroupMembersSettings(bool isEditable,
      AdmWebUIDisplayCheckboxOptions indirectMembershipOptions,
      AdmWebUIMembersFilterSettings filterSettings, bool addMemberAutoStartSearchEnabled,
      AdmWebUIRuleBasedMembershipSettings ruleBasedMembershipSettings)
    {
      // The single isEditable flag turns both adding and removing on or off; only the setters can
      // split them.
      this.isAddMemberEnabled = isEditable;
      this.isRemoveMemberEnabled = isEditable;
      this.indirectMembershipOptions = indirectMembershipOptions;
      this.filterSettings = filterSettings;
      this.addMemberAutoStartSearchEnabled = addMemberAutoStartSearchEnabled;
      this.ruleBasedMembershipSettings = ruleBasedMembershipSettings;
    }

    /// <summary>
    /// Gets or sets the value that indicates whether new members can be added.
    /// </summary>
    [XmlAttribute("isAddMemberEnabled")]
    public bool IsAddMemberEnabled
    {
      get { return isAddMemberEnabled; }
      set { isAddMemberEnabled = value; }
    }

    [XmlAttribute("addMemberAutoStartSearchEnabled")]
    public bool AddMemberAutoStartSearchEnabled
    {
      get { return addMemberAutoStartSearchEnabled; }
      set { addMemberAutoStartSearchEnabled = value; }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether listed memeber objects can be removed from a group or distribution list.
    /// </summary>
    [XmlAttribute("isRemoveMemberEnabled")]
    public bool IsRemoveMemberEnabled
    {
      get { return isRemoveMemberEnabled; }
      set { isRemoveMemberEnabled = value; }
    }

    /// <summary>
    /// Gets or sets settings for the "Show indirect members" checkbox.
    /// </summary>
    [XmlIgnore]
    public IAdmWebUIDisplayCheckboxOptions IndirectMembershipOptions
    {
      // Returns a fresh default when unset; edits to it are lost unless assigned back.
      get { return indirectMembershipOptions ?? new AdmWebUIDisplayCheckboxOptions(); }
      set { indirectMembershipOptions = (AdmWebUIDisplayCheckboxOptions) value; }
    }

    /// <summary>
    /// Gets or sets settings for the members component quick filter.
    /// </summary>
    [XmlIgnore]
    public IAdmWebUIMembersFilterSettings FilterSettings
    {
      // Same fallback as IndirectMembershipOptions: a new, detached instance when nothing is
      // stored.
      get { return filterSettings ?? new AdmWebUIMembersFilterSettings(); }
      set { filterSettings = (AdmWebUIMembersFilterSettings) value; }
    }

    /// <summary>
    /// Gets or sets settings for customizing the displayed columns of the Members component.
    /// </summary>
    [XmlIgnore]
    public IAdmWebUIColumnSettingsCustomization ColumnsCustomization
    {
      // Non-null by default from the field initializer but may be set to null, and then it returns
      // null.
      get { return columnsCustomization; }
      set { columnsCustomization = (AdmWebUIColumnSettingsCustomization) value; }
    }

    /// <summary>
    /// Unlike the other option getters, this one has no fallback and returns null when unset.
    /// </summary>
    [XmlIgnore]
    public IAdmWebUIRuleBasedMembershipSettings RuleBasedMembershipSettings
    {
      get { return ruleBasedMembershipSettings; }
      set { ruleBasedMembershipSettings = (AdmWebUIRuleBasedMembershipSettings) value; }
    }

    [XmlElement("indirectMembershipOptions", Namespace = "http://vendor.example/schema")]
    public AdmWebUIDisplayCheckboxOptions IndirectMembershipOptionsInternal
    {
      get { return indirectMembershipOptions; }
      set { indirectMembershipOptions = value; }
    }

    [XmlElement("filterSettings", Namespace = "http://vendor.example/schema")]
    public AdmWebUIMembersFilterSettings FilterSettingsInternal
    {
      get { return filterSettings; }
      set { filterSettings = value; }
    }

    [XmlElement("columnsCustomization", Namespace = "http://vendor.example/schema")]
    public AdmWebUIColumnSettingsCustomization ColumnsCustomizationInternal
    {
      get { return columnsCustomization; }
      set { columnsCustomization = value; }
    }

    [XmlElement("ruleBasedMembershipSettings", Namespace = "http://vendor.example/schema")]
    public AdmWebUIRuleBasedMembershipSettings RuleBasedMembershipSettingsInternal
    {
      get { return ruleBasedMembershipSettings; }
      set { ruleBasedMembershipSettings = value; }
    }

    private bool isAddMemberEnabled;
    private bool isRemoveMemberEnabled;
    private AdmWebUIDisplayCheckboxOptions indirectMembershipOptions;
    private AdmWebUIMembersFilterSettings filterSettings;
    /// <summary>
    /// Created eagerly so a new instance always writes a columnsCustomization element with
    /// overrideDefaults false.
    /// </summary>
    private AdmWebUIColumnSettingsCustomization columnsCustomization
      = new AdmWebUIColumnSettingsCustomization();
    /// <summary>
    /// Defaults to true, so auto-start search stays on when the attribute is absent from loaded
    /// XML, since XmlSerializer only assigns attributes that are present.
    /// </summary>
    private bool addMemberAutoStartSearchEnabled = true;
    private AdmWebUIRuleBasedMembershipSettings ruleBasedMembershipSettings;
  }
}
