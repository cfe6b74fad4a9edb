/*
 * Holds the optional user property used for user images and the flag that enables it, stored as
 * XML attributes and mapped to UserImagesSettingsDto.
 */
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;

namespace Daldalio.Adaxes.Management.WebInterface.Browsing;

[XmlRoot("browsingUserImagesSettings", Namespace = AdaxesXml.NamespaceUri)]
public class UserImagesSettings : ConfigurationSettingsContainer
{
    private bool customUserImagePropertyEnabled;
    private string customUserImageProperty;

    [XmlAttribute("customUserImagePropertyEnabled")]
    public bool CustomUserImagePropertyEnabled
    {
        get
        {
            return this.customUserImagePropertyEnabled;
        }
        set
        {
            this.customUserImagePropertyEnabled = value;
        }
    }

    [XmlAttribute("customUserImageProperty")]
    public string CustomUserImageProperty
    {
        get
        {
            return this.customUserImageProperty;
        }
        set
        {
            this.customUserImageProperty = value;
        }
    }

    #region Methods

    public UserImagesSettingsDto ToDto()
    {
        var dto = new UserImagesSettingsDto
        {
            CustomPropertyEnabled = this.CustomUserImagePropertyEnabled,
            CustomProperty = string.IsNullOrEmpty(this.CustomUserImageProperty) ? null : this.CustomUserImageProperty,
        };

        return dto;
    }

    public void FromDto(UserImagesSettingsDto dto)
    {
        // Values are applied only when the DTO supplies them, so null leaves the stored setting
        // unchanged; a null CustomProperty therefore cannot clear the property, while an empty
        // string can, and ToDto then reports it as null again.
        if (dto.CustomPropertyEnabled.HasValue)
        {
            this.CustomUserImagePropertyEnabled = dto.CustomPropertyEnabled.Value;
        }
        if (dto.CustomProperty != null)
        {
            this.CustomUserImageProperty = dto.CustomProperty;
        }
    }

    #endregion
}
