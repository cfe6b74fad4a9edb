/*
 * Read access to directory schema metadata: properties and object types looked up singly by name
 * or Guid, in batches or all at once, plus display names, containment queries and a cache reset.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Configuration;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema {
    public interface IDirectorySchema {
        Common.DirectoryPropertyType GetPropertyType(string propertyName);

        DirectorySchemaProperty GetProperty(string propertyName);
        DirectorySchemaProperty GetProperty(Guid propertyId);
        DirectorySchemaProperty[] GetProperties(string[] propertyNames);
        DirectorySchemaProperty[] GetAllProperties();

        /// <summary>
        /// The object type name is passed with the property, so a display name is asked for in the
        /// context of that type.
        /// </summary>
        string GetPropertyDisplayName(string propertyName, string objectTypeName);
        string GetPropertyDisplayName(DirectorySchemaProperty property, string objectTypeName);

        DirectorySchemaObjectType GetObjectType(string objectTypeName);
        DirectorySchemaObjectType GetObjectType(Guid objectTypeId);
        DirectorySchemaObjectType[] GetObjectTypes(string[] objectTypeNames);
        DirectorySchemaObjectType[] GetAllObjectTypes();

        bool HasLeaf(string[] objectTypes);
        string[] GetPossibleInferiors(string[] objectTypes);

        long ResetCacheIfExpired();
    }
}
