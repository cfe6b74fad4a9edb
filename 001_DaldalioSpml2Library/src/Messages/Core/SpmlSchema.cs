/*
 * Holds the SPML 2.0 namespace URIs and the local names of elements and attributes as string
 * constants, grouped into core elements, core attributes and Password capability names. The class
 * has no logic, so code that writes or reads XML must pair each name with the right namespace
 * constant itself. Core has the same value as SpmlNamespaces.Namespace.
 */
namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Namespaces and element/attribute names of the SPML 2.0 schema (OASIS), as the message
    /// classes serialize them.
    /// </summary>
    public static class SpmlSchema
    {
        #region Namespaces

        /// <summary>The SPML 2.0 core namespace.</summary>
        public const string Core = "urn:oasis:names:tc:SPML:2:0";

        /// <summary>The namespace of the Password capability.</summary>
        public const string Passwords = "urn:oasis:names:tc:SPML:2:0:password";

        /// <summary>The namespace of the Reference capability.</summary>
        public const string References = "urn:oasis:names:tc:SPML:2:0:reference";

        #endregion

        #region Core elements

        /// <summary>
        /// Element local names. XML names are case-sensitive, so each value must match the schema
        /// spelling exactly, as in psoID and containerID.
        /// </summary>
        public const string PsoIdentifier = "psoID";
        public const string ContainerIdentifier = "containerID";
        public const string Data = "data";
        public const string CapabilityData = "capabilityData";
        public const string Capability = "capability";
        public const string AppliesTo = "appliesTo";
        public const string SchemaEntity = "schemaEntity";
        public const string CanReferTo = "canReferTo";
        public const string ReferenceDataType = "referenceDataType";

        #endregion

        #region Core attributes

        /// <summary>
        /// Attribute local names. The casing is significant here too: namespaceURI and
        /// capabilityURI end in capital URI.
        /// </summary>
        public const string TargetIdentifier = "targetID";
        public const string ReturnData = "returnData";
        public const string NamespaceUriAttribute = "namespaceURI";
        public const string LocationAttribute = "location";
        public const string CapabilityUri = "capabilityURI";
        public const string MustUnderstand = "mustUnderstand";

        #endregion

        #region Password capability

        /// <summary>
        /// These names belong to the Password capability, whose namespace is Passwords, not Core.
        /// </summary>
        public const string Password = "password";
        public const string CurrentPassword = "currentPassword";
        public const string RemainingLogins = "remainingLogins";
        public const string Valid = "valid";

        #endregion
    }
}
