/*
 * Declares read access to a directory schema's element lists and lookups. Lookups come in Get and
 * TryGet pairs keyed by name or OID, and, for attribute types and object classes, also by GUID;
 * callers such as AdmClass test a TryGet result for null. Walks over class hierarchies and content
 * rules are not declared here but on the object GetQueries returns.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Schema
{
    /// <summary>
    /// Read-only view of a directory schema: its syntaxes, attribute types, object classes,
    /// content rules and matching rules, looked up by name, OID or GUID.
    /// </summary>
    public interface IDirectorySchema
    {
        string ContextId { get; }

        DateTime ModifyTimestamp { get; }

        int ModifyTimestampHash { get; }

        IReadOnlyList<Syntax> Syntaxes { get; }

        IReadOnlyList<AttributeType> AttributeTypes { get; }

        IReadOnlyList<ObjectClass> ObjectClasses { get; }

        IReadOnlyList<ContentRule> ContentRules { get; }

        IReadOnlyList<MatchingRule> MatchingRules { get; }

        AttributeType GetAttributeType(string oidOrName);

        AttributeType GetAttributeType(Guid attributeGuid);

        ObjectClass GetObjectClass(string oidOrName);

        ObjectClass GetObjectClass(Guid objectClassGuid);

        ContentRule GetContentRule(string oidOrName);

        Syntax GetSyntax(SyntaxType type);

        AttributeType TryGetAttributeType(string oidOrName);

        AttributeType TryGetAttributeType(Guid attributeGuid);

        ObjectClass TryGetObjectClass(string oidOrName);

        ObjectClass TryGetObjectClass(Guid objectClassGuid);

        ContentRule TryGetContentRule(string oidOrName);

        bool ContainsObjectClass(string oidOrName);

        bool ContainsAttributeType(string oidOrName);

        /// <summary>
        /// AdmClass uses this object both to collect attributes and to collect the superiors of a
        /// class.
        /// </summary>
        IDirectorySchemaQueries GetQueries();
    }
}
