/*
 * Schema lookups for attributes, object classes and syntaxes by name or GUID. Attribute display
 * names can skip friendly names on request. Attribute sets per class are filtered by query options
 * and directory type, and a long hash is computed over the schema.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema
{
    /// <summary>
    /// Flag set; None (0) keeps the default display name handling.
    /// </summary>
    [Flags]
    public enum GetAttributeDisplayNameOptions
    {
        None = 0,
        // Do not use friendly names from attribute's language section.
        IgnoreFriendlyNames = 1 << 0,
    }

    public interface IDirectorySchemaOps
    {
        IReadOnlyList<Syntax> GetSyntaxes();

        Syntax GetSyntax(SyntaxType syntaxType);

        Syntax GetAttributeSyntax(string name);

        /// <summary>
        /// suppressNotFoundException, false by default, decides whether a missing name raises an
        /// exception; GetObjectClass follows the same pattern.
        /// </summary>
        AttributeType GetAttribute(string name, bool suppressNotFoundException = false);

        AttributeType GetAttribute(Guid id, bool suppressNotFoundException = false);

        bool HasAttribute(string name);

        IReadOnlyList<AttributeType> GetAllAttributes();

        AttributeDisplayName GetAttributeDisplayName(string name, GetAttributeDisplayNameOptions options = GetAttributeDisplayNameOptions.None);

        AttributeDisplayName GetAttributeDisplayName(AttributeType attributeType, GetAttributeDisplayNameOptions options = GetAttributeDisplayNameOptions.None);

        ObjectClass GetObjectClass(string name, bool suppressNotFoundException = false);

        ObjectClass GetObjectClass(Guid id, bool suppressNotFoundException = false);

        IReadOnlyList<ObjectClass> GetAllObjectClasses();

        IReadOnlyList<ObjectClass> GetObjectClassesWithAttribute(string attributeName);

        ISet<string> GetObjectClassAttributes(string name, QueryAttributeOptions options, DirectoryTypes directoryType);

        /// <summary>
        /// Same question as GetObjectClassAttributes, narrowed to one attribute, with the same
        /// options and directory type.
        /// </summary>
        bool CanObjectClassContainAttribute(string objectClassName, string attributeName, QueryAttributeOptions options, DirectoryTypes directoryType);

        long CalculateHash();
    }
}
