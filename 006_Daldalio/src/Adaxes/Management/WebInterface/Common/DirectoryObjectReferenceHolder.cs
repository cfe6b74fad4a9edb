/*
 * Wraps a directory object reference and an optional display name so they can be stored as two XML
 * attributes. After deserialization the reference is handed to the context for resolution.
 * Resolution decides whether a real object is treated as unavailable. Unavailable references are
 * left out when an array of holders is turned into DTOs.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    public class DirectoryObjectReferenceHolder : ConfigurationSettingsContainer
    {
        private AdmObjectReference reference;
        private string displayName;

        public DirectoryObjectReferenceHolder()
        {
        }

        public DirectoryObjectReferenceHolder(AdmObjectReference reference, string displayName = null)
        {
            this.reference = reference;
            this.displayName = displayName;
        }

        [XmlAttribute("reference")]
        public string ReferenceSerialized
        {
            get => reference?.Serialize();
            // The reference round-trips as the string from Serialize, which is passed back to the
            // AdmObjectReference string constructor. Null maps to null both ways.
            set => reference = value == null ? null : new AdmObjectReference(value);
        }

        [XmlAttribute("displayName")]
        public string DisplayName
        {
            get => displayName;
            set => displayName = value;
        }

        /// <summary>
        /// True when there is no reference, or when it points at a real object whose SearchResult
        /// is still null, meaning resolution found nothing. A reference that is not a real object
        /// counts as available even without a search result.
        /// </summary>
        internal bool IsNonAvailable
        {
            get
            {
                if (reference == null)
                {
                    return true;
                }

                if (reference.IsRealObject && reference.SearchResult == null)
                {
                    return true;
                }

                return false;
            }
        }

        internal AdmObjectReference Reference => reference;

        /// <summary>
        /// Queues the reference with the deserialization context for resolution, which is what
        /// gives SearchResult a value for the availability checks.
        /// </summary>
        internal override void AfterDeserialization(IAfterDeserializationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            base.AfterDeserialization(context);

            if (reference != null)
            {
                context.AddAdmObjectReferencesToResolve(reference);
            }
        }

        public DirectoryObjectReferenceDto ToDto()
        {
            if (reference == null)
            {
                return null;
            }

            return reference.ToDto();
        }

        /// <summary>
        /// A null or empty input gives an empty array, not null. The display name is not carried
        /// into the DTOs.
        /// </summary>
        public static DirectoryObjectReferenceDto[] ToDto(DirectoryObjectReferenceHolder[] refs)
        {
            if (refs == null || refs.Length == 0)
            {
                return Array.Empty<DirectoryObjectReferenceDto>();
            }

            var holders = new System.Collections.Generic.List<DirectoryObjectReferenceDto>(refs.Length);

            foreach (var dirObjRef in refs)
            {
                // Exclude objects that were not resolved (probably do not exist anymore).
                if (dirObjRef.reference.IsRealObject && dirObjRef.reference.SearchResult == null)
                {
                    continue;
                }

                holders.Add(dirObjRef.ToDto());
            }

            return holders.ToArray();
        }

        /// <summary>
        /// The new holder has no display name. The caller sets it afterwards, as
        /// DirectoryRoot.FromDto does.
        /// </summary>
        public static DirectoryObjectReferenceHolder FromDto(DirectoryObjectReferenceDto dto)
        {
            var reference = new AdmObjectReference();
            reference.FromDto(dto);

            return new DirectoryObjectReferenceHolder
            {
                reference = reference
            };
        }
    }
}
