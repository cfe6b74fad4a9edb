using System;
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Directory.DirectoryObjectReference
{
    /// <summary>
    /// Specifies a reference to an unknown directory object.
    /// </summary>
    [Serializable]
    [Obsolete("Will be removed when version 3.19 (2026.2) is no longer supported.")]
    public class UnknownDirectoryObjectReferenceDto : DirectoryObjectReferenceDto
    {
        public UnknownDirectoryObjectReferenceDto(
            string identifier,
            DirectoryObjectReferenceReferencedObjectInfoDto refObjectInfo,
            string detailedDisplayName
        )
        {
            // An empty or null identifier is rejected because it is the only required field and is
            // what ToString returns.
            ExceptionHelper.ThrowIfNullOrEmpty(identifier, nameof(identifier));
            this.identifier = identifier;
            this.refObjectInfo = refObjectInfo;
            this.detailedDisplayName = detailedDisplayName;
        }

        /// <summary>
        /// Gets the reference type.
        /// </summary>
        public override DirectoryObjectReferenceType ReferenceType => DirectoryObjectReferenceType.UnknownObject;

        /// <summary>
        /// Serialized under a "$$"-prefixed name, so JSON readers must use this exact key rather
        /// than the property name.
        /// </summary>
        [JsonPropertyName("$$refObjectInfo")]
        public DirectoryObjectReferenceReferencedObjectInfoDto RefObjectInfo => refObjectInfo;

        /// <summary>
        /// Returns a deep copy of the current object.
        /// </summary>
        public override DirectoryObjectReferenceDto Clone()
        {
            // The clone shares refObjectInfo with the original rather than copying it. DisplayName
            // is copied separately because the constructor does not take it.
            return new UnknownDirectoryObjectReferenceDto(identifier, refObjectInfo, detailedDisplayName)
                { DisplayName = DisplayName };
        }

        /// <summary>
        /// Gets the identifier of an unknown directory object.
        /// </summary>
        public string Identifier => identifier;

        /// <summary>
        /// Gets the detailed displayName of an unknown directory object.
        /// </summary>
        [JsonPropertyName("$$detailedDisplayName")]
        public string DetailedDisplayName => detailedDisplayName;

        /// <summary>
        /// Returns the object identifier.
        /// </summary>
        public override string ToString()
        {
            // Always non-empty, since the constructor rejects null or empty identifiers.
            return identifier;
        }

        private readonly string detailedDisplayName;
        private readonly string identifier;
        private readonly DirectoryObjectReferenceReferencedObjectInfoDto refObjectInfo;
    }
}
