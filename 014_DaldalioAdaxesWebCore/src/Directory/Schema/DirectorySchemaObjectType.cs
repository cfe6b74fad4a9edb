using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema
{
    using ExceptionHelper = Daldalio.Adaxes.Utils.ExceptionHelper;

    /// <summary>
    /// Represents an object type that is defined in the directory schema.
    /// </summary>
    public class DirectorySchemaObjectType
    {
        /// <summary>
        /// Immutable once built; all name lookups on this type go through the three sets.
        /// </summary>
        private readonly string name;
        private readonly string displayName;
        private readonly string oid;
        private readonly string rdnType;
        private readonly DirectorySchemaObjectTypeKind kind;
        private readonly HashSet<string> requiredProperties;
        private readonly HashSet<string> optionalProperties;
        private readonly HashSet<string> possibleSuperiors;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="DirectorySchemaObjectType"/> class with the specified
        /// parameters.
        /// </summary>
        /// <param name="name">The configuration name of the object type.</param>
        /// <param name="displayName">The display name of the object type.</param>
        /// <param name="oid">The OID of the object type.</param>
        /// <param name="rdnType">The RDN type of the object type.</param>
        /// <param name="kind">The kind of the object type.</param>
        /// <param name="requiredProperties">The required properties.</param>
        /// <param name="optionalProperties">The optional properties.</param>
        /// <param name="possibleSuperiors">The possible superiors.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="name"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para>
        /// <paramref name="displayName"/> is <see langword="null"/>.
        /// </para>
        /// <para>-or-</para>
        /// <para><paramref name="oid"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para>
        /// <paramref name="rdnType"/> is <see langword="null"/>.
        /// </para>
        /// <para>-or-</para>
        /// <para>
        /// <paramref name="requiredProperties"/> is <see langword="null"/>.
        /// </para>
        /// <para>-or-</para>
        /// <para>
        /// <paramref name="optionalProperties"/> is <see langword="null"/>.
        /// </para>
        /// <para>-or-</para>
        /// <para>
        /// <paramref name="possibleSuperiors"/> is <see langword="null"/>.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> is <see cref="String.Empty"/>. -or-
        /// <paramref name="displayName"/> is <see cref="String.Empty"/>. -or-
        /// <paramref name="oid"/> is <see cref="String.Empty"/>. -or-
        /// <paramref name="rdnType"/> is <see cref="String.Empty"/>.
        /// </exception>
        public DirectorySchemaObjectType(string name, string displayName, string oid,
            string rdnType, DirectorySchemaObjectTypeKind kind,
            HashSet<string> requiredProperties, HashSet<string> optionalProperties,
            HashSet<string> possibleSuperiors)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            ExceptionHelper.ThrowIfNullOrEmpty(displayName, nameof(displayName));
            ExceptionHelper.ThrowIfNullOrEmpty(oid, nameof(oid));
            ExceptionHelper.ThrowIfNullOrEmpty(rdnType, nameof(rdnType));

            // This overload keeps the given sets, including their comparers, and does not copy
            // them; later changes by the caller show through, and matching may be case-sensitive.
            if (requiredProperties == null)
                throw new ArgumentNullException(nameof(requiredProperties));

            if (optionalProperties == null)
                throw new ArgumentNullException(nameof(optionalProperties));

            if (possibleSuperiors == null)
                throw new ArgumentNullException(nameof(possibleSuperiors));

            this.name = name;
            this.displayName = displayName;
            this.oid = oid;
            this.rdnType = rdnType;
            this.kind = kind;
            this.requiredProperties = requiredProperties;
            this.optionalProperties = optionalProperties;
            this.possibleSuperiors = possibleSuperiors;
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="DirectorySchemaObjectType"/> class with the specified
        /// parameters.
        /// </summary>
        /// <param name="name">The configuration name of the object type.</param>
        /// <param name="displayName">The display name of the object type.</param>
        /// <param name="oid">The OID of the object type.</param>
        /// <param name="rdnType">The RDN type of the object type.</param>
        /// <param name="kind">The kind of the object type.</param>
        /// <param name="requiredProperties">The required properties.</param>
        /// <param name="optionalProperties">The optional properties.</param>
        /// <param name="possibleSuperiors">The possible superiors.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="name"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para>
        /// <paramref name="displayName"/> is <see langword="null"/>.
        /// </para>
        /// <para>-or-</para>
        /// <para><paramref name="oid"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para>
        /// <paramref name="rdnType"/> is <see langword="null"/>.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> is <see cref="String.Empty"/>. -or-
        /// <paramref name="displayName"/> is <see cref="String.Empty"/>. -or-
        /// <paramref name="oid"/> is <see cref="String.Empty"/>. -or-
        /// <paramref name="rdnType"/> is <see cref="String.Empty"/>.
        /// </exception>
        public DirectorySchemaObjectType(string name, string displayName, string oid,
            string rdnType, DirectorySchemaObjectTypeKind kind,
            IEnumerable<string> requiredProperties, IEnumerable<string> optionalProperties,
            IEnumerable<string> possibleSuperiors)
        {
            // Unlike the other overload, null sequences are allowed here and become empty sets.
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            ExceptionHelper.ThrowIfNullOrEmpty(displayName, nameof(displayName));
            ExceptionHelper.ThrowIfNullOrEmpty(oid, nameof(oid));
            ExceptionHelper.ThrowIfNullOrEmpty(rdnType, nameof(rdnType));

            this.name = name;
            this.displayName = displayName;
            this.oid = oid;
            this.rdnType = rdnType;
            this.kind = kind;
            // Copies the input with case-insensitive comparison, so duplicates that differ only by
            // case merge into one entry.
            this.requiredProperties = new HashSet<string>(requiredProperties
                ?? Array.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            this.optionalProperties = new HashSet<string>(optionalProperties
                ?? Array.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            this.possibleSuperiors = new HashSet<string>(possibleSuperiors
                ?? Array.Empty<string>(), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the configuration name of the object type.
        /// </summary>
        /// <value>The configuration name of the object type.</value>
        public string Name => name;

        /// <summary>
        /// Gets the display name of the object type.
        /// </summary>
        /// <value>The display name of the object type.</value>
        public string DisplayName => displayName;

        /// <summary>
        /// Gets the OID of the object type.
        /// </summary>
        /// <value>The OID of the object type.</value>
        public string Oid => oid;

        /// <summary>
        /// Gets the RDN type of the object type.
        /// </summary>
        /// <value>The RDN type of the object type.</value>
        public string RdnType => rdnType;

        /// <summary>
        /// Gets the kind of the object type.
        /// </summary>
        /// <value>The kind of the object type.</value>
        public DirectorySchemaObjectTypeKind Kind => kind;

        /// <summary>
        /// Determines whether the specified object type is one of the possible superiors
        /// of the current object type.
        /// </summary>
        /// <param name="objectTypeName">
        /// The configuration name of the object type.
        /// </param>
        /// <returns>
        /// <see langword="true"/>, if the specified object type is one of the possible
        /// superiors; otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="objectTypeName"/> is <see langword="null"/>.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <paramref name="objectTypeName"/> is <see cref="String.Empty"/>.
        /// </para>
        /// </exception>
        public bool IsPossibleSuperior(string objectTypeName)
        {
            // An empty name is rejected rather than reported as not found.
            ExceptionHelper.ThrowIfNullOrEmpty(objectTypeName, nameof(objectTypeName));

            return possibleSuperiors.Contains(objectTypeName);
        }

        /// <summary>
        /// Determines whether the specified property is one of the required properties of
        /// the current object type.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the directory schema property.
        /// </param>
        /// <returns>
        /// <see langword="true"/>, if the specified property is one of the required
        /// properties; otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="propertyName"/> is <see langword="null"/>.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <paramref name="propertyName"/> is <see cref="String.Empty"/>.
        /// </para>
        /// </exception>
        public bool IsRequiredProperty(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

            return requiredProperties.Contains(propertyName);
        }

        /// <summary>
        /// Determines whether the specified property is one of the optional properties of
        /// the current object type.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the directory schema property.
        /// </param>
        /// <returns>
        /// <see langword="true"/>, if the specified property is one of the optional
        /// properties; otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="propertyName"/> is <see langword="null"/>.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <paramref name="propertyName"/> is <see cref="String.Empty"/>.
        /// </para>
        /// </exception>
        public bool IsOptionalProperty(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

            return optionalProperties.Contains(propertyName);
        }

        /// <summary>
        /// Gets all the properties that may be set for the
        /// <see cref="DirectorySchemaObjectType"/> object.
        /// </summary>
        /// <returns>
        /// An array with all properties of the
        /// <see cref="DirectorySchemaObjectType"/> object.
        /// </returns>
        public string[] GetAllProperties()
        {
            // A name listed as both required and optional is returned twice; the result holds
            // required properties first, then optional ones.
            string[] allProperties = new string[requiredProperties.Count
                + optionalProperties.Count];
            requiredProperties.CopyTo(allProperties, 0);
            optionalProperties.CopyTo(allProperties, requiredProperties.Count);

            return allProperties;
        }
    }
}
