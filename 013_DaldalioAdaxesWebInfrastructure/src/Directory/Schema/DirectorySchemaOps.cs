/*
 * Answers schema questions for the web layer, such as syntaxes, attribute types, object classes
 * and which attributes a class may contain, by delegating to the service's
 * IServiceDirectorySchema. It also builds attribute display names from the service's
 * friendly-names cache. The constructor captures the schema, the cache and the union of directory
 * types across all managed domains; that union decides whether groupType and adm-AzureGroupType
 * get directory suffixes. Per-directory queries first map a DirectoryTypes value to a forest name.
 * CalculateHash folds the schema timestamp hash, the cache's last USN, a version constant and the
 * current culture name into one value.
 */
using System.Globalization;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Schema
{
    [ServiceRegistration(typeof(IDirectorySchemaOps))]
    public class DirectorySchemaOps : IDirectorySchemaOps
    {
        private readonly IServiceDirectorySchema schema;
        private readonly IAttributeFriendlyNamesCache friendlyNamesCache;
        /// <summary>
        /// Bitwise union of the DomainType of every managed domain, set once in the constructor; it
        /// stays None when there are no managed domains.
        /// </summary>
        private readonly DirectoryTypes allDirectoryTypes;

        // This is a hash calculation version used to invalidate client caches if the algorithm is changed.
        private const int version = 26;

        public DirectorySchemaOps(IAdaxesService service)
        {
            if (service is null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            this.friendlyNamesCache = service.GetAttributeFriendlyNamesCache();
            // The cast throws InvalidCastException if the service's schema object does not
            // implement IServiceDirectorySchema.
            this.schema = (IServiceDirectorySchema)service.Schema;
            this.allDirectoryTypes = DirectoryTypes.None;
            foreach (ManagedDomainInfo domain in service.ManagedDomains)
            {
                // Example: one on-premises domain and one Azure AD domain give OnPremise |
                // AzureAD, the only value that enables the suffixed display names in
                // GetAttributeDisplayName.
                this.allDirectoryTypes |= (DirectoryTypes)domain.DomainType;
            }
        }

        public IReadOnlyList<Syntax> GetSyntaxes()
        {
            return this.schema.Syntaxes;
        }

        public Syntax GetSyntax(SyntaxType syntaxType)
        {
            return this.schema.GetSyntax(syntaxType);
        }

        public Syntax GetAttributeSyntax(string name)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            // An unknown attribute gives the Unknown syntax instead of an exception.
            AttributeType? attribute = GetAttribute(name, suppressNotFoundException: true);
            return attribute == null
                ? GetSyntax(SyntaxType.Unknown)
                : attribute.Syntax;
        }

        /// <summary>
        /// With suppressNotFoundException set, the lookup uses TryGetAttributeType, which yields
        /// null for an unknown name; otherwise GetAttributeType decides what an unknown name
        /// produces.
        /// </summary>
        public AttributeType? GetAttribute(string name, bool suppressNotFoundException = false)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            return suppressNotFoundException
                ? this.schema.TryGetAttributeType(name)
                : this.schema.GetAttributeType(name);
        }

        /// <summary>
        /// Guid.Empty and any other id go straight to the schema with no argument check.
        /// </summary>
        public AttributeType? GetAttribute(Guid id, bool suppressNotFoundException = false)
        {
            return suppressNotFoundException
                ? this.schema.TryGetAttributeType(id)
                : this.schema.GetAttributeType(id);
        }

        public bool HasAttribute(string name)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            // Existence is tested with the non-throwing lookup, so an unknown name gives false.
            return this.schema.TryGetAttributeType(name) is not null;
        }

        public IReadOnlyList<AttributeType> GetAllAttributes()
        {
            return this.schema.AttributeTypes;
        }

        public AttributeDisplayName GetAttributeDisplayName(string name, GetAttributeDisplayNameOptions options = GetAttributeDisplayNameOptions.None)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            AttributeType? attributeType = this.schema.TryGetAttributeType(name);
            if (attributeType is null)
            {
                // An unknown name still yields a display name object carrying the raw name, so
                // callers get a result instead of a failure.
                return new UnknownAttributeDisplayName(name);
            }

            return GetAttributeDisplayName(attributeType, options);
        }

        public AttributeDisplayName GetAttributeDisplayName(AttributeType attributeType, GetAttributeDisplayNameOptions options = GetAttributeDisplayNameOptions.None)
        {
            ExceptionHelper.ThrowIfNull(attributeType, nameof(attributeType));
            // IgnoreFriendlyNames skips both the friendly-name cache and the directory-specific
            // suffixes.
            if ((options & GetAttributeDisplayNameOptions.IgnoreFriendlyNames) != 0)
            {
                return new KnownAttributeDisplayName(attributeType, null, null);
            }

            // Both the general friendly name and the per-type names come from the cache; the
            // suffix rules below only wrap them.
            string? friendlyName = this.friendlyNamesCache.GetFriendlyName(attributeType.Name, null);
            var typeSpecificFriendlyNames = this.friendlyNamesCache.GetTypeSpecificFriendlyNames(attributeType.Name);
            // Suffixes apply only when managed domains cover exactly on-premises and Azure AD;
            // with a single directory type, or None, both group-type attributes fall through to a
            // plain KnownAttributeDisplayName.
            if (this.allDirectoryTypes == (DirectoryTypes.OnPremise | DirectoryTypes.AzureAD))
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(attributeType.Name, "groupType"))
                {
                    // For groupType the selector maps DirectoryType.None to true, OnPremise to
                    // false and every other type to null; SuffixAttributeDisplayName decides how
                    // those answers govern the " (Active Directory)" suffix.
                    return new SuffixAttributeDisplayName(
                        attributeType,
                        friendlyName,
                        typeSpecificFriendlyNames,
                        " (Active Directory)",
                        type => type switch
                        {
                            DirectoryType.None => true,
                            DirectoryType.OnPremise => false,
                            _ => null
                        });
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(attributeType.Name, "adm-AzureGroupType"))
                {
                    // Mirror of the groupType case for the Azure group type: None maps to true,
                    // AzureAD to false and others to null, with the " (Entra ID)" suffix.
                    return new SuffixAttributeDisplayName(
                        attributeType,
                        friendlyName,
                        typeSpecificFriendlyNames,
                        " (Entra ID)",
                        type => type switch
                        {
                            DirectoryType.None => true,
                            DirectoryType.AzureAD => false,
                            _ => null
                        });
                }
            }

            return new KnownAttributeDisplayName(attributeType, friendlyName, typeSpecificFriendlyNames);
        }

        public ObjectClass? GetObjectClass(string? name, bool suppressNotFoundException)
        {
            // The parameter is nullable, but null and empty names are both rejected before the
            // lookup.
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            return suppressNotFoundException
                ? this.schema.TryGetObjectClass(name)
                : this.schema.GetObjectClass(name);
        }

        public ObjectClass? GetObjectClass(Guid id, bool suppressNotFoundException)
        {
            return suppressNotFoundException
                ? this.schema.TryGetObjectClass(id)
                : this.schema.GetObjectClass(id);
        }

        /// <summary>
        /// Returns all object classes of the directory.
        /// </summary>
        public IReadOnlyList<ObjectClass> GetAllObjectClasses()
        {
            return this.schema.ObjectClasses;
        }

        public IReadOnlyList<ObjectClass> GetObjectClassesWithAttribute(string attributeName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(attributeName, nameof(attributeName));
            // A null forest name is what ConvertToForestName returns for both directory types
            // together, so this query is not limited to one directory.
            return this.schema.GetQueries(null).CollectObjectClassesWithAttribute(attributeName);
        }

        public ISet<string> GetObjectClassAttributes(string name, QueryAttributeOptions options, DirectoryTypes directoryType)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            // Throws ArgumentOutOfRangeException unless directoryType is exactly OnPremise,
            // AzureAD or both.
            string? forestName = ConvertToForestName(directoryType);
            return this.schema.GetQueries(forestName).CollectAttributes(name, options);
        }

        public bool CanObjectClassContainAttribute(string objectClassName, string attributeName, QueryAttributeOptions options, DirectoryTypes directoryType)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectClassName, nameof(objectClassName));
            ExceptionHelper.ThrowIfNullOrEmpty(attributeName, nameof(attributeName));
            string? forestName = ConvertToForestName(directoryType);
            return this.schema.GetQueries(forestName).IsInAttributes(objectClassName, attributeName, options);
        }

        public long CalculateHash()
        {
            // Refreshing first makes LastUsnChanged current, so friendly-name edits show up in the
            // hash.
            this.friendlyNamesCache.EnsureCacheIsUpToDate();
            // The parts are combined by XOR, so a change in any one of the schema hash, the USN or
            // the version always alters the result. The int terms are widened to long. The culture
            // name is hashed case-insensitively, so en-US and en-us give the same value.
            return
                this.schema.ModifyTimestampHash ^
                this.friendlyNamesCache.LastUsnChanged ^
                version ^
                StringComparer.OrdinalIgnoreCase.GetHashCode(GetPreferredCulture().Name);
        }

        /// <summary>
        /// Gets the preferred culture for the client.
        /// </summary>
        private static CultureInfo GetPreferredCulture()
        {
            return CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// Maps the directory selection to the forest name passed to GetQueries: both types give
        /// null, AzureAD gives "AzureAD" and OnPremise gives "OnPremiseAD". None or any other
        /// combination throws; for example, DirectoryTypes.None raises ArgumentOutOfRangeException.
        /// </summary>
        private static string? ConvertToForestName(DirectoryTypes directoryType)
        {
            return directoryType switch
            {
                DirectoryTypes.OnPremise | DirectoryTypes.AzureAD => null,
                DirectoryTypes.AzureAD => "AzureAD",
                DirectoryTypes.OnPremise => "OnPremiseAD",
                _ => throw new ArgumentOutOfRangeException(nameof(directoryType)),
            };
        }
    }
}
