/*
 * Base summary settings with only an Enabled flag. ToDto and FromDto are virtual so that
 * subclasses such as OperationSummarySettings can produce and read their own DTO subtype.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    public class SummarySettings
    {
		private bool enabled;

        [XmlAttribute("enabled")]
        public bool Enabled
        {
			get
			{
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }

        public virtual SummarySettingsDto ToDto()
        {
			return new SummarySettingsDto
						{
							Enabled = Enabled
						};
        }

        public virtual void FromDto(SummarySettingsDto dto)
        {
            Enabled = dto.Enabled;
        }
    }
}
