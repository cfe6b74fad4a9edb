/*
 * Carries optional reset-MFA parameters and converts them, together with the base fields, to and
 * from ResetMfaOperationDto.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
    [XmlRoot(ElementName = "resetMultifactorAuthentication", Namespace = "http://daldalio.com/adaxes")]
    public class ResetMfaOperation : OperationBase
    {
        [XmlElement("parameters", Namespace = "http://daldalio.com/adaxes")]
        public ResetMfaSettings Parameters { get; set; }

        public override OperationType OperationType
        {
            get { return OperationType.ResetMfa; }
        }

        public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
        {
            var dto = new ResetMfaOperationDto();

            FillDtoCore(dto);

            // When no parameters are stored, or their conversion yields null, the DTO gets
            // ResetMfaSettingsDto.CreateLegacy() instead, so it has parameters even when none were
            // saved.
            dto.Parameters = Parameters?.ToDto() ?? ResetMfaSettingsDto.CreateLegacy();

            return dto;
        }

        public override void FromDto(OperationDtoBase dto)
        {
            FromDtoCore(dto);

            var operationDto = (ResetMfaOperationDto)dto;

            // Null DTO parameters keep the stored ones. Otherwise the stored parameters are
            // updated in place, with the object created first if needed.
            if (operationDto.Parameters != null)
            {
                (Parameters ?? (Parameters = new ResetMfaSettings())).FromDto(operationDto.Parameters);
            }
        }
    }
}
