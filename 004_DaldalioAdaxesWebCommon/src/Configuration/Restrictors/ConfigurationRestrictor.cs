using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;


namespace Daldalio.Adaxes.Web.Common.Configuration.Restrictors
{
    /// <summary>
    /// A base implementation of a configuration restrictor.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class provides a canonical implementation of the restrictor
    /// interface tailored for restriction of specific schema elements:
    /// directory object types and properties.
    /// </para>
    /// <para>
    /// A derived class must call <see cref="AddReadableObjectType"/> whenever it adds an
    /// object type to the list of readable object types.
    /// </para>
    /// </remarks>
    public abstract class ConfigurationRestrictor
        : IConfigurationRestrictor, IHostApplicationRestrictions
    {
        public abstract bool IsReportGenerationAllowed(Guid reportId);

        ISchemaConfigurationRestrictor IConfigurationRestrictor.SchemaRestrictor
        {
            get { return SchemaRestrictor; }
        }

        /// <summary>
        /// Comparison ignores case, so "User" and "user" count as the same type.
        /// </summary>
        public virtual bool IsObjectTypeReadable(string objectType)
        {
            return readableObjectTypes.Contains(objectType);
        }

        public virtual string[] GetReadableObjectTypes()
        {
            return readableObjectTypes.ToArray();
        }

        protected SchemaConfigurationRestrictor SchemaRestrictor
        {
            get { return schemaRestrictor; }
        }

        /// <summary>
        /// Exposes the live set; entries added through it bypass the schema restrictor, unlike
        /// AddReadableObjectType.
        /// </summary>
        public HashSet<string> ReadableObjectTypes
        {
            get { return readableObjectTypes; }
        }

        /// <summary>
        /// Keeps the schema restrictor and the readable type list in step. Null or empty names
        /// throw.
        /// </summary>
        protected void AddReadableObjectType(string objectType)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");
            SchemaRestrictor.AddAllowedObjectType(objectType);
            readableObjectTypes.Add(objectType);

            // Making user readable also makes inetOrgPerson readable; the recursion stops there
            // because inetOrgPerson is not user.
            if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "user"))
            {
                AddReadableObjectType("inetOrgPerson");
            }
        }

        private readonly SchemaConfigurationRestrictor schemaRestrictor =
            new SchemaConfigurationRestrictor();

        private readonly HashSet<string> readableObjectTypes = new HashSet<string>(
            StringComparer.OrdinalIgnoreCase);
    }
}
