/*
 * Extends summary settings with the list of object types an operation applies to, carried through
 * XML and the DTO together with the inherited Enabled flag.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    public class OperationSummarySettings : SummarySettings
    {
        private string[] objectTypes;

		/// <summary>
        /// Gets or sets list of object types, to which operation is applicable.
        /// </summary>
        [XmlArray("objectTypes", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", Namespace = AdaxesXml.NamespaceUri)]
        public string[] ObjectTypes
        {
			get
			{
                return objectTypes;
            }
            set
            {
                objectTypes = value;
            }
        }

        public override SummarySettingsDto ToDto()
        {
			// Builds the subtype DTO directly instead of calling the base, so a null list is sent
			// out as an empty array.
			return new OperationSummarySettingsDto
						{
							Enabled = Enabled,
                            ObjectTypes = ObjectTypes ?? [],
						};
        }

        public override void FromDto(SummarySettingsDto dtoBase)
        {
            base.FromDto(dtoBase);
            // The caller must pass an OperationSummarySettingsDto, or this cast throws. A null DTO
            // list is stored as null.
            var dto = (OperationSummarySettingsDto)dtoBase;
            ObjectTypes = dto.ObjectTypes;
        }
    }
}
