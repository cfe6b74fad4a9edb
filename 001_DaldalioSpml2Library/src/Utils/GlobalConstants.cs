/*
 * Gathers the SOAP 1.1 header name, envelope namespace, element names and fault codes as constants
 * shared inside the assembly.
 */
namespace Daldalio.Spml2Library.Utils
{
    internal static class GlobalConstants
    {
        public const string SoapActionHeader  = "SOAPAction";
        public const string SoapNamespace     = "http://schemas.xmlsoap.org/soap/envelope/";

        public const string SoapElementBody   = "Body";
        public const string SoapElementEnvelope = "Envelope";
        public const string SoapElementHeader = "Header";
        public const string SoapElementFault = "Fault";
        /// <summary>
        /// The fault child elements are lowercase, as SOAP 1.1 spells them.
        /// </summary>
        public const string SoapElementFaultstring = "faultstring";
        public const string SoapElementFaultcode = "faultcode";
        public const string SoapElementDetail = "detail";

        /// <summary>
        /// SOAP 1.1 fault code values.
        /// </summary>
        public const string SoapFaultCodeClient = "Client";
        public const string SoapFaultCodeServer = "Server";
    }
}
