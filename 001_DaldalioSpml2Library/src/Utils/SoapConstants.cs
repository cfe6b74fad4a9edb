/*
 * Holds the SOAP 1.1 envelope namespace, the envelope, body, header and fault element names, the
 * SOAPAction header and the Client and Server fault codes as compile-time constants for use inside
 * this assembly.
 */
namespace Daldalio.Spml2Library.Utils
{
    internal static class SoapConstants
    {
        public const string
            SoapActionHeader = "SOAPAction",
            SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/",
            SoapElementBody = "Body",
            SoapElementEnvelope = "Envelope",
            SoapElementHeader = "Header",
            SoapElementFault = "Fault",
            SoapElementFaultstring = "faultstring",
            SoapElementFaultcode = "faultcode",
            SoapElementDetail = "detail",
            SoapFaultCodeClient = "Client",
            SoapFaultCodeServer = "Server";
    }
}
