/*
 * Describes one directory root for the web interface: a container reference held in a
 * DirectoryObjectReferenceHolder, plus an optional flag that disallows selection. It reads both
 * the current XML layout and an older one that stored the container as plain "container" and
 * "displayName" attributes. The holder is registered as a child container of the base
 * configuration class. DTO conversion copies the holder's display name to the top level. When
 * converting arrays, it drops roots without a usable reference and, unless the caller opts in,
 * roots whose container could not be resolved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    public class DirectoryRoot : ConfigurationSettingsContainer
    {
        private DirectoryObjectReferenceHolder container;
        /// <summary>
        /// Nullable so that "not set" stays distinct from false. Unset writes no attribute.
        /// </summary>
        private bool? disallowSelecting;

        [XmlElement("container", Namespace = "http://daldalio.com/adaxes")]
        public DirectoryObjectReferenceHolder Container
        {
            get => container;
            set => container = value;
        }

        [XmlIgnore]
        public bool? DisallowSelecting
        {
            get => disallowSelecting;
            set => disallowSelecting = value;
        }

        [XmlAttribute("disallowSelecting")]
        public string DisallowSelectingInternal
        {
            // Writes "True" or "False" using the invariant culture, and writes nothing when the
            // value is unset.
            get => disallowSelecting.HasValue
                ? disallowSelecting.Value.ToString(CultureInfo.InvariantCulture)
                : null;
            // An empty or unparseable attribute becomes unset rather than an error. For example,
            // "yes" gives null, while "true" or "TRUE" gives true because bool.TryParse ignores
            // case.
            set => disallowSelecting = string.IsNullOrEmpty(value) || !bool.TryParse(value, out bool result)
                ? null
                : (bool?)result;
        }

        /// <summary>
        /// Appends the container holder to the child list the base class collects, but only when
        /// one exists.
        /// </summary>
        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            base.AddChildContainers(children);

            if (container != null)
            {
                children.Add(container);
            }
        }

        /// <summary>
        /// The legacy conversion runs before the base call, so whatever the base processing does
        /// afterwards already sees the rebuilt holder. It only runs when no container element was
        /// read.
        /// </summary>
        internal override void AfterDeserialization(IAfterDeserializationContext context)
        {
            // Resolves older configurations where the Container element was missing.
            // Container was presented as "container" and "displayName" attributes.
            if (container == null && UnknownAttributes != null)
            {
                var containerRefAttr = Array.Find(UnknownAttributes, a => a.LocalName == "container");
                // An empty container attribute is ignored. The displayName attribute is optional
                // and may leave the display name null.
                if (!string.IsNullOrEmpty(containerRefAttr?.Value))
                {
                    var displayNameAttr = Array.Find(UnknownAttributes, a => a.LocalName == "displayName");
                    container = new DirectoryObjectReferenceHolder(
                        new AdmObjectReference(containerRefAttr.Value),
                        displayNameAttr?.Value);
                }
            }

            base.AfterDeserialization(context);
        }

        /// <summary>
        /// A null container gives a DTO with both Container and DisplayName null. The display name
        /// is copied from the holder, because the holder's own ToDto omits it.
        /// </summary>
        public static DirectoryRootDto ToDto(DirectoryRoot root)
        {
            return new DirectoryRootDto
            {
                Container = root.Container?.ToDto(),
                DisplayName = root.Container?.DisplayName,
                DisallowSelecting = root.DisallowSelecting
            };
        }

        /// <summary>
        /// Roots without a holder or reference are always skipped. Unresolved real objects are
        /// skipped unless ReturnReferencesToUnavailableObjects is set in options.
        /// </summary>
        public static DirectoryRootDto[] ToDto(DirectoryRoot[] roots, WebInterfaceConvertToDtoOptions options)
        {
            if (roots == null || roots.Length == 0)
            {
                return Array.Empty<DirectoryRootDto>();
            }

            var rootHolders = new System.Collections.Generic.List<DirectoryRootDto>(roots.Length);

            foreach (var root in roots)
            {
                if (root.container?.Reference == null)
                {
                    continue;
                }

                // Swallow the container reference if the 'ReturnReferencesToUnavailableObjects' option is not set and the object
                // referenced in the container does not exist in the directory anymore.

                if (!options.HasFlag(WebInterfaceConvertToDtoOptions.ReturnReferencesToUnavailableObjects) &&
                    root.container.IsNonAvailable)
                {
                    continue;
                }

                rootHolders.Add(ToDto(root));
            }

            return rootHolders.ToArray();
        }

        public static DirectoryRoot FromDto(DirectoryRootDto dto)
        {
            // The holder's FromDto leaves the display name unset, so it is copied here from the
            // top-level DTO field, mirroring ToDto.
            DirectoryObjectReferenceHolder container = DirectoryObjectReferenceHolder.FromDto(dto.Container);
            container.DisplayName = dto.DisplayName;

            return new DirectoryRoot
            {
                Container = container,
                DisallowSelecting = dto.DisallowSelecting
            };
        }

        /// <summary>
        /// A null or empty input gives null, not an empty array, unlike the array ToDto.
        /// </summary>
        public static DirectoryRoot[] FromDto(DirectoryRootDto[] dtos)
        {
            if (dtos == null || dtos.Length == 0)
            {
                return null;
            }

            return Array.ConvertAll(dtos, FromDto);
        }
    }
}
