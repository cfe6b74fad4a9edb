using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    /// <summary>
    /// Defines whether the text is visible and what should be displayed.
    /// </summary>
    public class ConfigurableText
    {
        #region init

        private bool enabled;
        private string text;

        /// <summary>
        /// Gets or sets a value indicating whether the text is visible.
        /// </summary>
        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Gets or sets a value defining the text to display.
        /// </summary>
        [XmlAttribute("text")]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public Models.WebApp.WebInterfaceConfiguration.Common.ConfigurableTextDto ToDto()
            => new()
            {
                Enabled = Enabled,
                Text = Text
            };

        /// <summary>
        /// Both values are overwritten; a null Text clears the text.
        /// </summary>
        public void FromDto(Models.WebApp.WebInterfaceConfiguration.Common.ConfigurableTextDto dto)
        {
            Enabled = dto.Enabled;
            Text = dto.Text;
        }

        #endregion
    }
}
