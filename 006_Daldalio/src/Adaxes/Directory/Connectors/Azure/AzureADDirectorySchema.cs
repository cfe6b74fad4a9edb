/*
 * Builds the Azure AD directory schema once, on first access, from the backend server's schema.
 * CreateInstance defines the top, domainDNS, organizational unit, user and group classes and
 * merges in the attribute lists of the matching backend "adm-Azure…" classes, translated through
 * AzureADAttributeMap.FromBackendMap. It then adds an attribute type for every RDN, required and
 * optional attribute of each class, plus two extra attributes, resolving each backend definition
 * through ToBackendMap. Each attribute's on-premises options are moved to its Azure AD options,
 * and attributeModifiers applies per-name overrides before the attribute is registered.
 */
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Ldap;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
    internal static class AzureADDirectorySchema
    {
        /// <summary>
        /// The first read runs CreateInstance, which queries the backend server; later reads return
        /// the same schema object.
        /// </summary>
        public static DirectorySchema Instance
        {
            get { return instance.Value; }
        }

        #region Special cases

        /// <summary>
        /// Per-attribute overrides, matched case-insensitively against the final Azure-side
        /// attribute name. cn and ou get ranges of 1 to 64; accountExpires and wWWHomePage become
        /// read-only for Azure AD both on create and on modify.
        /// </summary>
        private static readonly Dictionary<string, Action<AttributeTypeBuilder>> attributeModifiers
            = new Dictionary<string, Action<AttributeTypeBuilder>>(StringComparer.OrdinalIgnoreCase)
        {
            {
                AttributeNames.CN,
                builder => builder.SetRanges(1, 64)
            },
            {
                AttributeNames.OU,
                builder => builder.SetRanges(1, 64)
            },
            {
                AttributeNames.AccountExpires,
                builder =>
                {
                    builder.SetCanWrite(false, DirectoryTypes.AzureAD);
                    builder.SetCanWriteOnCreate(false, DirectoryTypes.AzureAD);
                }
            },
            {
                AttributeNames.WwwHomePage,
                builder =>
                {
                    builder.SetCanWrite(false, DirectoryTypes.AzureAD);
                    builder.SetCanWriteOnCreate(false, DirectoryTypes.AzureAD);
                }
            },
            {
                "isAssignableToRole",   // No descriptions in the accociated objectClass 'groupType'.
                builder =>
                {
                    builder.SetCanWrite(false, DirectoryTypes.AzureAD);
                    // isAssignableToRole can be set when an object is created but not changed
                    // afterwards.
                    builder.SetCanWriteOnCreate(true, DirectoryTypes.AzureAD);
                }
            }
        };

        #endregion Special cases

        /// <summary>
        /// Schema builder whose Build wraps the builder itself in a DirectorySchema.
        /// </summary>
        private class AzureADDirectorySchemaBuilder : DirectorySchemaBuilder
        {
            public AzureADDirectorySchemaBuilder(Interop.Adsi.PersistentObjects.IAdmServiceContext serviceContext)
                : base(serviceContext)
            {
            }

            public override int ModifyTimestampHash
            {
                // A fixed value, not derived from the schema contents.
                get { return 1; }
            }

            public override DirectorySchema Build()
            {
                return new DirectorySchema(this);
            }
        }

        #region Instance

        /// <summary>
        /// Lazy with a factory uses the default thread-safe mode, so concurrent first reads run
        /// CreateInstance only once; an exception thrown by the factory is cached and rethrown on
        /// every later read.
        /// </summary>
        private static readonly Lazy<DirectorySchema> instance = new Lazy<DirectorySchema>(CreateInstance);

        private static DirectorySchema CreateInstance()
        {
            IDirectorySchema backendDirSchema = ServerInfoFactory.GetBackendServerInfo().DirectorySchema;
            var builder = new AzureADDirectorySchemaBuilder(Adsi.Utils.ServiceContext.Instance);
            // The modify timestamp is copied from the backend schema, so it follows the backend's
            // changes.
            builder.SetModifyTimestamp(backendDirSchema.ModifyTimestamp);
            builder.SetContextId("AzureAD");

            // The top class gets objectClass as required and the listed attributes as optional,
            // plus whatever the backend adm-AzureTop class declares.
            AddSyncedObjectProperties(
                builder.AddObjectClassTop()
                    .AddRequiredAttributes(AttributeNames.ObjectClass)
                    .AddOptionalAttributes(AttributeNames.Name, AttributeNames.DistinguishedName,
                        AttributeNames.LastKnownParent, AttributeNames.DirectReports,
                        AttributeNames.UsnCreated, AttributeNames.UsnChanged, "msDS-Approx-Immed-Subordinates"),
                backendDirSchema.GetObjectClass("adm-AzureTop"),
                AzureADAttributeMap.FromBackendMap);

            AddSyncedObjectProperties(
                builder.AddObjectClassDomainDns()
                    .AddSuperior(ObjectClassNames.Top)
                    .AddPossibleInferiors(ObjectClassNames.OrganizationalUnit,
                                          ObjectClassNames.User, ObjectClassNames.Group),
                backendDirSchema.GetObjectClass("adm-AzureDomainDns"),
                AzureADAttributeMap.FromBackendMap);

            AddSyncedObjectProperties(
                builder.AddObjectClassOrganizationalUnit()
                    .AddSuperior(ObjectClassNames.Top)
                    .AddPossibleSuperiors(ObjectClassNames.OrganizationalUnit, ObjectClassNames.DomainDns)
                    .AddPossibleInferiors(ObjectClassNames.OrganizationalUnit, ObjectClassNames.User,
                                          ObjectClassNames.Group),
                backendDirSchema.GetObjectClass("adm-AzureOrganizationalUnit"),
                AzureADAttributeMap.FromBackendMap);

            // The user class is assembled first and only then merged with two backend classes,
            // adm-AzureSyncedObject and adm-AzureSyncedUser.
            var userObjClass = builder.AddObjectClassUser()
                .AddSuperior(ObjectClassNames.Top)
                .AddRequiredAttributes(AttributeNames.CN)
                .AddOptionalAttributes(AttributeNames.TokenGroups)
                .AddPossibleSuperiors(ObjectClassNames.OrganizationalUnit, ObjectClassNames.DomainDns)
                .SetRdnAttribute(AttributeNames.CN);
            AddSyncedObjectProperties(userObjClass,
                backendDirSchema.GetObjectClass("adm-AzureSyncedObject"),
                AzureADAttributeMap.FromBackendMap);
            AddSyncedObjectProperties(userObjClass,
                backendDirSchema.GetObjectClass("adm-AzureSyncedUser"),
                AzureADAttributeMap.FromBackendMap);
            // Different versions have different requirements for that property
            userObjClass.RequiredAttributes.RemoveItem("adm-AzureId");
            userObjClass.OptionalAttributes.AddItem("adm-AzureId");
            // userPrincipalName is added to the required list and removed from the optional one so
            // it ends up in exactly one list; these edits come after the merges so they act on the
            // merged lists.
            userObjClass.RequiredAttributes.AddItem(AttributeNames.UserPrincipalName);
            userObjClass.OptionalAttributes.RemoveItem(AttributeNames.UserPrincipalName);


            var groupObjClass = builder.AddObjectClassGroup()
                .AddSuperior(ObjectClassNames.Top)
                .AddRequiredAttributes(AttributeNames.CN)
                .AddOptionalAttributes(AttributeNames.TokenGroups)
                .AddPossibleSuperiors(ObjectClassNames.OrganizationalUnit, ObjectClassNames.DomainDns)
                .SetRdnAttribute(AttributeNames.CN);
            AddSyncedObjectProperties(groupObjClass,
                backendDirSchema.GetObjectClass("adm-AzureSyncedObject"),
                AzureADAttributeMap.FromBackendMap);
            AddSyncedObjectProperties(groupObjClass,
                backendDirSchema.GetObjectClass("adm-AzureSyncedGroup"),
                AzureADAttributeMap.FromBackendMap);
            // Different versions have different requirements for that property
            groupObjClass.RequiredAttributes.RemoveItem("adm-AzureId");
            groupObjClass.OptionalAttributes.AddItem("adm-AzureId");
            // adm-AzureGroupType is moved from optional to required in the same way as
            // userPrincipalName is for users.
            groupObjClass.RequiredAttributes.AddItem("adm-AzureGroupType");
            groupObjClass.OptionalAttributes.RemoveItem("adm-AzureGroupType");


            // These two attributes are added whether or not any class lists them.
            AddAttributeType(AttributeNames.Anr, backendDirSchema, AzureADAttributeMap.ToBackendMap, builder);

            AddAttributeType("adm-SyncPendingProperties", backendDirSchema, AzureADAttributeMap.ToBackendMap, builder);

            // Attributes shared by several classes are registered only once, because
            // AddAttributeType returns early for names already added.
            foreach (ObjectClassBuilder classBuilder in builder.GetAllObjectClassBuilders())
            {
                DirectorySchemaItemRef rdnAttr = classBuilder.RdnAttribute;
                AddAttributeType(rdnAttr.ItemName, backendDirSchema, AzureADAttributeMap.ToBackendMap, builder);

                foreach (string attrName in classBuilder.RequiredAttributes.GetAllItemNames())
                {
                    AddAttributeType(attrName, backendDirSchema, AzureADAttributeMap.ToBackendMap, builder);
                }

                foreach (string attrName in classBuilder.OptionalAttributes.GetAllItemNames())
                {
                    AddAttributeType(attrName, backendDirSchema, AzureADAttributeMap.ToBackendMap, builder);
                }
            }

            return builder.Build();
        }

        /// <summary>
        /// When the name has an entry in ToBackendMap, a backend attribute with the same name is
        /// preferred; otherwise the mapped backend attribute is copied and renamed. Example: an
        /// Azure name X that maps to backend Y, with no X in the backend, is copied from Y and
        /// renamed X. Names not in the map are taken from the backend under the same name.
        /// </summary>
        private static void AddAttributeType(
            string attrName, IDirectorySchema backendSchema, Dictionary<string, string> reverseAttributeMap,
            AzureADDirectorySchemaBuilder builder)
        {
            if (builder.IsAttributeTypeBuilderAdded(attrName))
                return;

            AttributeTypeBuilder attrBuilder;
            string backendAttrName;
            if (reverseAttributeMap.TryGetValue(attrName, out backendAttrName))
            {
                AttributeType attrType = backendSchema.TryGetAttributeType(attrName);
                if (attrType != null)
                {
                    attrBuilder = new AttributeTypeBuilder(attrType, null);
                }
                else
                {
                    attrType = backendSchema.GetAttributeType(backendAttrName);
                    attrBuilder = new AttributeTypeBuilder(attrType, null);
                    attrBuilder.SetName(attrName);
                }
            }
            else
            {
                attrBuilder = new AttributeTypeBuilder(backendSchema.GetAttributeType(attrName), null);
            }

            // The options are moved rather than copied, so the on-premises options are cleared.
            attrBuilder.OptionsAzureAD = attrBuilder.OptionsOnPremise;
            attrBuilder.OptionsOnPremise = AttributeTypeOptions.None;

            Action<AttributeTypeBuilder> attrModifier;
            // The lookup uses the builder's name after any rename, so the modifier keys are
            // Azure-side names.
            if (attributeModifiers.TryGetValue(attrBuilder.Name, out attrModifier))
            {
                attrModifier(attrBuilder);
            }

            builder.AddAttribute(attrBuilder);
        }

        #endregion Instance

        /// <summary>
        /// Merges the backend class's required and optional attribute lists into the builder's
        /// lists, translating names through attributeMap.
        /// </summary>
        private static void AddSyncedObjectProperties(
            ObjectClassBuilder objectClassBuilder, ObjectClass syncedObjClass, Dictionary<string, string> attributeMap)
        {
            objectClassBuilder.RequiredAttributes.MergeWith(syncedObjClass.RequiredAttributes, attributeMap);
            objectClassBuilder.OptionalAttributes.MergeWith(syncedObjClass.OptionalAttributes, attributeMap);
        }
    }
}
