using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
  /// <summary>
  /// Contains settings for the Web Portal copy object dialog.
  /// </summary>
  [Serializable]
  public class AdmWebUICopyObjectSettings : IAdmWebUICopyObjectSettings
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AdmWebUICopyObjectSettings"/> class.
    /// </summary>
    public AdmWebUICopyObjectSettings()
    {
      // Membership copying defaults to checked, editable and visible; members options stay null
      // and read back as an all-false object.
      copyGroupMembershipOptions = new AdmWebUIDisplayCheckboxOptions(
        true, false, false);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AdmWebUICopyObjectSettings"/> class.
    /// </summary>
    /// <param name="copyGroupMembersOptions">
    /// The initial value of the CopyGroupMembersOptions property.
    /// </param>
    /// <param name="copyGroupMembershipOptions">
    /// The initial value of the CopyGroupMembershipOptions property.
    /// </param>
    public AdmWebUICopyObjectSettings(
      AdmWebUIDisplayCheckboxOptions copyGroupMembersOptions,
      AdmWebUIDisplayCheckboxOptions copyGroupMembershipOptions)
    {
      this.copyGroupMembersOptions = copyGroupMembersOptions;
      // A null membership argument falls back to the same default as the parameterless
      // constructor, but a null members argument is stored as null.
      this.copyGroupMembershipOptions = copyGroupMembershipOptions ??
        new AdmWebUIDisplayCheckboxOptions(true, false, false);
    }

    /// <summary>
    /// Contains visibility and availability settings for the "Copy group members" checkbox in the copy object dialog.
    /// </summary>
    [XmlIgnore]
    public IAdmWebUIDisplayCheckboxOptions CopyGroupMembersOptions
    {
      // Returns a fresh all-false instance when unset; changing it does not update this object, so
      // the value must be assigned back through the setter.
      get {return copyGroupMembersOptions ?? new AdmWebUIDisplayCheckboxOptions();}
      set { copyGroupMembersOptions = (AdmWebUIDisplayCheckboxOptions)value; }
    }

    /// <summary>
    /// Contains visibility and availability settings for the "Copy group membership" checkbox in the copy object dialog.
    /// </summary>
    [XmlIgnore]
    public IAdmWebUIDisplayCheckboxOptions CopyGroupMembershipOptions
    {
      get { return copyGroupMembershipOptions; }
      // Can be set to null here, and the getter then returns null, unlike CopyGroupMembersOptions.
      set { copyGroupMembershipOptions = (AdmWebUIDisplayCheckboxOptions)value;}
    }

    /// <summary>
    /// These Internal properties expose the raw fields for XmlSerializer, so a null field results
    /// in no element.
    /// </summary>
    [XmlElement("copyGroupMembersOptions", Namespace = "http://vendor.example/schema")]
    public AdmWebUIDisplayCheckboxOptions CopyGroupMembersOptionsInternal
    {
      get { return copyGroupMembersOptions; }
      set { copyGroupMembersOptions = value; }
    }

    [XmlElement("copyGroupMembershipOptions", Namespace = "http://vendor.example/schema")]
    public AdmWebUIDisplayCheckboxOptions CopyGroupMembershipOptionsInternal
    {
      get { return copyGroupMembershipOptions; }
      set { copyGroupMembershipOptions = value; }
    }

    private AdmWebUIDisplayCheckboxOptions copyGroupMembersOptions;
    private AdmWebUIDisplayCheckboxOptions copyGroupMembershipOptions;
  }
}
