/*
 * Builds a directory searcher for a scope rooted at one base object, at one of four depths: the
 * object itself, its direct children, everything below it, or everything below it including
 * itself. GetBaseObject resolves the base object from the scope key on first use and re-reads it
 * through its DN on later calls. When IncludeNotSuitableParents is set, Build first collects
 * parent DNs from the session. BuildSearcherCore then ORs those DNs into the criteria so the
 * parents are returned whatever the filter says. A result modifier marks those entries in the
 * output.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Resources;

    using Adaxes.Directory.Criteria;
    using Directory.Search;
    using Directory.Search.Dto;

    using Ldap;

    using Models;
    using Models.Directory;
    using Utils.DI;

    using Utils;
    using Daldalio.Adaxes.Utils;

    using Common;
    using Common.Errors;
    using static Daldalio.Adaxes.Utils.CollectionExtensions;
    using ExceptionHelper = Daldalio.Adaxes.Utils.ExceptionHelper;

    /// <summary>
    /// Represents searcher builder for <see cref="ChildObjectsScopeDto"/>.
    /// </summary>
    [ServiceRegistration]
    public class ChildObjectsScopeSearcherBuilder : CriteriaAwareScopeDirectorySearcherBuilder<ChildObjectsScopeDto>
    {
        /// <summary>
        /// Object loaded by the first GetBaseObject call; null until then.
        /// </summary>
        private IDirectoryObject baseObject;
        /// <summary>
        /// Parent DNs that must appear in a one-level listing even though they fail the criteria;
        /// stays null unless Build filled it from the session.
        /// </summary>
        private string[] notSuitableParentDNs;


        /// <inheritdoc/>
        public ChildObjectsScopeSearcherBuilder(ChildObjectsScopeDto scope, ICreateDirectorySearcherContext context)
            : base(scope, context)
        {
        }

        /// <inheritdoc/>
        protected override bool ReturnDesiredObjectsFirst
        {
            get
            {
                // A single object or a flat child list turns the desired-first ordering off; the
                // deeper depths keep the base class behaviour.
                switch (Scope.Depth)
                {
                    case ChildObjectsScopeDepth.BaseObject:
                    case ChildObjectsScopeDepth.OneLevel:
                        return false;

                    default:
                        return base.ReturnDesiredObjectsFirst;
                }
            }
        }
        /// <inheritdoc/>
        protected override bool ReturnDomainDnsAtTop
        {
            get
            {
                // Only a Subtree search includes the base object itself, so only then can a domain
                // object be listed at the top.
                if (Scope.Depth != ChildObjectsScopeDepth.Subtree)
                {
                    return false;
                }

                var baseObject = GetBaseObject();
                // Example: a base DN whose leaf is a dc component gives true, while a base whose
                // leaf is an OU gives false.
                var dn = new DN(baseObject.GetObjectDN());

                // Return "domainDns at top" only when the leaf is the dc itself
                return StringComparer.OrdinalIgnoreCase.Equals("dc", dn.Leaf.Type);
            }
        }

        /// <inheritdoc/>
        public override IDirectorySearcher Build()
        {
            IDirectoryObject baseObject = GetBaseObject();

            // This runs before base.Build, and BuildSearcherCore reads the field filled here when
            // merging the extra parents into the criteria.
            if (Scope.IncludeNotSuitableParents)
            {
                if (Scope.Depth != ChildObjectsScopeDepth.OneLevel)
                {
                    // currently we support adding parents only to one-level view
                    throw new InvalidRequestException(String.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorPropertyValueIfAnotherTemplate,
                        nameof(ChildObjectsScopeDto.IncludeNotSuitableParents),
                        true,
                        nameof(ChildObjectsScopeDto.Depth),
                        ChildObjectsScopeDepth.OneLevel));
                }

                // The parent list comes from the session, so a request without one is rejected.
                if (this.Session == null)
                {
                    throw new InvalidRequestException(String.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorPropertyValueSessionTemplate,
                        nameof(ChildObjectsScopeDto.IncludeNotSuitableParents),
                        true));
                }

                var baseObjectDN = new DN(baseObject.GetObjectDN());

                this.notSuitableParentDNs = this.Session.GetNotSuitableParentsUnder(baseObjectDN);
            }

            IDirectorySearcher result = base.Build();

            // The modifier is attached only when at least one parent DN was found; with a null or
            // empty list, results pass through unchanged.
            if (!this.notSuitableParentDNs.IsNullOrEmpty())
            {
                result.AddResultModifier(new SearchResultModifier(this.notSuitableParentDNs));
            }

            return result;
        }

        /// <inheritdoc/>
        protected override IDirectorySearcher BuildSearcherCore(Adaxes.Directory.Criteria.Criteria criteriaUnsafe)
        {
            ExceptionHelper.ThrowIfNull(criteriaUnsafe, nameof(criteriaUnsafe));

            IDirectoryObject baseObject = GetBaseObject();
            string baseObjectDN = baseObject.GetObjectDN();

            // Apply dirtype and "domain dn" after getting search dn
            var criteria = ApplyAppSpecificCriteria(criteriaUnsafe, baseObjectDN);

            // OR-ing a DN match for the any-type entry "*" makes each listed parent come back even
            // if it fails the user's criteria.
            if (!this.notSuitableParentDNs.IsNullOrEmpty())
            {
                criteria = criteria.MergeWith(
                    Adaxes.Directory.Criteria.Criteria.CreateForDNs(this.notSuitableParentDNs, "*"),
                    LogicalOperator.Or);
            }

            IDirectorySearcher searcher;
            // For base object B: BaseObject searches B alone, OneLevel its direct children,
            // Descendants the whole tree below B without B, and Subtree the whole tree with B.
            switch (Scope.Depth)
            {
                case ChildObjectsScopeDepth.BaseObject:
                    searcher = baseObject.FindSelf();
                    searcher.Criteria = criteria;
                    break;

                case ChildObjectsScopeDepth.OneLevel:
                    searcher = baseObject.FindChildObject(false);
                    searcher.Criteria = criteria;
                    break;

                case ChildObjectsScopeDepth.Descendants:
                    // exclude the base object itself
                    searcher = baseObject.FindChildObject(true);
                    // The extra AND clause, distinguishedName not equal to B's DN, drops B from
                    // the subtree result; this clause is the only difference from Subtree.
                    searcher.Criteria = criteria.MergeWith(
                        new Adaxes.Directory.Criteria.Criteria().AddType("*", new SimpleCriteriaItem
                        {
                            Property = "distinguishedName",
                            Operator = "ne",
                            Values = { baseObjectDN },
                        }),
                        LogicalOperator.And);
                    break;

                case ChildObjectsScopeDepth.Subtree:
                    searcher = baseObject.FindChildObject(true);
                    searcher.Criteria = criteria;
                    break;

                // Any depth value outside the four handled ones is rejected with
                // ArgumentException.
                default:
                    throw new ArgumentException(Strings.ErrorScopeDepthIsInvalid);
            }

            return searcher;
        }

        /// <inheritdoc/>
        protected override IReadOnlyList<Common.ManagedDomainInfo> GetManageDomainsBelongToScope()
        {
            // Domains are offered only for depths whose result can contain the base object itself;
            // OneLevel and Descendants cannot.
            if (Scope.Depth != ChildObjectsScopeDepth.BaseObject && Scope.Depth != ChildObjectsScopeDepth.Subtree)
            {
                return Array.Empty<Common.ManagedDomainInfo>();
            }

            // A DN-only key lets the leaf type be checked without loading the object: a DN whose
            // leaf is not a dc component cannot be a domain, so the lookup is skipped.
            if (Scope.BaseObject is DNDirectoryObjectKey dnOnlyKey &&
                !StringComparer.OrdinalIgnoreCase.Equals(dnOnlyKey.GetDN().Leaf.RdnPart.Type, "dc"))
            {
                return Array.Empty<Common.ManagedDomainInfo>();
            }

            IDirectoryObject baseObject = GetBaseObject();
            // Even with a dc leaf, the object must be of class domainDns to count; the result then
            // holds exactly one domain.
            if (!StringComparer.OrdinalIgnoreCase.Equals(baseObject.Class, "domainDns"))
            {
                return Array.Empty<Common.ManagedDomainInfo>();
            }

            return new[] { this.Context.ManagedDomainsUtils.GetObjectDomain(baseObject.GetObjectDN()) };
        }

        #region Helper methods

        /// <summary>
        /// Returns <see cref="IDirectoryObject"/> representing requested base object.
        /// </summary>
        protected IDirectoryObject GetBaseObject()
        {
            // The first call loads the object from Scope.BaseObject and stores it; a null key
            // raises ArgumentException.
            if (baseObject == null)
            {
                if (this.Scope.BaseObject == null)
                {
                    throw new ArgumentException(Strings.ErrorBaseObjectNotSpecified);
                }

                baseObject = this.Context.DirectoryObjectProvider.GetObject(this.Scope.BaseObject);

                return baseObject;
            }

            // Use the DN to get accessible object.
            var baseObjectDN = baseObject.GetObjectDN();

            // Later calls do not return the stored instance; they re-read the object through its
            // DN with GetObjectFast.
            return this.Context.DirectoryObjectProvider.GetObjectFast(new DNDirectoryObjectKey(baseObjectDN));
        }
        #endregion

        /// <summary>
        /// Adds the virtual property admweb-virtualNotSuitable with value true to results whose DN
        /// is in the parent list, and returns other results untouched.
        /// </summary>
        private class SearchResultModifier : IDirectorySearchResultModifier
        {
            private readonly HashSet<string> additionalContainerDNs;

            public SearchResultModifier(string[] additionalContainerDNs)
            {
                // Membership tests use DN.StringComparer rather than plain ordinal string
                // equality.
                this.additionalContainerDNs = new HashSet<string>(additionalContainerDNs, DN.StringComparer);
            }

            public DirectoryObjectDto Modify(DirectoryObjectDto obj)
            {
                if (this.additionalContainerDNs.Contains(obj.DN))
                {
                    obj.Properties.Add("admweb-virtualNotSuitable", new[] { (object)true });
                }

                return obj;
            }
        }

    }
}
