/*
 * Reshapes a property collection read from the directory for the client, editing the collection in
 * place. Prepare runs three passes in a fixed order. First, binary blob values become previews
 * keyed by the object's GUID and the property name. Next, each requested property missing from the
 * result gets an empty value array. Last, an empty logonHours gets a placeholder value if the
 * schema allows that attribute on the object's class.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Directory.Schema;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    [ServiceRegistration(typeof(IDirectoryPropertiesClientPreparer))]
    public class DirectoryPropertiesClientPreparer : IDirectoryPropertiesClientPreparer
    {
        private readonly IBinaryUtils binaryUtils;
        private readonly IDirectorySchemaOps schemaOps;

        public DirectoryPropertiesClientPreparer(IBinaryUtils binaryUtils, IDirectorySchemaOps schemaOps)
        {
            this.binaryUtils = binaryUtils;
            this.schemaOps = schemaOps;
        }

        public void Prepare(DirectoryPropertyCollection properties, DirectoryPropertiesClientPrepareContext context)
        {
            ArgumentNullException.ThrowIfNull(properties);
            ArgumentNullException.ThrowIfNull(context);

            foreach (var kvp in properties)
            {
                var values = kvp.Value;
                // Entries whose value array is null are skipped, so they stay null.
                if (values == null)
                {
                    continue;
                }

                for (var i = 0; i < values.Length; i++)
                {
                    if (values[i] is BinaryBlobDto blob)
                    {
                        values[i] = binaryUtils.CreateBlobPreview(blob.Data, new GuidDirectoryObjectKey(context.ObjectId), kvp.Key);
                    }
                }
            }

            // TryAdd keeps existing values, so only absent names are added, and a repeated name is
            // added once. This pass runs before the logonHours check, so a requested logonHours
            // that the directory did not return becomes an empty array and can still receive the
            // placeholder.
            foreach (var requestedProperty in context.RequestedProperties)
            {
                properties.TryAdd(requestedProperty, Array.Empty<object>());
            }

            // The placeholder is a one-element array holding null. It is set only when logonHours
            // is present but null or empty, and the class can hold it as a required or optional
            // attribute for the context's DirectoryType, which is cast to the schema's enum for
            // the lookup.
            if (properties.TryGetValue("logonHours", out var logonHours) &&
                logonHours.IsNullOrEmpty() &&
                schemaOps.CanObjectClassContainAttribute(
                    context.ObjectType,
                    "logonHours",
                    Daldalio.Adaxes.Directory.Schema.QueryAttributeOptions.GetRequiredAttributes | Daldalio.Adaxes.Directory.Schema.QueryAttributeOptions.GetOptionalAttributes,
                    (global::Daldalio.Adaxes.Directory.DirectoryTypes)context.DirectoryType))
            {
                properties["logonHours"] = new object[1];
            }
        }
    }
}
