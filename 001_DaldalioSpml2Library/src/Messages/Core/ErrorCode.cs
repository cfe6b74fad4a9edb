using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents all SPML error codes defined in the SPML 2.0 specification.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// An error code was not set.
        /// </summary>
        None,
        /// <summary>
        /// The request was malformed.
        /// </summary>
        [XmlEnum(Name = "malformedRequest")]
        MalformedRequest,
        /// <summary>
        /// The operation is not supported.
        /// </summary>
        [XmlEnum(Name = "unsupportedOperation")]
        UnsupportedOperation,
        /// <summary>
        /// The request contains an unsupported identifier type.
        /// </summary>
        [XmlEnum(Name = "unsupportedIdentifierType")]
        UnsupportedIdentifierType,
        /// <summary>
        /// The specified identifier is invalid or does not exist.
        /// </summary>
        [XmlEnum(Name = "noSuchIdentifier")]
        NoSuchIdentifier,
        /// <summary>
        /// An unknown or unexpected error that did not fit any of the other categories.
        /// </summary>
        [XmlEnum(Name = "customError")]
        CustomError,
        /// <summary>
        /// The execution mode is not supported by the service.
        /// </summary>
        [XmlEnum(Name = "unsupportedExecutionMode")]
        UnsupportedExecutionMode,
        /// <summary>
        /// The requested framework-defined containment value is not supported by the service.
        /// </summary>
        [XmlEnum(Name = "invalidContainment")]
        InvalidContainment,
        /// <summary>
        /// The specified request identifier is invalid or does not exist.
        /// </summary>
        [XmlEnum(Name = "noSuchRequest")]
        NoSuchRequest,
        /// <summary>
        /// The service does not support the type of selection specified in the request.
        /// </summary>
        [XmlEnum(Name = "unsupportedSelectionType")]
        UnsupportedSelectionType,
        /// <summary>
        /// The result set was too large to return.
        /// </summary>
        [XmlEnum(Name = "resultSetToLarge")]
        ResultSetToLarge,
        /// <summary>
        /// The service does not support the profile specified in the request.
        /// </summary>
        [XmlEnum(Name = "unsupportedProfile")]
        UnsupportedProfile,
        /// <summary>
        /// The specified identifier is formatted incorrectly.
        /// </summary>
        [XmlEnum(Name = "invalidIdentifier")]
        InvalidIdentifier,
        /// <summary>
        /// The object to be created already exists.
        /// </summary>
        [XmlEnum(Name = "alreadyExists")]
        AlreadyExists,
        /// <summary>
        /// The requested container was not empty.
        /// </summary>
        [XmlEnum(Name = "containerNotEmpty")]
        ContainerNotEmpty
    }
}
