/*
 * Base for builders that turn a scope DTO into one directory searcher, which may merge several
 * inner searches. A caller configures the builder through the chained setters for object name,
 * session and options, then calls Build. Build collects inner searchers and returns the only one
 * directly, or combines several through an aggregator obtained from the backend root DSE.
 * Subclasses supply BuildSearcherCore, and the base appends name-matching or desired-object
 * criteria to each searcher it gets, so results are split into groups. The setters must run before
 * Build, since AddInnerSearchers reads the stored fields.
 */
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    using Criteria = Daldalio.Adaxes.Directory.Criteria;
    /// <summary>
    /// T binds the builder to one scope DTO type, which subclasses read back through Scope.
    /// </summary>
    public abstract class ScopeDirectorySearcherBuilder<T> : IScopeDirectorySearcherBuilder
        where T : DirectorySearchScopeDto
    {
        private readonly T scope;
        private readonly ICreateDirectorySearcherContext context;
        /// <summary>
        /// These stay null or default until the matching setter is called; an unset or empty name
        /// means no name search is built.
        /// </summary>
        private string objectName;
        private IDirectorySearchSession session;
        private CreateSearcherOptions options;

        /// <summary>
        /// It is called once for each group, and AppendCriteria then changes the searcher it
        /// returns; a shared instance would collect the criteria of every group.
        /// </summary>
        protected abstract IDirectorySearcher BuildSearcherCore();

        protected ScopeDirectorySearcherBuilder(T scope, ICreateDirectorySearcherContext context)
        {
            this.scope = scope ?? throw new ArgumentNullException(nameof(scope));
            this.context = context ?? throw new ArgumentNullException(nameof(context));
        }

        #region IScopeDirectorySearcherBuilder implementation

        /// <summary>
        /// Each setter returns this so that calls can be chained before Build.
        /// </summary>
        public IScopeDirectorySearcherBuilder SetObjectName(string name)
        {
            this.objectName = name;
            return this;
        }

        public IScopeDirectorySearcherBuilder SetSession(IDirectorySearchSession value)
        {
            this.session = value;
            return this;
        }

        public IScopeDirectorySearcherBuilder SetOptions(CreateSearcherOptions value)
        {
            this.options = value;
            return this;
        }

        /// <summary>
        /// Duplicates are not tracked; the groups built below have non-overlapping criteria, so
        /// each object matches at most one inner searcher.
        /// </summary>
        public virtual IDirectorySearcher Build()
        {
            var innerSearchers = new List<IDirectorySearcher>();
            AddInnerSearchers(innerSearchers);

            return CreateAggregatedSearcher(innerSearchers, trackDuplicates: false);
        }

        #endregion

        protected T Scope => this.scope;

        protected ICreateDirectorySearcherContext Context => this.context;

        protected string ObjectName => this.objectName;

        protected IDirectorySearchSession Session => this.session;

        protected CreateSearcherOptions Options => this.options;

        /// <summary>
        /// A subclass returning false skips the desired-first split and gets one plain searcher.
        /// </summary>
        protected virtual bool ReturnDesiredObjectsFirst => true;

        protected virtual void AddInnerSearchers(IList<IDirectorySearcher> searchers)
        {
            if (searchers == null)
                throw new ArgumentNullException(nameof(searchers));

            // A non-empty name switches to name matching and returns before the desired-object
            // split, so options and ReturnDesiredObjectsFirst have no effect on name searches.
            if (!string.IsNullOrEmpty(this.objectName))
            {
                // For "smith" this is true and three searchers are built; for "sm*th" it is false,
                // so only the first and third are built and the anr condition is left out of the
                // third.
                bool appendLimited = !this.objectName.Contains('*', StringComparison.Ordinal);

                var criteria = new Criteria.Criteria();

                // 1. Full-wildcard search by name (using "name=searchName*")
                criteria.AddType("*", new SimpleCriteriaItem
                {
                    Property = "name",
                    Operator = "eq",
                    Values = { $"{this.objectName}*" }
                });

                // The first group takes objects of any type whose name starts with the text; for
                // "smith" the value is "smith*".
                var searcher = this.BuildSearcherCore();
                AppendCriteria(searcher, criteria);
                searchers.Add(searcher);

                if (appendLimited)
                {
                    // 2. Limited-wildcard search by name (using "name=searchName")
                    criteria = new Criteria.Criteria();

                    // The second group excludes the first group's matches and keeps objects that
                    // ambiguous name resolution finds for the exact text.
                    criteria.AddType("*", new CompoundCriteriaItem
                    {
                        LogicalOperator = LogicalOperator.And,
                        Items =
                        {
                            new SimpleCriteriaItem
                            {
                                Property = "name",
                                Operator = "ne",
                                Values = { $"{this.objectName}*" }
                            },
                            new SimpleCriteriaItem
                            {
                                Property = "anr",
                                Operator = "eq",
                                Values = { this.objectName }
                            }
                        }
                    });

                    searcher = this.BuildSearcherCore();
                    AppendCriteria(searcher, criteria);
                    searchers.Add(searcher);
                }

                // 3. Search by other attributes of the object
                searcher = this.BuildSearcherCore();

                // The third group matches the text anywhere, as "*smith*" for "smith", in any of
                // these attributes.
                string[] additionalSearchProperties =
                [
                    "name", "givenName", "sn", "displayName",
                    "sAMAccountName", "mail", "proxyAddresses",
                    "userPrincipalName", "msDS-AdditionalSamAccountName",
                    "msDS-PhoneticDisplayName", "msDS-PhoneticFirstName", "msDS-PhoneticLastName"
                ];

                criteria = new Criteria.Criteria();

                // The leading negations exclude what the earlier groups already match: the name
                // prefix always, and the anr match only when that group was built.
                var itemsGroup = new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.And,
                    Items =
                    {
                        new SimpleCriteriaItem
                        {
                            Property = "name",
                            Operator = "ne",
                            Values = { $"{this.objectName}*" }
                        }
                    }
                };

                if (appendLimited)
                {
                    itemsGroup.Add(new SimpleCriteriaItem
                    {
                        Property = "anr",
                        Operator = "ne",
                        Values = { this.objectName }
                    });
                }

                var orGroup = new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.Or
                };

                foreach (string propName in additionalSearchProperties)
                {
                    orGroup.Items.Add(new SimpleCriteriaItem
                    {
                        Property = propName,
                        Operator = "eq",
                        Values = { $"*{this.objectName}*" }
                    });
                }

                // In this group, groups can also match on a description that contains the text,
                // through the adm-SearchAttrObjectType condition.
                orGroup.Add(new CompoundCriteriaItem
                {
                    Items =
                    {
                        SimpleCriteriaItem.CreateEqual("adm-SearchAttrObjectType", "group"),
                        SimpleCriteriaItem.CreateEqual("description", $"*{this.objectName}*")
                    },
                    LogicalOperator = LogicalOperator.And
                });

                itemsGroup.Add(orGroup);

                criteria.AddType("*", itemsGroup);

                AppendCriteria(searcher, criteria);
                searchers.Add(searcher);

                return;
            }

            // Append searcher for searching desired object types (if such parameter isn't explicitly disabled
            // and searching for objects in general).

            if ((this.options & CreateSearcherOptions.SkipSortingDesiredObjects) == 0 && this.ReturnDesiredObjectsFirst)
            {
                // 1. Desired objects go first
                var searcher = this.BuildSearcherCore();

                // The desired criteria AND "ne" tests, and the inverted criteria OR the matching
                // "eq" tests with the nested flags swapped, giving their exact complement; no
                // object falls into both searchers.
                var criteria = CreateDesiredObjectCriteria(invert: false);
                AppendCriteria(searcher, criteria);

                searchers.Add(searcher);

                // 2. Other objects are then returned
                criteria = CreateDesiredObjectCriteria(invert: true);
                searcher = this.BuildSearcherCore();

                AppendCriteria(searcher, criteria);
                searchers.Add(searcher);

                return;
            }

            // Common case - just create the searcher and return all objects in the received order

            var commonSearcher = this.BuildSearcherCore();
            // When the split is skipped by option or by a subclass, a single searcher without
            // extra criteria is used, and Build returns it without aggregation.
            searchers.Add(commonSearcher);
        }

        /// <summary>
        /// With SkipAppRestrictions set, the input criteria come back unchanged; otherwise the
        /// context applies its restrictions, given the base object's DN.
        /// </summary>
        protected Criteria.Criteria ApplyAppSpecificCriteria(Criteria.Criteria criteria, string baseObjectDN)
        {
            if ((this.Options & CreateSearcherOptions.SkipAppRestrictions) != 0)
            {
                return criteria;
            }

            return this.context.ApplyAppSpecificRestrictions(criteria, baseObjectDN);
        }

        protected IDirectorySearcher CreateAggregatedSearcher(IList<IDirectorySearcher> searchers, bool trackDuplicates)
        {
            if (searchers == null)
                throw new ArgumentNullException(nameof(searchers));

            // A single searcher is returned as is, so the plain case adds no aggregator; the
            // desired split, with two searchers, always goes through one.
            if (searchers.Count == 1)
            {
                return searchers[0];
            }

            // Each searcher adds itself to the aggregator in list order, and the aggregator's
            // result searcher is what the caller receives.
            var aggregator = this.context.BackendRootDse.As<IAggregateDirectorySearch>()
                .CreateAggregator(trackDuplicates);

            foreach (var searcher in searchers)
            {
                searcher.AddToAggregator(aggregator);
            }

            return aggregator.GetResultSearcher();
        }

        protected static void AppendCriteria(IDirectorySearcher searcher, Criteria.Criteria criteria)
        {
            ExceptionHelper.ThrowIfNull(searcher, nameof(searcher));
            ExceptionHelper.ThrowIfNull(criteria, nameof(criteria));

            // Criteria already on the searcher are joined with the new ones by AND, so the added
            // conditions can only narrow its results.
            if (searcher.Criteria != null)
            {
                searcher.Criteria = searcher.Criteria.MergeWith(criteria, LogicalOperator.And);
            }
            else
            {
                searcher.Criteria = criteria;
            }
        }

        /// <summary>
        /// Builds separate items for groups and users and a catch-all item for other types, all
        /// with the same invert flag.
        /// </summary>
        private static Criteria.Criteria CreateDesiredObjectCriteria(bool invert)
        {
            var criteria = new Criteria.Criteria();

            criteria.AddType("group", CreateGroupDesiredItem(invert));
            criteria.AddType("user", CreateUserDesiredItem(invert));
            criteria.AddType("*", CreateOtherObjectTypesDesiredItem(invert));

            return criteria;
        }

        /// <summary>
        /// Without invert, a group is desired when every listed marker test fails and, in the
        /// nested OR, msexchbypassaudit is empty or msExchRecipientTypeDetails has a value; invert
        /// flips each test and swaps AND and OR.
        /// </summary>
        private static CompoundCriteriaItem CreateGroupDesiredItem(bool invert)
        {
            return new CompoundCriteriaItem
            {
                LogicalOperator = invert ? LogicalOperator.Or : LogicalOperator.And,
                Items =
                {
                    new SimpleCriteriaItem
                    {
                        Property = "sAMAccountType",
                        Operator = invert ? "eq" : "ne",
                        Values = { 0x20000000 }     // Domain-local security group
                    },
                    new SimpleCriteriaItem
                    {
                        Property = "adm-SearchAttrGroupType",
                        Operator = invert ? "eq" : "ne",
                        Values = { "system" }       // System group
                    },
                    new SimpleCriteriaItem
                    {
                        Property = "isCriticalSystemObject",
                        Operator = invert ? "eq" : "ne",
                        Values = { true }           // Critical system object
                    },
                    new SimpleCriteriaItem
                    {
                        Property = "showInAdvancedViewOnly",
                        Operator = invert ? "eq" : "ne",
                        Values = { true }           // Hidden in Classic UI
                    },
                    new SimpleCriteriaItem
                    {
                        Property = "cn",
                        Operator = invert ? "eq" : "ne",
                        Values = { "DnsUpdateProxy" }  // Microsoft DNS Update Proxy
                    },
                    new CompoundCriteriaItem
                    {
                        LogicalOperator = invert ? LogicalOperator.And : LogicalOperator.Or,
                        Items =
                        {
                            new SimpleCriteriaItem
                            {
                                Property = "msexchbypassaudit",     // Exchange Audit Log Search
                                Operator = "empty",
                                Values = { !invert }
                            },
                            new SimpleCriteriaItem
                            {
                                Property = "msExchRecipientTypeDetails", // 36319 Exchange Security Group
                                Operator = "empty",
                                Values = { invert }
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Without invert, a user is desired only when it is not a critical system object, is not
        /// hidden in advanced view and lacks this display type value; invert selects the rest.
        /// </summary>
        private static CompoundCriteriaItem CreateUserDesiredItem(bool invert)
        {
            return new CompoundCriteriaItem
            {
                LogicalOperator = invert ? LogicalOperator.Or : LogicalOperator.And,
                Items =
                {
                    new SimpleCriteriaItem
                    {
                        Property = "isCriticalSystemObject",
                        Operator = invert ? "eq" : "ne",
                        Values = { true }           // Critical system object
                    },
                    new SimpleCriteriaItem
                    {
                        Property = "showInAdvancedViewOnly",
                        Operator = invert ? "eq" : "ne",
                        Values = { true }           // Hidden in Classic UI
                    },
                    new SimpleCriteriaItem
                    {
                        Property = "msExchRecipientDisplayType",
                        Operator = invert ? "eq" : "ne",
                        Values = { 12 }             // Exchange Arbitration Mailbox
                    }
                }
            };
        }

        /// <summary>
        /// Objects of any other type are split only on the advanced-view flag.
        /// </summary>
        private static CompoundCriteriaItem CreateOtherObjectTypesDesiredItem(bool invert)
        {
            return new CompoundCriteriaItem
            {
                LogicalOperator = invert ? LogicalOperator.Or : LogicalOperator.And,
                Items =
                {
                    new SimpleCriteriaItem
                    {
                        Property = "showInAdvancedViewOnly",
                        Operator = invert ? "eq" : "ne",
                        Values = { true }           // Hidden in Classic UI
                    }
                }
            };
        }
    }
}
