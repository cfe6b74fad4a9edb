/*
 * Holds the display options of a checkbox as XML attributes and converts them to and from DTOs.
 * The stored form keeps IsHidden while the DTO uses Visible, so each conversion inverts that flag.
 * The M365 subclass adds a SelectApps flag. Its ToDto hides the base method rather than overriding
 * it, so a call through a base-typed reference returns the base DTO without SelectApps.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    public class DisplayCheckboxOptions
    {
        private bool defaultValue;
        private bool isHidden;
        private bool previewAndSelect;

        public DisplayCheckboxOptions()
        {
        }

        public DisplayCheckboxOptions(bool defaultValue, bool isHidden, bool previewAndSelect)
        {
            this.defaultValue = defaultValue;
            this.isHidden = isHidden;
            this.previewAndSelect = previewAndSelect;
        }

        [XmlAttribute("defaultValue")]
        public bool DefaultValue
        {
            get => defaultValue;
            set => defaultValue = value;
        }

        [XmlAttribute("isHidden")]
        public bool IsHidden
        {
            get => isHidden;
            set => isHidden = value;
        }

        [XmlAttribute("previewAndSelect")]
        public bool PreviewAndSelect
        {
            get => previewAndSelect;
            set => previewAndSelect = value;
        }

        public CheckboxDisplayOptionsDto ToDto()
        {
            return new CheckboxDisplayOptionsDto
            {
                DefaultValue = DefaultValue,
                Visible = !IsHidden,
                PreviewAndSelect = PreviewAndSelect
            };
        }

        public void FromDto(CheckboxDisplayOptionsDto dto)
        {
            DefaultValue = dto.DefaultValue;
            IsHidden = !dto.Visible;
            PreviewAndSelect = dto.PreviewAndSelect;
        }
    }

    public class DisplayCheckboxOptionsM365 : DisplayCheckboxOptions
    {
        private bool selectApps;

        public DisplayCheckboxOptionsM365()
        {
        }

        public DisplayCheckboxOptionsM365(bool defaultValue, bool isHidden, bool previewAndSelect, bool selectApps)
            : base(defaultValue, isHidden, previewAndSelect)
        {
            this.selectApps = selectApps;
        }

        [XmlAttribute("selectApps")]
        public bool SelectApps
        {
            get => selectApps;
            set => selectApps = value;
        }

        /// <summary>
        /// Starts from the base DTO so the hidden/visible inversion is done in one place, then
        /// copies its fields into the M365 DTO with SelectApps added.
        /// </summary>
        public new CheckboxDisplayOptionsM365Dto ToDto()
        {
            var dto = base.ToDto();

            return new CheckboxDisplayOptionsM365Dto
            {
                DefaultValue = dto.DefaultValue,
                Visible = dto.Visible,
                PreviewAndSelect = dto.PreviewAndSelect,
                SelectApps = SelectApps
            };
        }

        public void FromDto(CheckboxDisplayOptionsM365Dto dto)
        {
            // The base overload accepts the M365 DTO, so the shared flags, including the
            // visibility inversion, are handled by the base class.
            base.FromDto(dto);
            SelectApps = dto.SelectApps;
        }
    }
}
