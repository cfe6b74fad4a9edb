/*
 * Describes a mouseover popup through a container holding a global flag plus an array of
 * per-object-type settings, both XML-serializable. The container's ToDto skips null or untyped
 * entries, then appends default entries from MouseoverPopupSettingsDto.CreateDefault for any
 * object type not yet present. FromDto replaces the whole array from the DTO. Each new entry that
 * arrives without properties inherits the display attributes of the stored entry with the same
 * object type, matched case-insensitively. For that inheritance to work, Settings must still hold
 * the old array while the new entries are built.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    public class MouseoverPopupObjectTypeSettings
    {
        bool enabled;
	    string objectType;
	    string[] displayAttributes;

	    public MouseoverPopupObjectTypeSettings()
	    {
	    }

	    /// <summary>
	    /// The array is stored as passed, so later changes to the caller's array are visible here.
	    /// </summary>
	    public MouseoverPopupObjectTypeSettings(bool enabled, string objectType, string[] displayAttributes)
	    {
		    this.enabled = enabled;
		    this.objectType = objectType;
		    this.displayAttributes = displayAttributes;
	    }

	    [XmlAttribute("enabled")]
	    public bool Enabled
	    {
		    get { return enabled; }
		    set { enabled = value; }
	    }

	    [XmlAttribute("objectType")]
	    public string ObjectType
	    {
		    get { return objectType; }
		    set { objectType = value; }
	    }

        [XmlArray("displayAttributes", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add")]
	    public string[] DisplayAttributes
	    {
		    get { return displayAttributes; }
		    set { displayAttributes = value; }
	    }


        public MouseoverPopupObjectTypeSettingsDto ToDto()
        {
            return new MouseoverPopupObjectTypeSettingsDto
            {
                Enabled = Enabled,
                ObjectType = ObjectType,
                Properties = DisplayAttributes,
            };
        }

        /// <summary>
        /// currentSettings is consulted only when dto.Properties is null, to carry over the
        /// attributes already configured for that object type.
        /// </summary>
        public void FromDto(MouseoverPopupObjectTypeSettingsDto dto, MouseoverPopupObjectTypeSettings[] currentSettings)
        {
            Enabled = dto.Enabled;
            ObjectType = dto.ObjectType;

            if (dto.Properties != null)
            {
                DisplayAttributes = dto.Properties;
            }
            else if (currentSettings != null)   //try to merge the existing hidden attributes if the behavior will not change
            {
                MouseoverPopupObjectTypeSettings result = Array.Find(currentSettings, admTypeSetting => string.Equals(admTypeSetting.ObjectType, dto.ObjectType, StringComparison.OrdinalIgnoreCase));
                // For example, a DTO type "User" matches a stored "user" entry and takes its
                // attributes. Without a match DisplayAttributes becomes null, and with a null
                // currentSettings it stays at its previous value.
                DisplayAttributes = result?.DisplayAttributes;
            }
        }
    }

    [XmlRoot("searchSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class MouseoverPopupSettings : ConfigurationSettingsContainer
    {
        bool enabled;
        /// <summary>
        /// May be null; ToDto treats null as an empty array.
        /// </summary>
        MouseoverPopupObjectTypeSettings[] settings;

        public MouseoverPopupSettings(bool enabled)
        {
            this.enabled = enabled;
        }

        public MouseoverPopupSettings()
        {
        }

        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        [XmlArray("settings", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add", typeof(MouseoverPopupObjectTypeSettings))]
        public MouseoverPopupObjectTypeSettings[] Settings
        {
            get { return settings; }
            set { settings = value; }
        }


        public MouseoverPopupSettingsDto ToDto()
        {
            var settingDtos = new List<MouseoverPopupObjectTypeSettingsDto>(Settings?.Length ?? 0);

            foreach (MouseoverPopupObjectTypeSettings setting in Settings ?? Array.Empty<MouseoverPopupObjectTypeSettings>())
            {
                // Null entries and entries without an object type are skipped, so every collected
                // DTO has a non-empty ObjectType for the lookup in AddMissingObjectTypeSettings.
                if (setting != null && !string.IsNullOrEmpty(setting.ObjectType))
                {
                    settingDtos.Add(setting.ToDto());
                }
            }

            return new MouseoverPopupSettingsDto
            {
                Enabled = Enabled,
                Settings = AddMissingObjectTypeSettings(settingDtos),
            };
        }

        public void FromDto(MouseoverPopupSettingsDto dto)
        {
            Enabled = dto.Enabled;
            if (dto.Settings != null)
            {
                var newSettings = new MouseoverPopupObjectTypeSettings[dto.Settings.Length];
                for (int i = 0; i < dto.Settings.Length; ++i)
                {
                    MouseoverPopupObjectTypeSettingsDto settingDto = dto.Settings[i];

                    // The check runs before Settings is replaced, so an invalid entry leaves the
                    // old array intact, though Enabled has already been updated.
                    ExceptionHelper.ThrowIfNullOrEmpty(settingDto.ObjectType, nameof(settingDto.ObjectType));

                    var newSetting = new MouseoverPopupObjectTypeSettings();
                    // Passing the current Settings lets an entry sent without properties keep its
                    // stored display attributes.
                    newSetting.FromDto(settingDto, Settings);

                    newSettings[i] = newSetting;
                }
                // Settings is assigned only after the loop, so each iteration above still sees the
                // previous array.
                Settings = newSettings;
            }
        }

        private static MouseoverPopupObjectTypeSettingsDto[] AddMissingObjectTypeSettings(List<MouseoverPopupObjectTypeSettingsDto> settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // For example, if the stored entries cover type A only and the defaults cover A and B,
            // the default for B is appended after A, and the stored A is kept.
            MouseoverPopupObjectTypeSettingsDto[] defaultSettings = MouseoverPopupSettingsDto.CreateDefault().Settings;
            foreach (MouseoverPopupObjectTypeSettingsDto defaultSetting in defaultSettings)
            {
                // The match is case-insensitive, so a stored entry blocks the default for the same
                // type regardless of letter case.
                if (settings.Find(setting => string.Equals(setting.ObjectType, defaultSetting.ObjectType, StringComparison.OrdinalIgnoreCase)) == null)
                {
                    settings.Add(defaultSetting);
                }
            }

            return settings.ToArray();
        }
    }
}
