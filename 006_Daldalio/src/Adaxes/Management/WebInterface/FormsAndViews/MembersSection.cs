/*
 * Holds the Members section of a directory object view. It stores the base title, description and
 * hidden flag plus one ManageGroupMembersSettings object, which is carried through XML, a DTO and
 * the child-container list. The settings field may stay null: the public property creates it on
 * first read, while the Internal property gives the XML serializer the raw field.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
  /// <summary>
  /// Settings of the Members section.
  /// </summary>
  public class MembersSection : DirectoryObjectViewSection
  {
    /// <summary>
    /// Leaves the settings null until ManageMembersSettings is read or deserialization assigns
    /// them.
    /// </summary>
    public MembersSection()
    {
    }

    public MembersSection(string title, string description,
      bool hiddenByDefault, ManageGroupMembersSettings manageMembersSettings)
      : base(title, description, hiddenByDefault)
    {
      this.manageMembersSettings = manageMembersSettings;
    }

    /// <summary>
    /// Gets the <b>ManageGroupMembersSettings</b> object of this section.
    /// </summary>
    [XmlIgnore]
    public ManageGroupMembersSettings ManageMembersSettings
    {
      // Creates and caches an empty settings object on first read, so callers and ToDto never get
      // null. Assigning null makes the next read create a fresh one.
      get { return manageMembersSettings ?? (manageMembersSettings = new ManageGroupMembersSettings()); }
      set { manageMembersSettings = value; }
    }

    /// <summary>
    /// This is the serializer-facing twin of ManageMembersSettings. It returns the raw field
    /// without creating a default, so unset settings stay null and their element is left out of the
    /// XML.
    /// </summary>
    [XmlElement("manageMembersSettings", Namespace = "http://schemas.example/config")]
    public ManageGroupMembersSettings ManageMembersSettingsInternal
    {
      get { return manageMembersSettings; }
      set { manageMembersSettings = value; }
    }

    public override SectionType SectionType
    {
      get { return SectionType.Members; }
    }

    protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
    {
      if (children == null)
      {
        throw new ArgumentNullException("children");
      }

      // Base containers are added first and this section's member-management settings last, which
      // fixes the order of the list.
      base.AddChildContainers(children);
      children.Add(manageMembersSettings);
    }

    public override DirectoryObjectViewSectionDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
    {
      MembersSectionDto dto = new MembersSectionDto();
      dto.Id = this.Id;
      dto.Title = Title;
      dto.Description = Description;
      dto.HiddenByDefault = HiddenByDefault;
      // This reads through the lazy property, so a section that never had settings yields a DTO
      // built from a new default ManageGroupMembersSettings.
      dto.MemberManagement = ManageMembersSettings.ToDto(options);
      return dto;
    }

    public override void FromDto(
      DirectoryObjectViewSectionDtoBase dto,
      List<DirectoryPropertiesSectionItem> unknownPropertyItems)
    {
      this.FromDtoCore(dto);
      // The direct cast throws InvalidCastException if dto belongs to another section type.
      MembersSectionDto membersDto = (MembersSectionDto)dto;

      // A missing MemberManagement block keeps the current settings instead of clearing them.
      if (membersDto.MemberManagement != null)
      {
        ManageMembersSettings.FromDto(membersDto.MemberManagement);
      }
    }

    private ManageGroupMembersSettings manageMembersSettings;
  }
}
