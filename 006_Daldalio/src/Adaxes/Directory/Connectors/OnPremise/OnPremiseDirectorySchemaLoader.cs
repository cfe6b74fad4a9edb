/*
 * Builds an in-memory directory schema for an on-premise directory by reading two sources and
 * merging them by name: the textual definitions on the LDAP subschema entry, and the
 * attributeSchema and classSchema objects under the schema naming context. A schema cached under
 * the root DSE context identifier is reused only while the hash of the live subschema
 * modifyTimeStamp matches the hash stored with it. Otherwise the cached copy is revoked, the
 * schema is rebuilt and the new one is saved. Both internal entry points open their own
 * LdapConnection and wrap it, together with the root DSE and query policies, in a FetchingContext.
 * They dispose the connection once the private overload returns. LDAP request failures are
 * rethrown as DirectoryComException, carrying a local message followed by the translated directory
 * error.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Net;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.Schema.OnPremise;
using Daldalio.Adaxes.Directory.Schema.Syntaxes;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise;

internal static class OnPremiseDirectorySchemaLoader
{
    /// <summary>
    /// Requested from the subschema entry in FetchDirectorySchema. The parsed text definitions come
    /// from attributeTypes, objectClasses and ditContentRules, and modifyTimeStamp supplies the
    /// timestamp stored in the builder.
    /// </summary>
    private static readonly string[] ldapSchemaAttributes =
    [
        "modifyTimeStamp",
        "ldapSyntaxes",
        "attributeTypes",
        "objectClasses",
        "matchingRules",
        "matchingRuleUse",
        "ditContentRules",
        "nameForms",
        "ditStructureRules",
        "extendedAttributeInfo",
        "extendedClassInfo"
    ];

    /// <summary>
    /// Fetched for each attributeSchema and classSchema object. CreateAttributeType and
    /// CreateObjectClass read these values to add GUIDs, flags, ranges, syntax data and containment
    /// lists on top of the parsed text definitions.
    /// </summary>
    private static readonly string[] ntdsSchemaAttributes =
    [
        "cn",
        "attributeSyntax",
        "oMSyntax",
        "schemaIDGUID",
        "lDAPDisplayName",
        "rangeLower",
        "rangeUpper",
        "linkID",
        "searchFlags",
        "isDefunct",
        "isMemberOfPartialAttributeSet",
        "oMObjectClass",
        "possSuperiors",
        "possibleInferiors",
        "rDNAttID",
        "auxiliaryClass",
        "defaultSecurityDescriptor",
        "systemFlags",
        "objectClassCategory",
        "systemOnly",
        "systemAuxiliaryClass",
        "systemPossSuperiors",
        "systemMayContain",
        "systemMustContain",
        "adminDisplayName"
    ];

    /// <summary>
    /// One filter matches both attribute and class definition objects, so a single paged search
    /// fills one dictionary keyed by lDAPDisplayName.
    /// </summary>
    private const string ntdsSchemaFilter = "(|(objectClass=attributeSchema)(objectClass=classSchema))";

    /// <summary>
    /// Class-specific adjustments keyed by class name, matched case-insensitively and applied at
    /// the end of CreateObjectClass. For "top", objectCategory, ntSecurityDescriptor and
    /// instanceType are moved from the required list to the optional list.
    /// </summary>
    private static readonly Dictionary<string, Action<ObjectClassBuilder>> objectClassModifiers =
        new(StringComparer.OrdinalIgnoreCase)
        {
            {
                "top", static builder =>
                {
                    builder.RequiredAttributes
                        .RemoveItem("objectCategory")
                        .RemoveItem("ntSecurityDescriptor")
                        .RemoveItem("instanceType");

                    builder.OptionalAttributes.AddItems(["objectCategory", "ntSecurityDescriptor", "instanceType"]);
                }
            }
        };

    /// <summary>
    /// The using declaration disposes the connection when the schema is returned, and also when an
    /// exception escapes.
    /// </summary>
    internal static DirectorySchema GetDirectorySchema(NtdsDirectoryIdentifier directoryIdentifier,
        NetworkCredential? credential, NtdsRootDse rootDse, NtdsQueryPolicies queryPolicies)
    {
        using LdapConnection connection = new LdapConnectionBuilder(directoryIdentifier, credential).Build();
        return GetDirectorySchema(new FetchingContext(connection, rootDse, queryPolicies));
    }

    private static DirectorySchema GetDirectorySchema(FetchingContext context)
    {
        // The cache key. FetchDirectorySchema passes the same string to the builder's
        // SetContextId.
        string contextId = context.RootDse.NtdsContextIdentifier.ToString();

        // test if cached version exists

        DirectorySchemaCache cache = new DirectorySchemaCache();
        DirectorySchema? schema = (DirectorySchema?)cache.Load(contextId);
        if (schema != null)
        {
            // Validating the cache costs one base search for modifyTimeStamp. If its hash equals
            // the stored ModifyTimestampHash, the deserialized schema is reinitialized and reused;
            // a mismatch revokes the cache entry and forces a full fetch.
            DateTime cachedModifyTime = FetchModifyTimestamp(context);
            int hash = DirectorySchemaBuilder.CalculateModifyTimestampHash(cachedModifyTime);
            if (hash == schema.ModifyTimestampHash)
            {
                ((IDirectorySchemaInternal)schema).InitAfterDeserialization(ServiceContext.Instance);
            }
            else
            {
                cache.Revoke(contextId);
                schema = null;
            }
        }

        // if no cached version exists, normal execution

        if (schema == null)
        {
            // Reached both when nothing was cached and when a stale entry was revoked; the freshly
            // built schema is then saved.
            schema = FetchDirectorySchema(context);
            cache.Save(schema);
        }

        return schema;
    }

    private static DirectorySchema FetchDirectorySchema(FetchingContext context)
    {
        NtdsRootDse rootDse = context.RootDse;
        LdapConnection connection = context.Connection;

        DirectorySchemaBuilder builder = new DirectorySchemaBuilder(ServiceContext.Instance);
        builder.SetContextId(rootDse.NtdsContextIdentifier.ToString());

        // A base-scope search on the subschema subentry returns just that one entry, with the
        // definition attributes as multi-valued text.
        SearchRequest request =
            new SearchRequest(rootDse.SubschemaSubentry, "(objectClass=subSchema)",
                SearchScope.Base, ldapSchemaAttributes);
        SearchResponse response;

        try
        {
            response = (SearchResponse)connection.SendRequest(request);
        }
        catch (DirectoryException e)
        {
            string msgError = string.Format(CultureInfo.InvariantCulture,
                DirectoryStrings.ErrorCantGetEntryTemplate,
                context.RootDse.SubschemaSubentry, context.Connection.Directory);

            throw CreateDirectoryComException(e, msgError, context);
        }

        // The first entry is taken without a count check, so an empty response fails at this
        // indexer rather than with a schema-specific exception.
        SearchResultEntry entry = response.Entries[0];
        DirectoryAttribute att = entry.Attributes["modifyTimeStamp"];
        if (att == null)
        {
            throw new DirectorySchemaException(
                string.Format(CultureInfo.InvariantCulture, DirectoryStrings.ErrorAttributeNotFoundTemplate,
                    "modifyTimeStamp"));
        }

        // Unlike FetchModifyTimestamp, a parse failure here is not wrapped in
        // DirectorySchemaException.
        builder.SetModifyTimestamp(Transform.ParseGeneralizedTime(att[0].ToString()!));

        // The capacity hint is the subschema response's entry count (1 for a single subSchema
        // entry). The dictionary therefore grows as the paged NTDS results arrive.
        var specialSchemaEntries = FetchNtdsSchemaEntries(context, response.Entries.Count);

        att = entry.Attributes["attributeTypes"];
        for (int i = 0; i < att.Count; i++)
        {
            // Each value is one textual definition. Its first name is the lookup key into the NTDS
            // entries, compared case-insensitively. A name with no matching entry aborts the whole
            // load with an HRESULT built from Win32 code 8240.
            SchemaParserItem parserItem = SchemaParser.Parse(att[i].ToString()!);

            string propertyName = parserItem.Names[0];

            if (!specialSchemaEntries.TryGetValue(propertyName, out SearchResultEntry? ntdsSchemaEntry))
            {
                throw new DirectoryComException(
                    string.Format(CultureInfo.CurrentCulture, DirectoryStrings.FailedLoadSchemaInfoForPropertyTemplate,
                        propertyName), ComHresult.FromWin32(8240));
            }

            AttributeTypeBuilder attributeTypeBuilder = CreateAttributeType(parserItem, ntdsSchemaEntry);
            // Only the on-premise options are set in CreateAttributeType; the AzureAD options are
            // explicitly cleared here.
            attributeTypeBuilder.OptionsAzureAD = AttributeTypeOptions.None;
            builder.AddAttribute(attributeTypeBuilder);
        }

        att = entry.Attributes["objectClasses"];
        for (int i = 0; i < att.Count; i++)
        {
            SchemaParserItem parserItem = SchemaParser.Parse(att[i].ToString()!);

            string schemaClassName = parserItem.Names[0];

            if (!specialSchemaEntries.TryGetValue(schemaClassName, out SearchResultEntry? ntdsSchemaEntry))
            {
                throw new DirectoryComException(
                    string.Format(CultureInfo.CurrentCulture,
                        DirectoryStrings.FailedLoadSchemaInfoForObjectClassTemplate, schemaClassName),
                    ComHresult.FromWin32(8240));
            }

            ObjectClassBuilder objectClassBuilder = CreateObjectClass(parserItem, ntdsSchemaEntry);
            builder.AddObjectClass(objectClassBuilder);
        }

        att = entry.Attributes["ditContentRules"];
        // ditContentRules may be absent. A null attribute yields a count of 0 and the loop is
        // skipped, whereas attributeTypes and objectClasses are indexed without this guard.
        for (int i = 0, n = att?.Count ?? 0; i < n; i++)
        {
            SchemaParserItem parserItem = SchemaParser.Parse(att[i].ToString()!);
            ContentRuleBuilder ruleBuilder = CreateContentRule(parserItem);
            builder.AddContentRule(ruleBuilder);
        }

        return builder.Build();
    }

    /// <summary>
    /// Combines the parsed definition (name, OID, single-valued, user-modifiable) with the NTDS
    /// object's flags, ranges and syntax values. It starts the on-premise options at CanRead only.
    /// </summary>
    private static AttributeTypeBuilder CreateAttributeType(SchemaParserItem parserItem, SearchResultEntry entry)
    {
        AttributeTypeBuilder schemaItem =
            new AttributeTypeBuilder(parserItem.Name, parserItem.Oid, GetSchemaGuid(entry));

        schemaItem.OptionsOnPremise =
            AttributeTypeOptions.CanRead;
        DirectoryAttribute attr = entry.Attributes["adminDisplayName"];
        if (attr != null)
        {
            schemaItem.SetDisplayName(attr[0].ToString()!);
        }

        schemaItem.SetSingleValued(parserItem.IsSingle, DirectoryTypes.OnPremise);

        // Writability starts from the parsed user-modifiable flag. It is cleared by any of three
        // conditions: systemOnly is TRUE, the Constructed bit is set in systemFlags, or linkID is
        // odd. In AD link pairs an odd linkID is a back link, so linkID 2 stays writable while 3
        // becomes read-only.
        bool writable = parserItem.IsUserModifiable;
        attr = entry.Attributes["systemOnly"];
        // bool.Parse ignores case, so the directory's "TRUE"/"FALSE" strings parse directly.
        if (attr != null && bool.Parse(attr[0].ToString()!))
        {
            writable = false;
        }

        attr = entry.Attributes["systemFlags"];
        if (attr != null && (int.Parse(attr[0].ToString()!, CultureInfo.InvariantCulture) &
                             (int)NtdsSystemFlags.Constructed) != 0)
        {
            writable = false;
        }

        attr = entry.Attributes["linkID"];
        if (attr != null && int.Parse(attr[0].ToString()!, CultureInfo.InvariantCulture) % 2 == 1)
        {
            writable = false;
        }

        // The same value controls both later writes and writes at creation time.
        schemaItem.SetCanWrite(writable, DirectoryTypes.OnPremise);
        schemaItem.SetCanWriteOnCreate(writable, DirectoryTypes.OnPremise);

        attr = entry.Attributes["searchFlags"];
        if (attr != null)
        {
            // Only the CopyValue bit of searchFlags is used here.
            NtdsSearchFlags flags = (NtdsSearchFlags)int.Parse(attr[0].ToString()!, CultureInfo.InvariantCulture);

            schemaItem.SetShouldCopy((flags & NtdsSearchFlags.CopyValue) != 0,
                DirectoryTypes.OnPremise);
        }

        // Both bounds stay null when the entry has no rangeLower or rangeUpper. They feed both
        // SetRanges and the syntax detector.
        int? lowRawRange = null;
        attr = entry.Attributes["rangeLower"];
        if (attr != null)
        {
            lowRawRange = int.Parse(attr[0].ToString()!, CultureInfo.InvariantCulture);
        }

        int? upRawRange = null;
        attr = entry.Attributes["rangeUpper"];
        if (attr != null)
        {
            upRawRange = int.Parse(attr[0].ToString()!, CultureInfo.InvariantCulture);
        }

        schemaItem.SetRanges(lowRawRange, upRawRange);

        // attributeSyntax and oMSyntax are indexed without null checks, so every matched
        // attributeSchema entry must carry them or this line throws.
        string attributeSyntax = entry.Attributes["attributeSyntax"][0].ToString()!;
        int rawSyntaxType = int.Parse(entry.Attributes["oMSyntax"][0].ToString()!, CultureInfo.InvariantCulture);
        byte[]? syntaxOid = null;
        attr = entry.Attributes["oMObjectClass"];
        if (attr != null)
        {
            // oMObjectClass is read as raw bytes, and only the first value is taken.
            syntaxOid = (byte[])attr.GetValues(typeof(byte[]))[0];
        }

        schemaItem.SetSyntaxId(OnPremisePropertySyntaxDetector.Detect(schemaItem.Name, attributeSyntax,
            rawSyntaxType, syntaxOid, lowRawRange, upRawRange));

        // Applied after every value above has been set.
        schemaItem.ApplyHardCodedRules(DirectoryTypes.OnPremise);
        return schemaItem;
    }

    /// <summary>
    /// Merges the parsed superiors, must and may lists and kind with the NTDS object's display
    /// name, defunct and system-only flags, containment lists and RDN attribute.
    /// </summary>
    private static ObjectClassBuilder CreateObjectClass(SchemaParserItem parserItem, SearchResultEntry entry)
    {
        ObjectClassBuilder schemaItem =
            new ObjectClassBuilder(parserItem.Name, parserItem.Oid, GetSchemaGuid(entry));

        schemaItem.Superiors.AddItems(parserItem.Superiors ?? []);
        schemaItem.RequiredAttributes.AddItems(parserItem.Required ?? []);
        schemaItem.OptionalAttributes.AddItems(parserItem.Optional ?? []);

        schemaItem.SetKind(parserItem.Kind);

        DirectoryAttribute? attr;
        // The display name is checked right after construction. If it is empty, adminDisplayName
        // is used with its first letter capitalized.
        if (string.IsNullOrEmpty(schemaItem.DisplayName))
        {
            attr = entry.Attributes["adminDisplayName"];
            if (attr != null)
            {
                schemaItem.SetDisplayName(PrepareAdminDisplayName(attr[0].ToString()!));
            }
        }

        attr = entry.Attributes["isDefunct"];
        if (attr != null)
        {
            schemaItem.SetIsDefunct(bool.Parse(attr[0].ToString()!));
        }

        attr = entry.Attributes["systemOnly"];
        if (attr != null)
        {
            schemaItem.SetIsSystemOnly(bool.Parse(attr[0].ToString()!));
        }

        // Admin and system variants are merged into one list; possSuperiors and
        // systemPossSuperiors both feed PossibleSuperiors.
        InitItemRefsBuilderFromAttributes(schemaItem.PossibleInferiors, entry, "possibleInferiors");

        InitItemRefsBuilderFromAttributes(schemaItem.PossibleSuperiors, entry, "possSuperiors",
            "systemPossSuperiors");

        InitItemRefsBuilderFromAttributes(schemaItem.AuxiliaryClasses, entry, "auxiliaryClass",
            "systemAuxiliaryClass");

        attr = entry.Attributes["rDNAttID"];
        if (attr != null)
        {
            schemaItem.SetRdnAttribute(attr[0].ToString()!);
        }

        // Runs last, so the adjustment sees the fully populated required and optional lists.
        if (objectClassModifiers.TryGetValue(schemaItem.Name, out Action<ObjectClassBuilder>? modifyAction))
        {
            modifyAction(schemaItem);
        }

        return schemaItem;
    }

    /// <summary>
    /// Built only from the parsed text: auxiliary classes plus must and may attributes, with null
    /// lists treated as empty.
    /// </summary>
    private static ContentRuleBuilder CreateContentRule(SchemaParserItem parserItem)
    {
        ContentRuleBuilder schemaItem =
            new ContentRuleBuilder(parserItem.Name, parserItem.Oid);

        schemaItem.AuxiliaryClasses.AddItems(parserItem.Auxiliary ?? []);
        schemaItem.RequiredAttributes.AddItems(parserItem.Required ?? []);
        schemaItem.OptionalAttributes.AddItems(parserItem.Optional ?? []);

        return schemaItem;
    }

    private static Guid GetSchemaGuid(SearchResultEntry entry)
    {
        // The binary schemaIDGUID is passed to the byte-array Guid constructor, which reads the
        // first three fields in little-endian order.
        return new Guid(LdapSearchHelper.GetBinaryValue(entry, "schemaIDGUID", true));
    }

    /// <summary>
    /// "user" becomes "User", "Group" is returned unchanged, and an empty or null input returns
    /// null.
    /// </summary>
    private static string? PrepareAdminDisplayName(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }

        if (char.IsUpper(str[0]))
        {
            return str;
        }

        return char.ToUpper(str[0], CultureInfo.InvariantCulture) + str.Substring(1);
    }

    /// <summary>
    /// Reads the named attributes in the given order, adds every string value of each one, and
    /// skips any attribute the entry lacks.
    /// </summary>
    private static void InitItemRefsBuilderFromAttributes(DirectorySchemaItemRefsBuilder builder,
        SearchResultEntry entry, params string[] attributeNames)
    {
        foreach (string attributeName in attributeNames)
        {
            DirectoryAttribute attr = entry.Attributes[attributeName];
            if (attr != null)
            {
                foreach (string superiorName in attr.GetValues(typeof(string)))
                {
                    builder.AddItem(superiorName);
                }
            }
        }
    }

    /// <summary>
    /// Opens and disposes its own connection to read just the schema timestamp.
    /// </summary>
    internal static DateTime FetchModifyTimestamp(NtdsServerInfo serverInfo)
    {
        using LdapConnection connection =
            new LdapConnectionBuilder(serverInfo.DirectoryIdentifier, serverInfo.Credential).Build();
        return FetchModifyTimestamp(new FetchingContext(connection, serverInfo.RootDse, serverInfo.QueryPolicies));
    }

    private static DateTime FetchModifyTimestamp(FetchingContext context)
    {
        // The same base search as the full fetch, but it requests only modifyTimeStamp.
        SearchRequest request = new SearchRequest(
            context.RootDse.SubschemaSubentry,
            "(objectClass=subSchema)",
            SearchScope.Base,
            "modifyTimeStamp");

        SearchResponse response;

        try
        {
            response = (SearchResponse)context.Connection.SendRequest(request);
        }
        catch (DirectoryException e)
        {
            string msgError = string.Format(CultureInfo.InvariantCulture,
                DirectoryStrings.ErrorCantGetRootDseEntryTemplate,
                context.RootDse.SubschemaSubentry,
                context.Connection.Directory);

            throw CreateDirectoryComException(e, msgError, context);
        }

        // Zero entries or more than one entry are both treated as a missing timestamp.
        if (response.Entries.Count != 1)
        {
            throw new DirectorySchemaItemNotFoundException(
                string.Format(CultureInfo.InvariantCulture, DirectoryStrings.ErrorAttributeNotFoundTemplate,
                    "modifyTimeStamp"));
        }

        DirectoryAttribute att = response.Entries[0].Attributes["modifyTimeStamp"];
        if (att == null)
        {
            throw new DirectorySchemaItemNotFoundException(
                string.Format(CultureInfo.InvariantCulture, DirectoryStrings.ErrorAttributeNotFoundTemplate,
                    "modifyTimeStamp"));
        }

        // A parse failure is wrapped with the raw value in the message, and the original exception
        // is kept as the inner exception.
        try
        {
            return Transform.ParseGeneralizedTime(att[0].ToString()!);
        }
        catch (Exception e)
        {
            throw new DirectorySchemaException(
                string.Format(CultureInfo.InvariantCulture, DirectoryStrings.ErrorCantParseModifyTimestampTemplate,
                    att[0]), e);
        }
    }

    /// <summary>
    /// A one-level paged search under the schema naming context. It returns the NTDS definition
    /// objects keyed by lDAPDisplayName, ignoring case.
    /// </summary>
    private static Dictionary<string, SearchResultEntry> FetchNtdsSchemaEntries(
        FetchingContext context, int resultCapacity)
    {
        StringComparer comparer = StringComparer.InvariantCultureIgnoreCase;
        Dictionary<string, SearchResultEntry> result = new Dictionary<string, SearchResultEntry>(resultCapacity, comparer);

        // The page size comes from the MaxPageSize query policy and falls back to 1000 when the
        // policy has no value.
        int pageSize = context.QueryPolicies.SafeGetValue("MaxPageSize", 1000)!.Value;
        PageResultRequestControl pageRequest = new PageResultRequestControl(pageSize);

        SearchRequest request =
            new SearchRequest(context.RootDse.SchemaNamingContext, ntdsSchemaFilter, SearchScope.OneLevel,
                ntdsSchemaAttributes);
        request.Controls.Add(pageRequest);

        while (true)
        {
            SearchResponse response;

            try
            {
                response = (SearchResponse)context.Connection.SendRequest(request);
            }
            catch (DirectoryException e)
            {
                string msgError = string.Format(CultureInfo.InvariantCulture,
                    DirectoryStrings.ErrorCantGetEntryTemplate, context.RootDse.SchemaNamingContext,
                    context.Connection.Directory);

                throw CreateDirectoryComException(e, msgError, context);
            }

            foreach (SearchResultEntry item in response.Entries)
            {
                DirectoryAttribute? attr = item.Attributes["lDAPDisplayName"];
                if (attr == null)
                {
                    throw new DirectorySchemaException(string.Format(CultureInfo.InvariantCulture,
                        DirectoryStrings.ErrorAttributeNotFoundTemplate, "lDAPDisplayName"));
                }

                string key = attr[0].ToString()!;
                // When display names repeat, the first entry seen is kept and later ones are
                // dropped.
                if (!result.ContainsKey(key))
                {
                    result.Add(key, item);
                }
            }

            // Every page must carry exactly one control, and it must be a page result response;
            // otherwise the load fails with a message-less DirectorySchemaException.
            if (response.Controls.Length != 1)
            {
                throw new DirectorySchemaException();
            }

            if (response.Controls[0] is not PageResultResponseControl pageResponse)
            {
                throw new DirectorySchemaException();
            }

            // An empty cookie marks the last page. Otherwise the cookie is copied into the same
            // request control and the request is sent again.
            if (pageResponse.Cookie.Length == 0)
            {
                break;
            }

            pageRequest.Cookie = pageResponse.Cookie;
        }

        return result;
    }

    /// <summary>
    /// An immutable bundle passed between the fetch helpers. It does not dispose the connection,
    /// which belongs to the caller's using declaration.
    /// </summary>
    private sealed class FetchingContext
    {
        private readonly LdapConnection connection;
        private readonly NtdsRootDse rootDse;
        private readonly NtdsQueryPolicies queryPolicies;

        public FetchingContext(LdapConnection connection, NtdsRootDse rootDse, NtdsQueryPolicies queryPolicies)
        {
            this.connection = connection;
            this.rootDse = rootDse;
            this.queryPolicies = queryPolicies;
        }

        public LdapConnection Connection
        {
            get { return connection; }
        }

        public NtdsRootDse RootDse
        {
            get { return rootDse; }
        }

        public NtdsQueryPolicies QueryPolicies
        {
            get { return queryPolicies; }
        }
    }

    /// <summary>
    /// The directory error is translated through DirectoryErrorExceptionBuilder to get a code and
    /// message. The local message is prepended with CRLF, and the original LDAP exception is kept
    /// as the inner exception.
    /// </summary>
    private static Adaxes.Adsi.Exceptions.DirectoryComException CreateDirectoryComException(
        DirectoryException e, string msgError, FetchingContext context)
    {
        ComExceptionBuilder builder = new DirectoryErrorExceptionBuilder(e, context.Connection);
        DirectoryComException directoryCom = builder.CreateException();

        return new DirectoryComException(
            msgError + "\r\n" + directoryCom.Message,
            directoryCom.ErrorCode,
            e
        );
    }
}
