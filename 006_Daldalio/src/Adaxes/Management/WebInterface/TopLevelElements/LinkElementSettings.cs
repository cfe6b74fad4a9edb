/*
 * Holds a link element's display flag, URL, text, hint text and new-window option as XML
 * attributes and maps them to and from LinkElementSettingsDto. FromDto treats null DTO fields as
 * "keep the current value", so a partial DTO can update some fields only.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    [XmlRoot("linkElementSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class LinkElementSettings : ConfigurationSettingsContainer
    {
        bool displayEnabled;
        string url;
        string hintText;
        string text;
        bool targetBlankEnabled;

        [XmlAttribute("displayEnabled")]
        public bool DisplayEnabled
        {
            get { return displayEnabled; }
            set { displayEnabled = value; }
        }

        [XmlAttribute("url")]
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        [XmlAttribute("hintText")]
        public string HintText
        {
            get { return hintText; }
            set { hintText = value; }
        }

        [XmlAttribute("text")]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        [XmlAttribute("targetBlankEnabled")]
        public bool TargetBlankEnabled
        {
            get { return targetBlankEnabled; }
            set { targetBlankEnabled = value; }
        }


        public LinkElementSettingsDto ToDto()
        {
            // NewWindow carries TargetBlankEnabled, the flag for opening the link in a new window.
            return new LinkElementSettingsDto
            {
                Enabled = DisplayEnabled,
                Url = Url,
                Text = Text,
                HintText = HintText,
                NewWindow = TargetBlankEnabled,
            };
        }

        public void FromDto(LinkElementSettingsDto dto)
        {
            // DisplayEnabled is always overwritten, while each field below is replaced only when
            // the DTO supplies a non-null value.
            DisplayEnabled = dto.Enabled;

            if (dto.Url != null)
                Url = dto.Url;
            if (dto.HintText != null)
                HintText = dto.HintText;
            if (dto.Text != null)
                Text = dto.Text;
            // NewWindow is nullable: null leaves TargetBlankEnabled unchanged, while false
            // explicitly sets it to false.
            if (dto.NewWindow != null)
                TargetBlankEnabled = dto.NewWindow.Value;
        }
    }
}
