/*
 * Stores criteria settings for the remove-members operation and converts them, together with the
 * shared base fields, to and from RemoveMembersOperationDto. CriteriaSettings may be null and is
 * created only when a DTO supplies settings.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Utils;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
    [XmlRoot(ElementName = "removeMembers", Namespace = "http://daldalio.com/adaxes")]
    public class RemoveMembersOperation : OperationBase
    {
        private CriteriaSettings criteriaSettings;

        [XmlElement("criteriaSettings", Namespace = "http://daldalio.com/adaxes")]
        public CriteriaSettings CriteriaSettings
        {
            get => criteriaSettings;
            set => criteriaSettings = value;
        }

        public override Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations.OperationType OperationType => Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations.OperationType.RemoveMembers;

        public override Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations.OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
        {
            var dto = new Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations.RemoveMembersOperationDto();
            FillDtoCore(dto);
            dto.CriteriaSettings = CriteriaSettingsToDto();
            return dto;
        }

        public override void FromDto(Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations.OperationDtoBase dto)
        {
            // Runs before FromDtoCore, so the check applies before any base field is copied.
            ExceptionHelper.ThrowIfNull(dto, "dto");
            FromDtoCore(dto);
            var operationDto = (Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations.RemoveMembersOperationDto)dto;
            // A DTO without criteria settings leaves the existing ones unchanged. Otherwise the
            // existing settings are updated in place, or a new object is created first if none
            // exists.
            if (operationDto.CriteriaSettings != null)
            {
                (CriteriaSettings ?? (CriteriaSettings = new CriteriaSettings())).FromDto(operationDto.CriteriaSettings);
            }
        }

        private Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsDto CriteriaSettingsToDto()
        {
            // When nothing is set, an empty CriteriaSettings supplies the default DTO without
            // being stored on the operation.
            return (criteriaSettings ?? new CriteriaSettings()).ToDto();
        }
    }
}
