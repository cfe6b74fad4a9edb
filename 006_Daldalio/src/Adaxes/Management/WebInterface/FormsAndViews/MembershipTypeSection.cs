/*
 * Holds the Membership type section of a directory object view. It stores the base title,
 * description and hidden flag plus an editable flag, a MembershipTypeSettings object and an
 * UpdateScheduleSettings object. Both settings fields may stay null: the public properties create
 * empty objects on first read, while the Internal properties give the XML serializer the raw
 * fields. ToDto and FromDto copy all of these values to and from MembershipTypeSectionDto.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
  /// <summary>
  /// Settings of the Membership type section.
  /// </summary>
  public class MembershipTypeSection : DirectoryObjectViewSection
  {
    /// <summary>
    /// Leaves both settings null and IsEditable false until they are set or deserialized.
    /// </summary>
    public MembershipTypeSection()
    {
    }

    public MembershipTypeSection(string title, string description,
      bool hiddenByDefault, bool isEditable,
      MembershipTypeSettings membershipTypeSettings,
      UpdateScheduleSettings updateScheduleSettings)
      : base(title, description, hiddenByDefault)
    {
      this.isEditable = isEditable;
      this.membershipTypeSettings = membershipTypeSettings;
      this.updateScheduleSettings = updateScheduleSettings;
    }

    /// <summary>
    /// Gets or sets whether the user can edit the membership type settings.
    /// </summary>
    [XmlAttribute("IsEditable")]
    public bool IsEditable
    {
      get { return isEditable; }
      set { isEditable = value; }
    }

    /// <summary>
    /// Gets the <b>MembershipTypeSettings</b> object of this section.
    /// </summary>
    [XmlIgnore]
    public MembershipTypeSettings MembershipTypeSettings
    {
      // Creates and caches an empty MembershipTypeSettings on first read. Assigning null makes the
      // next read create a fresh one.
      get { return membershipTypeSettings ?? (membershipTypeSettings = new MembershipTypeSettings()); }
      set { membershipTypeSettings = value; }
    }

    /// <summary>
    /// Gets the <b>UpdateScheduleSettings</b> object of this section.
    /// </summary>
    [XmlIgnore]
    public UpdateScheduleSettings UpdateScheduleSettings
    {
      // Uses the same lazy creation as MembershipTypeSettings, here for the update schedule.
      get { return updateScheduleSettings ?? (updateScheduleSettings = new UpdateScheduleSettings()); }
      set { updateScheduleSettings = value; }
    }

    /// <summary>
    /// Returns the raw field without creating a default, so unset settings stay null and their
    /// element is left out of the XML.
    /// </summary>
    [XmlElement("membershipTypeSettings", Namespace = "http://schemas.example/config")]
    public MembershipTypeSettings MembershipTypeSettingsInternal
    {
      get { return membershipTypeSettings; }
      set { membershipTypeSettings = value; }
    }

    [XmlElement("updateScheduleSettings", Namespace = "http://schemas.example/config")]
    public UpdateScheduleSettings UpdateScheduleSettingsInternal
    {
      get { return updateScheduleSettings; }
      set { updateScheduleSettings = value; }
    }

    public override SectionType SectionType
    {
      get { return SectionType.MembershipType; }
    }

    public override DirectoryObjectViewSectionDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
    {
      MembershipTypeSectionDto dto = new MembershipTypeSectionDto();
      dto.Id = this.Id;
      dto.Title = Title;
      dto.Description = Description;
      dto.HiddenByDefault = HiddenByDefault;
      dto.Editable = IsEditable;
      // Both settings are read through the lazy properties, so a section never given settings
      // still produces non-null default DTOs for each.
      dto.MembershipTypeSettings = MembershipTypeSettings.ToDto();
      dto.UpdateScheduleSettings = UpdateScheduleSettings.ToDto();
      return dto;
    }

    public override void FromDto(DirectoryObjectViewSectionDtoBase dto,
      System.Collections.Generic.List<DirectoryPropertiesSectionItem> unknownPropertyItems)
    {
      this.FromDtoCore(dto);
      // The direct cast throws InvalidCastException if the DTO belongs to another section type.
      var mshDto = (MembershipTypeSectionDto)dto;
      // Editable is always copied, even when false. The two settings objects below are updated
      // only when the DTO carries them, so a null block leaves the current settings untouched.
      IsEditable = mshDto.Editable;
      if (mshDto.MembershipTypeSettings != null)
        MembershipTypeSettings.FromDto(mshDto.MembershipTypeSettings);
      if (mshDto.UpdateScheduleSettings != null)
        UpdateScheduleSettings.FromDto(mshDto.UpdateScheduleSettings);
    }

    private bool isEditable;
    private MembershipTypeSettings membershipTypeSettings;
    private UpdateScheduleSettings updateScheduleSettings;
  }
}
