using System;
using Daldalio.Adaxes.Interop.Adsi.Criteria;

namespace Daldalio.Adaxes.Directory.Criteria
{
    /// <summary>
    /// Represents the class derived from Adaxes meta-object or the class existing in
    /// a directory schema.
    /// </summary>
    public class CriteriaObjectType : IAdmCriteriaObjectType
    {
        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaObjectType.Name" select="summary"/>
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaObjectType.Guid" select="summary"/>
        /// </summary>
        public Guid Guid { get; }

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaObjectType.DisplayName" select="summary"/>
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaObjectType.DirectoryType" select="summary"/>
        /// </summary>
        public DirectoryTypes DirectoryType { get; }

        /// <summary>
        /// An empty Guid marks a type that could not be resolved to a known class; any real class
        /// has a non-empty Guid.
        /// </summary>
        internal bool IsUnknown { get { return this.Guid.Equals(Guid.Empty); } }

        /// <summary>
        /// Initializes a new instance of <see cref="CriteriaObjectType"/> class with specified information
        /// about class details.
        /// </summary>
        /// <param name="name"><see cref="IAdmCriteriaObjectType.Name"/> of the new instance.</param>
        /// <param name="guid"><see cref="IAdmCriteriaObjectType.Guid"/> of the new instance.</param>
        /// <param name="displayName"><see cref="IAdmCriteriaObjectType.DisplayName"/> of the new instance.</param>
        /// <param name="directoryTypes"><see cref="IAdmCriteriaObjectType.DirectoryType"/> of the new instance.</param>
        public CriteriaObjectType(
            string name,
            Guid guid,
            string displayName,
            DirectoryTypes directoryTypes)
        {
            // Name and display name are mandatory; the Guid may be empty, which gives an unknown
            // type.
            Utils.ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            Utils.ExceptionHelper.ThrowIfNullOrEmpty(displayName, nameof(displayName));

            this.Name = name;
            this.Guid = guid;
            this.DisplayName = displayName;
            this.DirectoryType = directoryTypes;
        }
    }
}
