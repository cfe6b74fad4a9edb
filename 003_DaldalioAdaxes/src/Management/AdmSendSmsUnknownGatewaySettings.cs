/*
 * Represents a gateway whose stored type is neither email nor HTTP. It carries only the unknown
 * type.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management
{
    [Serializable]
    class AdmSendSmsUnknownGatewaySettings : IAdmSendSmsGatewaySettings
    {
        public ADM_SMSGATEWAYTYPE_ENUM GatewayType
        {
            get { return ADM_SMSGATEWAYTYPE_ENUM.ADM_SMSGATEWAYTYPE_UNKNOWN; }
        }
    }
}
