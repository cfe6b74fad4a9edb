/*
 * Defines an XML document, serialized with attributes, that names who issued an invalidation of
 * SAML tickets and the cutoff time it applies to.
 */
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    [XmlRoot("samlTicketsInvalidation", Namespace = "http://daldalio.example/adaxes")]
    public class SamlTicketsInvalidationDocument
    {
        [XmlAttribute("issuedBy")]
        public string IssuedBy { get => issuedBy; set => issuedBy = value; }

        [XmlAttribute("issuedBefore")]
        public DateTime IssuedBefore { get => issuedBefore; set => issuedBefore = value; }

        private string issuedBy;
        private DateTime issuedBefore;
    }
}
