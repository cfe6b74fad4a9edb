/*
 * Stores criteria settings for the remove-from-group operation and converts them, together with
 * the shared base fields, to and from RemoveFromGroupOperationDto.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
    [XmlRoot(ElementName = "removeFromGroup", Namespace = "http://daldalio.com/adaxes")]
    public class RemoveFromGroupOperation : OperationBase
    {
        private CriteriaItemSettings criteria;

        [XmlElement("criteria", Namespace = "http://daldalio.com/adaxes")]
        public CriteriaItemSettings Criteria
        {
            // Creates empty criteria on first read so callers never see null. The serializer also
            // reads this getter, so a criteria element is written even when none was set.
            get => criteria ?? (criteria = new CriteriaItemSettings());
            set => criteria = value;
        }

        public override OperationType OperationType => OperationType.RemoveFromGroup;

        public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
        {
            var dto = new RemoveFromGroupOperationDto();
            FillDtoCore(dto);
            dto.Criteria = CriteriaItemSettingsToDto();
            return dto;
        }

        public override void FromDto(OperationDtoBase dto)
        {
            FromDtoCore(dto);
            var operationDto = (RemoveFromGroupOperationDto)dto;
            // The cast throws InvalidCastException for any other DTO type. A null Criteria in the
            // DTO keeps the current settings.
            if (operationDto.Criteria != null) Criteria.FromDto(operationDto.Criteria);
        }

        private Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common.CriteriaItemSettingsDto CriteriaItemSettingsToDto()
        {
            // Reads the field rather than the property, so converting does not create and store a
            // criteria object.
            return (criteria ?? new CriteriaItemSettings()).ToDto();
        }
    }
}
