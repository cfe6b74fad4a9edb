/*
 * Builds readable, localized descriptions of search criteria, as plain text or as XML markup that
 * can carry validation warnings. The formatter is initialized once with a service context. Each
 * public GetDescription call then builds a fresh FormatItemContext holding the options, schema,
 * localization, output buffer and markup formatter. It walks the criteria tree: a whole Criteria
 * is split per object type into bracketed sections, compound items join their children with a
 * localized AND/OR, and simple items go through a SimpleItemFormatter chosen by property name or
 * syntax. Each simple formatter yields a property/operator/values triple, which the shared base
 * class renders into the buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Directory.Criteria
{
    /// <summary>
    /// A COM-exposed formatter whose only shared state is the init data set by Init. Every
    /// description call works on its own FormatItemContext, so nothing is carried over between
    /// calls.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("104BAA21-9BAC-49A5-8963-5EAF61DB2D1B")]
    public sealed class CriteriaFormatter : IAdmCriteriaFormatter
    {
        /// <summary>
        /// Holds the init data. It is null until Init succeeds and is written at most once, through
        /// a compare-exchange. It is read only through the InitData property.
        /// </summary>
        private InitDataHolder initData;

        /// <summary>
        /// Must be called before any GetDescription overload. Otherwise InitData throws
        /// InvalidOperationException.
        /// </summary>
        public void Init(Interop.Adsi.PersistentObjects.IAdmServiceContext contextArg)
        {
            if (contextArg == null)
            {
                throw new ArgumentNullException("contextArg");
            }

            var holder = new InitDataHolder(contextArg);
            // The holder is stored only if the field is still null. A second Init, including one
            // racing on another thread, throws and leaves the first service context in place.
            if (Interlocked.CompareExchange(ref initData, holder, null) != null)
            {
                throw new InvalidOperationException(Strings.ErrorObjectIsAlreadyInitialized);
            }
        }

        /// <summary>
        /// Casts the interface arguments to the concrete types. A non-null argument of another
        /// implementing type raises InvalidCastException, while a null item passes the cast and is
        /// then rejected with ArgumentNullException.
        /// </summary>
        string IAdmCriteriaFormatter.GetDescription(Interop.Adsi.Criteria.IAdmCriteriaItem itemArg, string objectTypeArg, CriteriaFormattingOptions optionsArg, IAdmParameter[] parametersArg, Interop.Adsi.Criteria.IAdmCriteriaValidationParams validationParamsArg)
        {
            return GetDescription((CriteriaItem)itemArg, objectTypeArg, optionsArg, parametersArg, (CriteriaValidationParams)validationParamsArg);
        }

        /// <summary>
        /// Same casting rule as the item overload. A null validation-params argument stays null,
        /// which turns off validation warnings.
        /// </summary>
        string IAdmCriteriaFormatter.GetCriteriaDescription(Interop.Adsi.Criteria.IAdmCriteria criteriaArg, CriteriaFormattingOptions optionsArg, IAdmParameter[] parametersArg, Interop.Adsi.Criteria.IAdmCriteriaValidationParams validationParamsArg)
        {
            return GetDescription((Criteria)criteriaArg, optionsArg, parametersArg, (CriteriaValidationParams)validationParamsArg);
        }

        /// <summary>
        /// Using a compare-exchange of null with null reads the field atomically without ever
        /// changing it, because it only swaps null for null.
        /// </summary>
        private InitDataHolder InitData
        {
            get
            {
                var holder = Interlocked.CompareExchange(ref initData, null, null);
                if (holder == null)
                {
                    throw new InvalidOperationException(AdsiStrings.ErrorNotInitialized);
                }

                return holder;
            }
        }

        /// <summary>
        /// Convenience overload that formats one item with no criteria parameters.
        /// </summary>
        public string GetDescription(CriteriaItem item,
            string objectType,
            CriteriaFormattingOptions options,
            CriteriaValidationParams validationParams)
        {
            return GetDescription(item, objectType, options, null, validationParams);
        }

        /// <summary>
        /// Formats a single item as if it belonged to objectType. Unlike the whole-criteria
        /// overload, validationParams is passed through as given, so validation uses the caller's
        /// object directly.
        /// </summary>
        public string GetDescription(CriteriaItem item,
            string objectType,
            CriteriaFormattingOptions options,
            IAdmParameter[] parameters,
            CriteriaValidationParams validationParams)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var holder = this.InitData;

            // objectType here also decides how the criteria schema is initialized: a type starting
            // with "adm-" gets a type-specific schema. It is also used when looking up property
            // display names.
            var context = new FormatItemContext(
                objectType, validationParams, options, parameters, holder.ServiceContext);

            // Disposing the context disposes the markup formatter, so the result is read inside
            // the using block.
            using (context)
            {
                this.AppendDescription(item, context);

                // The XML document wrapper is added only when XmlFormat is set and
                // WithoutXmlDocument is clear. For example, XmlFormat alone returns a full
                // document, while XmlFormat together with WithoutXmlDocument returns the bare
                // markup fragment.
                return context.IsXmlFormat && (options & CriteriaFormattingOptions.WithoutXmlDocument) == 0
                    ? FormattedMessageXml.BuildDocument(context.Result.ToString())
                    : context.Result.ToString();
            }
        }

        /// <summary>
        /// Convenience overload for a whole criteria with no parameters.
        /// </summary>
        public string GetDescription(Criteria criteria,
            CriteriaFormattingOptions options,
            CriteriaValidationParams validationParams)
        {
            return GetDescription(criteria, options, null, validationParams);
        }

        /// <summary>
        /// Formats every object type section of a criteria in sorted order, each with its own
        /// compound item.
        /// </summary>
        public string GetDescription(Criteria criteria,
            CriteriaFormattingOptions options,
            IAdmParameter[] parameters,
            CriteriaValidationParams validationParams)
        {
            if (criteria == null)
            {
                throw new ArgumentNullException("criteria");
            }

            // A new params object is used that carries only ContextDomains. The loop below writes
            // ItemObjectType into it for every section, and this keeps the caller's instance
            // unchanged.
            CriteriaValidationParams itemValidationParams = null;

            if (validationParams != null)
            {
                itemValidationParams = new CriteriaValidationParams
                {
                    ContextDomains = validationParams.ContextDomains
                };
            }

            var holder = this.InitData;

            // A context object type is preset only when the criteria has exactly one concrete
            // type. With several types it starts null and is reassigned per section below. The
            // schema is still initialized just once, from this starting value.
            string objectType = null;
            if (criteria.ObjectTypes.Length == 1)
            {
                objectType = criteria.ObjectTypes[0];
                if (Criteria.IsAllTypesName(objectType))
                {
                    objectType = null;
                }
            }

            var context = new FormatItemContext(
                objectType, itemValidationParams, options, parameters, holder.ServiceContext);

            using (context)
            {
                // Sorting puts weighted types first (user, group, computer, contact, then two
                // "adm-" mailbox types). Unlisted types come next, ordered by display name, and
                // the all-types entry comes last.
                string[] objectTypes = criteria.ObjectTypes;
                // A criteria with no object types produces an empty result, or an empty XML
                // document in XML mode.
                if (objectTypes.Length != 0)
                {
                    var objectClassComparer = new ObjectClassComparer(context.ServiceContext.Schema);
                    Array.Sort(objectTypes, objectClassComparer);

                    // If we are formatting 'All object types' only, use special format
                    if (objectTypes.Length == 1 && Criteria.IsAllTypesName(objectTypes[0]))
                    {
                        // ItemObjectType is set before formatting so that validation judges
                        // properties against the type being described.
                        if (context.ValidationParams != null)
                        {
                            context.ValidationParams.ItemObjectType = objectTypes[0];
                        }

                        // When the criteria covers only the all-types entry, no "[Type - ...]"
                        // wrapper is written. An empty compound item here writes nothing, because
                        // the compound formatter's loop does not run.
                        this.AppendDescription(criteria[objectTypes[0]], context);
                    }
                    else
                    {
                        // Each section is rendered as "[TypeName - description]", with one space
                        // between sections. For example, user and group give "[User - ...] [Group
                        // - ...]".
                        for (int objectTypeIndex = 0; objectTypeIndex < objectTypes.Length; objectTypeIndex++)
                        {
                            string objectType1 = objectTypes[objectTypeIndex];

                            if (context.ValidationParams != null)
                            {
                                context.ValidationParams.ItemObjectType = objectType1;
                            }

                            string objectTypeDisplayName;
                            string assumption = null;
                            // When the all-types entry is mixed with concrete types, it is
                            // labelled "Other". The context type is cleared so property names are
                            // looked up under "*".
                            if (Criteria.IsAllTypesName(objectType1))
                            {
                                objectTypeDisplayName = context.LocalizationContext.GetString(InjectableResourceId.Other);
                                context.ObjectType = null;
                            }
                            else
                            {
                                // For a concrete type, the display name comes from the criteria
                                // schema. An "unknown type" warning is attached only when
                                // validation is on and the schema reports the type as unknown.
                                CriteriaObjectType type = context.CriteriaSchema.GetObjectType(objectType1);
                                // The object type is switched per section. Property display names
                                // are resolved per type through GetObjectType, so one property may
                                // read differently in different sections.
                                context.ObjectType = objectType1;
                                objectTypeDisplayName = type.DisplayName;
                                if (context.ValidationParams != null && type.IsUnknown)
                                {
                                    assumption = context.LocalizationContext.GetString(
                                        InjectableResourceId.TheObjectTypeIsUnknown);
                                }
                            }

                            context.Result.Append("[");
                            // In XML mode the formatter can attach the assumption text to the type
                            // name as a warning. A null assumption means no warning.
                            context.Result.Append(context.Formatter.EncloseObjectType(objectTypeDisplayName, assumption));
                            context.Result.Append(" - ");

                            CompoundCriteriaItem item = criteria[objectType1];

                            // A section with no conditions reads as "Any" instead of an empty
                            // description.
                            if (item.Items.Count == 0)
                            {
                                context.Result.Append(context.LocalizationContext.GetString(InjectableResourceId.Any));
                            }
                            else
                            {
                                this.AppendDescription(item, context);
                            }

                            context.Result.Append("]");

                            // Adds a separator after every section except the last, so the text
                            // never ends with a trailing space.
                            if (objectTypeIndex < objectTypes.Length - 1)
                            {
                                context.Result.Append(" ");
                            }
                        }
                    }
                }

                // Same rule as the single-item overload for wrapping the result in an XML
                // document.
                return context.IsXmlFormat && (options & CriteriaFormattingOptions.WithoutXmlDocument) == 0
                    ? FormattedMessageXml.BuildDocument(context.Result.ToString())
                    : context.Result.ToString();
            }
        }

        /// <summary>
        /// Dispatches on the runtime type of the item. An item matching none of the three kinds,
        /// including null, renders as the generic "not available" text instead of throwing.
        /// </summary>
        private void AppendDescription(CriteriaItem itemArg, FormatItemContext context)
        {
            var simpleItem = itemArg as SimpleCriteriaItem;
            if (simpleItem != null)
            {
                AppendDescription(simpleItem, context);
                return;
            }

            var compoundItem = itemArg as CompoundCriteriaItem;
            if (compoundItem != null)
            {
                this.AppendDescription(compoundItem, context);
                return;
            }

            var advanctedItem = itemArg as AdvancedCriteriaItem;
            if (advanctedItem != null)
            {
                AppendDescription(advanctedItem, context);
                return;
            }

            context.Result.Append(Strings.NotAvailable);
        }

        /// <summary>
        /// The formatter is created anew for every simple item. None of them keep state between
        /// items apart from constructor arguments.
        /// </summary>
        private static void AppendDescription(SimpleCriteriaItem item, FormatItemContext context)
        {
            var formatter = GetItemFormatter(item, context);
            formatter.Format(item, context);
        }

        /// <summary>
        /// Checks come in a fixed order. First an empty property name, then the reserved
        /// "adm-SearchAttr..." names (compared ignoring case), then the property's syntax from the
        /// criteria schema. A property the schema does not know falls back to an Unknown-syntax
        /// default.
        /// </summary>
        private static SimpleItemFormatter GetItemFormatter(SimpleCriteriaItem item, FormatItemContext context)
        {
            if (string.IsNullOrEmpty(item.Property))
            {
                // A condition with no property gets the "not available" text as its property name,
                // in place of a schema lookup.
                return new DefaultSimpleItemFormatter(Syntax.Unknown, InjectableResourceId.NotAvailable);
            }

            var comparer = StringComparer.OrdinalIgnoreCase;

            if (comparer.Equals(item.Property, "adm-SearchAttrAccountDisabled"))
            {
                return new AccountStatusFormatter();
            }

            if (comparer.Equals(item.Property, "adm-SearchAttrMailboxType"))
            {
                return CreateMailboxTypeSimpleItemFormatter();
            }

            if (comparer.Equals(item.Property, "adm-SearchAttrComputerType"))
            {
                return CreateComputerTypeSimpleItemFormatter();
            }

            if (comparer.Equals(item.Property, "adm-SearchAttrObjectType"))
            {
                return new ObjectTypeFormatter();
            }

            if (comparer.Equals(item.Property, "adm-SearchAttrGroupType"))
            {
                return CreateGroupTypeSimpleItemFormatter();
            }

            if (comparer.Equals(item.Property, "adm-SearchAttrMembershipType"))
            {
                return CreateMembershipTypeSimpleItemFormatter();
            }

            if (comparer.Equals(item.Property, "adm-SearchAttrDirectoryType"))
            {
                return CreateDirectoryTypeSimpleItemFormatter();
            }

            // handle special syntax types.
            var property = context.CriteriaSchema.GetProperty(item.Property);
            // The exact syntax is tested before the base syntax. Timestamp and AccountExpires
            // properties therefore get their own formatters even if their base syntax would match
            // a case in the second switch.
            if (property != null)
            {
                switch (property.Syntax)
                {
                    case SyntaxType.Timestamp:
                        return new DateTimeItemFormatter();

                    case SyntaxType.AccountExpires:
                        return new AccountExpiresItemFormatter();
                }

                switch (property.Syntax.GetBaseSyntax())
                {
                    case SyntaxType.DateTime:
                        // whenCreated and whenChanged get fixed localized names ("Created",
                        // "Modified") and phrasing suited to creation and change dates.
                        if (StringComparer.OrdinalIgnoreCase.Equals("whenCreated", property.Name))
                        {
                            return new WhenCreatedChangedItemFormatter(InjectableResourceId.Created);
                        }

                        if (StringComparer.OrdinalIgnoreCase.Equals("whenChanged", property.Name))
                        {
                            return new WhenCreatedChangedItemFormatter(InjectableResourceId.Modified);
                        }

                        return new DateTimeItemFormatter();

                    // Only multi-valued DN properties get the include/not-include wording. A
                    // single-valued DN leaves the switch and uses the default formatter with the
                    // DN syntax.
                    case SyntaxType.DN:
                        if (property.MultiValued)
                        {
                            return new MultiValuedDNPropertyItemFormatter();
                        }

                        break;
                }

                // Any other known property is formatted by the generic formatter, using the
                // directory schema's syntax object for its values.
                return new DefaultSimpleItemFormatter(context.ServiceContext.Schema.GetSyntax(property.Syntax));
            }

            return new DefaultSimpleItemFormatter(Syntax.Unknown);
        }

        /// <summary>
        /// Maps group-type filter values to localized names, ignoring case. No fixed property name
        /// is passed, so the label comes from the schema.
        /// </summary>
        private static SimpleItemFormatter CreateGroupTypeSimpleItemFormatter()
        {
            var displayNames = new Dictionary<string, InjectableResourceId>(StringComparer.OrdinalIgnoreCase)
            {
                { "security", InjectableResourceId.Security }
                , { "distribution", InjectableResourceId.Distribution }
                , { "microsoft 365", InjectableResourceId.Microsoft365 }
                , { "system", InjectableResourceId.System }
                , { "local security", InjectableResourceId.LocalSecurity }
                , { "local distribution", InjectableResourceId.LocalDistribution }
                , { "global security", InjectableResourceId.GlobalSecurity }
                , { "global distribution", InjectableResourceId.GlobalDistribution }
                , { "universal security", InjectableResourceId.UniversalSecurity }
                , { "universal distribution", InjectableResourceId.UniversalDistribution }
                , { "local", InjectableResourceId.Local }
                , { "global", InjectableResourceId.Global }
                , { "universal", InjectableResourceId.Universal }
                , { "mail-enabled", InjectableResourceId.MailEnabled }
                , { "mail-enabled security", InjectableResourceId.MailEnabledSecurity }
                , { "mail-enabled distribution", InjectableResourceId.MailEnabledDistribution }
            };

            return new EnumItemFormatter(displayNames);
        }

        /// <summary>
        /// Maps membership-type filter values to localized names. Values not in the map are shown
        /// as stored.
        /// </summary>
        private static SimpleItemFormatter CreateMembershipTypeSimpleItemFormatter()
        {
            var displayNames = new Dictionary<string, InjectableResourceId>(StringComparer.OrdinalIgnoreCase)
            {
                { "assigned", InjectableResourceId.Assigned }
                , { "rule-based", InjectableResourceId.RuleBased }
            };

            return new EnumItemFormatter(displayNames);
        }

        /// <summary>
        /// Mailbox-type values are labelled with the fixed "mailbox type" resource, whatever the
        /// schema's display name.
        /// </summary>
        private static SimpleItemFormatter CreateMailboxTypeSimpleItemFormatter()
        {
            var displayNames = new Dictionary<string, InjectableResourceId>(StringComparer.OrdinalIgnoreCase)
            {
                { "any", InjectableResourceId.Any }
                , { "none", InjectableResourceId.None }
                , { "user", InjectableResourceId.RecipientTypeUserMailbox }
                , { "shared", InjectableResourceId.RecipientTypeSharedMailbox }
                , { "remote user", InjectableResourceId.RecipientTypeRemoteUserMailbox }
                , { "remote shared", InjectableResourceId.RecipientTypeRemoteSharedMailbox }
                , { "local user", InjectableResourceId.LocalUserMailbox }
                , { "local shared", InjectableResourceId.LocalSharedMailbox }
                , { "remote", InjectableResourceId.Remote }
                , { "local", InjectableResourceId.Local }
            };

            return new EnumItemFormatter(displayNames, InjectableResourceId.MailboxType);
        }

        /// <summary>
        /// Computer-type values are labelled with the fixed "computer type" resource. Keys such as
        /// "dc" and "rodc" map to the full localized role names.
        /// </summary>
        private static SimpleItemFormatter CreateComputerTypeSimpleItemFormatter()
        {
            var displayNames = new Dictionary<string, InjectableResourceId>(StringComparer.OrdinalIgnoreCase)
            {
                { "server", InjectableResourceId.Server }
                , { "workstation", InjectableResourceId.Workstation }
                , { "dc", InjectableResourceId.DomainController }
                , { "rodc", InjectableResourceId.ReadOnlyDomainController }
            };

            return new EnumItemFormatter(displayNames, InjectableResourceId.ComputerType);
        }

        /// <summary>
        /// Maps directory-type values to localized names. The property label comes from the schema.
        /// </summary>
        private static SimpleItemFormatter CreateDirectoryTypeSimpleItemFormatter()
        {
            var displayNames = new Dictionary<string, InjectableResourceId>(StringComparer.OrdinalIgnoreCase)
            {
                { "on-premises", InjectableResourceId.OnPremisesAD }
                , { "azure", InjectableResourceId.AzureAD }
            };

            return new EnumItemFormatter(displayNames);
        }

        /// <summary>
        /// A compound item with one child is rendered as that child alone, with no operator and no
        /// parentheses. With zero children nothing is written.
        /// </summary>
        private void AppendDescription(CompoundCriteriaItem item, FormatItemContext context)
        {
            if (item.Items.Count == 1)
            {
                this.AppendDescription(item.Items[0], context);
                return;
            }

            // Children are joined by the upper-cased localized operator, and only compound
            // children are parenthesized. For example, And over [A, Or[B, C]] gives "A AND (B OR
            // C)".
            for (int itemIndex = 0; itemIndex < item.Items.Count; itemIndex++)
            {
                if (itemIndex != 0)
                {
                    string op = FormatOperator(item.LogicalOperator, context);
                    // Upper-casing uses the localization culture, so the operator's casing follows
                    // that language's rules.
                    op = op.ToUpper(context.LocalizationContext.CultureInfo);

                    context.Result.Append(" ");
                    context.Result.Append(context.Formatter.EncloseLogicalOperator(op));
                    context.Result.Append(" ");
                }

                var isCompound = item.Items[itemIndex] is CompoundCriteriaItem;

                if (isCompound)
                {
                    context.Result.Append("(");
                }

                this.AppendDescription(item.Items[itemIndex], context);

                if (isCompound)
                {
                    context.Result.Append(")");
                }
            }
        }

        /// <summary>
        /// An LDAP-filter item is shown as "LDAP filter: &lt;filter&gt;", with the raw filter text.
        /// Validation runs only in XML mode with validation params, and only the first warning is
        /// attached, to the label.
        /// </summary>
        private static void AppendDescription(AdvancedCriteriaItem item, FormatItemContext context)
        {
            string errorMessage = null;

            if (context.ValidationParams != null && context.IsXmlFormat)
            {
                var validationResults = context.CriteriaSchema.Validate(item, context.ValidationParams);
                if (validationResults.Count > 0)
                {
                    errorMessage = validationResults[0].Warning;
                }
            }

            context.Result.Append(
                context.Formatter.EnclosePropertyName(
                    context.LocalizationContext.GetString(InjectableResourceId.LdapFilter),
                    errorMessage
                )
            );

            context.Result.Append(": ");
            context.Result.Append(context.Formatter.EnclosePropertyValue(item.LdapFilter));
        }

        /// <summary>
        /// Any operator value other than And is worded as Or.
        /// </summary>
        private static string FormatOperator(LogicalOperator op, FormatItemContext context)
        {
            return op == LogicalOperator.And
                    ? context.LocalizationContext.GetString(InjectableResourceId.And)
                    : context.LocalizationContext.GetString(InjectableResourceId.Or);
        }

        /// <summary>
        /// Wraps the service context so that Init can publish it with one atomic reference swap.
        /// </summary>
        private sealed class InitDataHolder
        {
            public Interop.Adsi.PersistentObjects.IAdmServiceContext ServiceContext { get; private set; }

            public InitDataHolder(Interop.Adsi.PersistentObjects.IAdmServiceContext serviceContext)
            {
                this.ServiceContext = serviceContext;
            }
        }

        /// <summary>
        /// Per-call formatting state shared by every formatter during one GetDescription call. Only
        /// ObjectType changes after construction, as the whole-criteria loop moves from section to
        /// section.
        /// </summary>
        private sealed class FormatItemContext: IDisposable
        {
            private string objectType;
            private readonly CriteriaValidationParams validationParams;
            private readonly CriteriaFormattingOptions options;
            private readonly IAdmServiceContext serviceContext;
            private readonly OperationNameFormatter formatter;
            private readonly LocalizationContext localizationContext;
            private readonly CriteriaSchema criteriaSchema;
            private readonly StringBuilder result;

            public FormatItemContext(
                string objectType
                , CriteriaValidationParams validationParams
                , CriteriaFormattingOptions options
                , IAdmParameter[] parameters
                , IAdmServiceContext serviceContext)
            {
                this.objectType = objectType;
                this.validationParams = validationParams;
                // options must be assigned before the formatter is created, because IsXmlFormat
                // reads this field.
                this.options = options;
                this.serviceContext = serviceContext;
                // The markup formatter chosen here depends on the XML flag. This object owns it
                // and disposes it in Dispose.
                this.formatter = OperationNameFormatter.Create(this.IsXmlFormat);
                // The current localization context is captured once. All strings and
                // culture-dependent casing in the call use it, even if it changes later.
                this.localizationContext = LocalizationContext.Current;
                this.criteriaSchema = new CriteriaSchema();
                // Type-specific schema initialization happens only for object types starting with
                // "adm-". A change to ObjectType later does not re-initialize the schema.
                if (!string.IsNullOrEmpty(this.objectType) && this.objectType.StartsWith("adm-", StringComparison.OrdinalIgnoreCase))
                {
                    this.criteriaSchema.InitForObjectType(this.serviceContext, this.objectType);
                }
                else
                {
                    this.criteriaSchema.Init(this.serviceContext);
                }

                if (parameters != null)
                {
                    // Criteria parameters are handed to the schema only when the caller supplied
                    // some.
                    this.criteriaSchema.SetParameters(parameters);
                }

                this.result = new StringBuilder();
            }

            public void Dispose()
            {
                this.formatter.Dispose();
            }

            public string ObjectType
            {
                get { return this.objectType; }
                set { this.objectType = value; }
            }

            public IAdmServiceContext ServiceContext
            {
                get { return this.serviceContext; }
            }

            public OperationNameFormatter Formatter
            {
                get { return this.formatter; }
            }

            public LocalizationContext LocalizationContext
            {
                get { return this.localizationContext; }
            }

            public CriteriaSchema CriteriaSchema
            {
                get { return this.criteriaSchema; }
            }

            public StringBuilder Result
            {
                get { return this.result; }
            }

            public bool IsXmlFormat
            {
                get
                {
                    // XmlFormat is tested as a bit flag, so it combines with WithoutXmlDocument
                    // and ValueReferencesAllowed.
                    return (this.options & CriteriaFormattingOptions.XmlFormat) != 0;
                }
            }

            public bool AreValueReferencesAllowed
            {
                get
                {
                    // When this flag is clear, strings holding value references are treated as
                    // ordinary values, both for formatting and when values are read from items.
                    return (this.options & CriteriaFormattingOptions.ValueReferencesAllowed) != 0;
                }
            }

            public CriteriaValidationParams ValidationParams
            {
                get { return this.validationParams; }
            }
        }

        /// <summary>
        /// Base for simple-condition formatters. Subclasses only produce a FormattedSimpleItemInfo,
        /// and Format turns it into "property operator values" text with the optional warnings.
        /// </summary>
        private abstract class SimpleItemFormatter
        {
            protected static readonly StringComparer OperatorComparer = StringComparer.OrdinalIgnoreCase;

            public void Format(SimpleCriteriaItem item, FormatItemContext context)
            {
                string propertyAssumption = null;
                string opAssumption = null;
                Dictionary<int, string> valueAssumptions = null;

                // Validation runs only when XML output and validation params are both present,
                // because plain text has no way to show warnings. If several property or operator
                // warnings appear, the last one wins.
                if (context.IsXmlFormat && context.ValidationParams != null)
                {
                    var errors = context.CriteriaSchema.Validate(item, context.ValidationParams);
                    foreach (var error in errors)
                    {
                        if (error.Source == CriteriaItemErrorSource.Property)
                        {
                            propertyAssumption = error.Warning;
                        }
                        else if (error.Source == CriteriaItemErrorSource.Operator)
                        {
                            opAssumption = error.Warning;
                        }
                        else if (error.Source == CriteriaItemErrorSource.Value)
                        {
                            // A value warning is attached only when it names a value index. For a
                            // repeated index the first warning is kept and later ones are dropped.
                            if (error.SourceValueIndex != null)
                            {
                                if (valueAssumptions == null)
                                {
                                    valueAssumptions = new Dictionary<int, string>();
                                }

                                if (!valueAssumptions.ContainsKey((int)error.SourceValueIndex))
                                {
                                    valueAssumptions.Add((int)error.SourceValueIndex, error.Warning);
                                }
                            }
                        }
                    }
                }

                // Formatting runs after validation. Warning positions are matched to the formatted
                // values by index, which assumes the subclass keeps the item's value order.
                var info = this.GetFormattedInfo(item, context);

                context.Result.Append(context.Formatter.EnclosePropertyName(info.Property, propertyAssumption));

                // An empty operator is left out with its leading space. This lets formatters write
                // phrases such as "Created today".
                if (!string.IsNullOrEmpty(info.Operator))
                {
                    context.Result.Append(" ");
                    context.Result.Append(context.Formatter.EncloseRelation(info.Operator, opAssumption));
                }

                if (info.Values.Count > 0)
                {
                    context.Result.Append(" ");

                    // Values are joined with commas, except that the last pair is joined by the
                    // localized value operator in the case it was given. For example, [a, b, c]
                    // with Or gives "a, b or c", and two values give "a or b".
                    for (int valueIndex = 0; valueIndex < info.Values.Count; valueIndex++)
                    {
                        if (valueIndex != 0)
                        {
                            if (valueIndex < info.Values.Count - 1)
                            {
                                context.Result.Append(", ");
                            }
                            else
                            {
                                string op = CriteriaFormatter.FormatOperator(item.ValueLogicalOperator, context);
                                context.Result.Append(" ");
                                context.Result.Append(context.Formatter.EncloseValueOperator(op));
                                context.Result.Append(" ");
                            }
                        }

                        string valueAssumption = null;
                        if (valueAssumptions != null)
                        {
                            valueAssumptions.TryGetValue(valueIndex, out valueAssumption);
                        }

                        context.Result.Append(context.Formatter.EnclosePropertyValue(info.Values[valueIndex],
                            valueAssumption));
                    }
                }
            }

            protected abstract FormattedSimpleItemInfo GetFormattedInfo(SimpleCriteriaItem item,
                FormatItemContext context);

            /// <summary>
            /// The display name is looked up for the current section's type, or for "*" when there
            /// is none. The raw property name is used if the schema lacks the property or returns
            /// no name.
            /// </summary>
            protected static string GetPropertyDisplayName(SimpleCriteriaItem item, FormatItemContext context)
            {
                string objectType = GetObjectType(context);

                var criteriaProperty = context.CriteriaSchema.GetProperty(item.Property);
                return criteriaProperty?.GetDisplayName(objectType) ?? item.Property;
            }

            /// <summary>
            /// Turns a value into display text. Null becomes the "Null" resource, and allowed
            /// value-reference strings stay as they are. Binary or Image byte arrays become hex
            /// text, and anything else uses the syntax. A conversion exception becomes "not
            /// available", so one bad value does not abort the description.
            /// </summary>
            protected virtual string FormatValue(object value, Syntax syntax, FormatItemContext context)
            {
                if (value == null)
                {
                    return context.LocalizationContext.GetString(InjectableResourceId.Null);
                }

                if (IsStringWithValueRefs(value, context, out var stringValue))
                {
                    return stringValue;
                }

                var bytes = value as byte[];
                if (bytes != null)
                {
                    if (syntax.Type == SyntaxType.Binary ||
                        syntax.Type == SyntaxType.Image)
                    {
                        return Transform.ToFormattedHexString(bytes, 16);
                    }
                }

                try
                {
                    return syntax.ToDisplayString(value, context.LocalizationContext);
                }
                catch (Exception)
                {
                    return context.LocalizationContext.GetString(InjectableResourceId.NotAvailable);
                }
            }
          
            /// <summary>
            /// Lower-cased so the word fits inside a phrase such as "is today".
            /// </summary>
            protected static string GetToday(FormatItemContext context)
            {
                return context.LocalizationContext.GetString(InjectableResourceId.Today).ToLower(context.LocalizationContext.CultureInfo);
            }

            protected static string GetTomorrow(FormatItemContext context)
            {
                return context.LocalizationContext.GetString(InjectableResourceId.Tomorrow).ToLower(context.LocalizationContext.CultureInfo);
            }

            protected static string GetYesterday(FormatItemContext context)
            {
                return context.LocalizationContext.GetString(InjectableResourceId.Yesterday).ToLower(context.LocalizationContext.CultureInfo);
            }

            /// <summary>
            /// Reads the item's single value and formats it as a day count. By default the "one
            /// day" and "N days" resources are used.
            /// </summary>
            protected static string FormatDays(SimpleCriteriaItem item, FormatItemContext context,
                InjectableResourceId singleStrId = InjectableResourceId.OneDay, InjectableResourceId pluralStrId = InjectableResourceId.DaysTemplate)
            {
                return FormatDays(GetSingleValue<object>(item, context), context
                    , context.LocalizationContext.GetString(singleStrId), context.LocalizationContext.GetString(pluralStrId));
            }

            protected static string FormatDays(object daysCount, FormatItemContext context,
                InjectableResourceId singleStrId = InjectableResourceId.OneDay, InjectableResourceId pluralStrId = InjectableResourceId.DaysTemplate)
            {
                return FormatDays(daysCount, context
                    , context.LocalizationContext.GetString(singleStrId), context.LocalizationContext.GetString(pluralStrId));
            }

            /// <summary>
            /// Picks the wording for a day count. An allowed value-reference string goes into the
            /// plural template, and the integer 1 gives the single form. Any other integer,
            /// including 0 or a negative one, goes into the plural template: for example 5 gives
            /// the template with 5. A non-integer value gives the template with "not available".
            /// </summary>
            protected static string FormatDays(object daysCount, FormatItemContext context
                , string singleStr, string pluralStr)
            {
                string stringValue;
                if (IsStringWithValueRefs(daysCount, context, out stringValue))
                {
                    return string.Format(context.LocalizationContext.CultureInfo,
                        pluralStr,
                        stringValue);
                }

                if (daysCount is System.Int32)
                {
                    int count = (int)daysCount;

                    if (count == 1)
                    {
                        return singleStr;
                    }

                    return string.Format(context.LocalizationContext.CultureInfo,
                        pluralStr, count);
                }

                return string.Format(context.LocalizationContext.CultureInfo,
                    pluralStr, context.LocalizationContext.GetString(InjectableResourceId.NotAvailable));
            }

            protected static string FormatDate(SimpleCriteriaItem item, FormatItemContext context)
            {
                return FormatDate(GetSingleValue<object>(item, context), context);
            }

            /// <summary>
            /// A DateTime is shown as a date, while a long or large integer is read as a timestamp.
            /// Value-reference strings pass through and anything else gives "not available".
            /// </summary>
            private static string FormatDate(object value, FormatItemContext context)
            {
                string stringValue;
                if (IsStringWithValueRefs(value, context, out stringValue))
                {
                    return stringValue;
                }

                if (value is DateTime)
                {
                    return Syntax.Date.ToDisplayString(value, context.LocalizationContext);
                }

                if (value is long || value is IADsLargeInteger)
                {
                    return Syntax.Timestamp.ToDisplayString(value, context.LocalizationContext);
                }

                return context.LocalizationContext.GetString(InjectableResourceId.NotAvailable);
            }

            /// <summary>
            /// The value references flag is forwarded so reading the value follows the same options
            /// as formatting it.
            /// </summary>
            protected static T GetSingleValue<T>(SimpleCriteriaItem item, FormatItemContext context)
            {
                return item.GetSingleValue<T>(context.ServiceContext, context.AreValueReferencesAllowed);
            }

            /// <summary>
            /// "*" stands for "no specific type" when property display names are looked up.
            /// </summary>
            private static string GetObjectType(FormatItemContext context)
            {
                return context.ObjectType ?? "*";
            }

            /// <summary>
            /// Returns true only when references are allowed and the value is a string that
            /// contains them. In every other case the out value is null.
            /// </summary>
            private static bool IsStringWithValueRefs(object value, FormatItemContext context, out string stringValue)
            {
                if (context.AreValueReferencesAllowed)
                {
                    var valueStr = value as string;
                    if (valueStr != null && ValueReferenceExpression.ContainsValueReferences(valueStr))
                    {
                        stringValue = valueStr;
                        return true;
                    }
                }

                stringValue = null;
                return false;
            }
        }

        /// <summary>
        /// Generic formatter that shows property, mapped operator and each value through the given
        /// syntax. A fixed resource id, when supplied, replaces the schema's property name.
        /// </summary>
        private class DefaultSimpleItemFormatter : SimpleItemFormatter
        {
            private readonly Syntax syntax;
            private readonly InjectableResourceId? propertyDisplayNameId;

            public DefaultSimpleItemFormatter(Syntax syntax,
                InjectableResourceId? propertyDisplayNameId = null)
            {
                this.syntax = syntax;
                this.propertyDisplayNameId = propertyDisplayNameId;
            }

            protected override FormattedSimpleItemInfo GetFormattedInfo(SimpleCriteriaItem item, FormatItemContext context)
            {
                return this.GetFormattedInfoCore(item, context);
            }

            /// <summary>
            /// Exposed internally so the specialized formatters can reuse the generic result and
            /// then replace its operator.
            /// </summary>
            internal FormattedSimpleItemInfo GetFormattedInfoCore(SimpleCriteriaItem item, FormatItemContext context)
            {
                var info = new FormattedSimpleItemInfo();

                if (this.propertyDisplayNameId != null)
                {
                    info.Property = context.LocalizationContext.GetString((InjectableResourceId)this.propertyDisplayNameId);
                }
                else
                {
                    info.Property = GetPropertyDisplayName(item, context);
                }

                // The "empty" operator carries a boolean and no listed values: true reads as "is
                // empty" and false as "is not empty". Any other value gives a "not available"
                // operator.
                if (OperatorComparer.Equals(item.Operator, "empty"))
                {
                    bool? value = GetSingleValue<bool?>(item, context);
                    if (value != null)
                    {
                        info.Operator = ((bool)value) ?
                            context.LocalizationContext.GetString(InjectableResourceId.IsEmpty) :
                            context.LocalizationContext.GetString(InjectableResourceId.NotEmpty);
                    }
                    else
                    {
                        info.Operator = context.LocalizationContext.GetString(InjectableResourceId.NotAvailable);
                    }
                }
                else
                {
                    info.Operator = GetOperatorDisplayName(item, context);

                    // GetValuesSafe is used for value lists, and each value goes through
                    // FormatValue, which subclasses such as ObjectTypeFormatter override.
                    foreach (var value in item.GetValuesSafe(context.ServiceContext, context.AreValueReferencesAllowed))
                    {
                        info.Values.Add(FormatValue(value, this.syntax, context));
                    }
                }

                return info;
            }

            /// <summary>
            /// An empty operator gives "not available". An operator missing from the table is shown
            /// by its raw name rather than hidden.
            /// </summary>
            private static string GetOperatorDisplayName(SimpleCriteriaItem item, FormatItemContext context)
            {
                if (string.IsNullOrEmpty(item.Operator))
                {
                    return context.LocalizationContext.GetString(InjectableResourceId.NotAvailable);
                }

                InjectableResourceId displayNameId;
                if (operatorDisplayNames.TryGetValue(item.Operator, out displayNameId))
                {
                    return context.LocalizationContext.GetString(displayNameId);
                }

                return item.Operator;
            }

            /// <summary>
            /// Operator names are matched ignoring case, so "EQ" and "eq" both read as "is".
            /// </summary>
            private static readonly Dictionary<string, InjectableResourceId> operatorDisplayNames
                = new Dictionary<string, InjectableResourceId>(OperatorComparer)
            {
                { "eq", InjectableResourceId.Is }
                , { "ne", InjectableResourceId.IsNot }
                , { "startsWith", InjectableResourceId.StartWith }
                , { "notStartsWith", InjectableResourceId.NotStartWith }
                , { "endsWith", InjectableResourceId.EndWith }
                , { "notEndsWith", InjectableResourceId.NotEndWith }
                , { "contains", InjectableResourceId.Contain }
                , { "notContains", InjectableResourceId.NotContain }
                , { "le", InjectableResourceId.LessOrEqual }
                , { "lt", InjectableResourceId.Less }
                , { "ge", InjectableResourceId.GreaterOrEqual }
                , { "gt", InjectableResourceId.Greater }
            };
        }

        /// <summary>
        /// Multi-valued DN conditions reuse the generic result. eq reads as "includes" and ne as
        /// "does not include", while other operators keep the generic wording.
        /// </summary>
        private class MultiValuedDNPropertyItemFormatter : SimpleItemFormatter
        {
            protected override FormattedSimpleItemInfo GetFormattedInfo(SimpleCriteriaItem item,
                FormatItemContext context)
            {
                var formatter = new DefaultSimpleItemFormatter(context.ServiceContext.Schema.GetSyntax(SyntaxType.DN));

                var info = formatter.GetFormattedInfoCore(item, context);

                if (CriteriaOperators.Comparer.Equals(item.Operator, "eq"))
                {
                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.Include);
                }
                else if (CriteriaOperators.Comparer.Equals(item.Operator, "ne"))
                {
                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.NotInclude);
                }

                return info;
            }
        }

        /// <summary>
        /// Describes account expiration in "Account ..." phrases. The operator checks run in order,
        /// and the first match returns. Unmatched operators go to the generic formatter with the
        /// AccountExpires syntax.
        /// </summary>
        private class AccountExpiresItemFormatter : SimpleItemFormatter
        {
            protected override FormattedSimpleItemInfo GetFormattedInfo(SimpleCriteriaItem item,
                FormatItemContext context)
            {
                var info = new FormattedSimpleItemInfo();

                // An eq or ne against the never/unspecified markers is shown as "Account never
                // expires" or "Account expires", with no values listed.
                var isNever = GetIsNeverValue(item, context);
                if (isNever != null)
                {
                    if (isNever.Value)
                    {
                        info.Property = context.LocalizationContext.GetString(InjectableResourceId.Account);
                        info.Operator = context.LocalizationContext.GetString(
                            InjectableResourceId.NeverExpires);
                    }
                    else
                    {
                        info.Property = context.LocalizationContext.GetString(InjectableResourceId.Account);
                        info.Operator = context.LocalizationContext.GetString(
                            InjectableResourceId.Expires);
                    }

                    return info;
                }

                // "expired" is special-cased only for a boolean value. Any other value leaves this
                // block, matches none of the later operator checks, and ends in the generic
                // fallback, which is why Property set here is not returned.
                if (OperatorComparer.Equals(item.Operator, "expired"))
                {
                    object value = GetSingleValue<object>(item, context);

                    info.Property = context.LocalizationContext.GetString(InjectableResourceId.Account);

                    if (value is bool)
                    {
                        bool isAlreadyExired = (bool)value;

                        if (isAlreadyExired)
                        {
                            info.Operator = context.LocalizationContext.GetString(
                                InjectableResourceId.IsAlreadyExpired);
                        }
                        else
                        {
                            info.Operator = context.LocalizationContext.GetString(
                                InjectableResourceId.HasNotExpired);
                        }

                        return info;
                    }
                }

                if (OperatorComparer.Equals(item.Operator, "willOccurInMoreThan"))
                {
                    info.Property = context.LocalizationContext.GetString(InjectableResourceId.Account);

                    info.Operator = context.LocalizationContext.GetString(
                        InjectableResourceId.WillExpireInMoreThan);

                    info.Values.Add(FormatDays(item, context));

                    return info;
                }

                // willOccurIn gives special wording for a day count of 0 ("expires today") and 1
                // ("will expire tomorrow"). Every other value, including non-integers, reads "will
                // expire in N days".
                if (OperatorComparer.Equals(item.Operator, "willOccurIn"))
                {
                    info.Property = context.LocalizationContext.GetString(InjectableResourceId.Account);

                    object daysCount = GetSingleValue<object>(item, context);
                    if (daysCount is int)
                    {
                        int days = (int)daysCount;

                        if (days == 0)
                        {
                            info.Operator = context.LocalizationContext.GetString(InjectableResourceId.Expires);
                            info.Values.Add(GetToday(context));
                            return info;
                        }
                        else if (days == 1)
                        {
                            info.Operator = context.LocalizationContext.GetString(InjectableResourceId.WillExpire);
                            info.Values.Add(GetTomorrow(context));
                            return info;
                        }
                    }

                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.WillExpireIn);
                    info.Values.Add(FormatDays(daysCount, context));
                    return info;
                }

                if (OperatorComparer.Equals(item.Operator, "willOccurInLessThan"))
                {
                    info.Property = context.LocalizationContext.GetString(InjectableResourceId.Account);

                    info.Operator = context.LocalizationContext.GetString(
                        InjectableResourceId.WillExpireInLessThan);

                    info.Values.Add(FormatDays(item, context));

                    return info;
                }

                if (OperatorComparer.Equals(item.Operator, "occurredLessThan"))
                {
                    info.Property = context.LocalizationContext.GetString(InjectableResourceId.Account);

                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.ExpiredLessThen);

                    // The "ago" resources are used so the count reads as days in the past.
                    string daysAgoStr = FormatDays(item, context, InjectableResourceId.DayAgo, InjectableResourceId.DaysAgo);

                    info.Values.Add(daysAgoStr);

                    return info;
                }

                // occurredAgo with 0 reads "expires today". Otherwise the single form is replaced
                // with "yesterday", so 1 gives "expired yesterday" and 4 gives the "days ago"
                // template filled with 4.
                if (OperatorComparer.Equals(item.Operator, "occurredAgo"))
                {
                    info.Property = context.LocalizationContext.GetString(InjectableResourceId.Account);

                    object daysCount = GetSingleValue<object>(item, context);

                    if (daysCount is int)
                    {
                        int days = (int)daysCount;

                        if (days == 0)
                        {
                            info.Operator = context.LocalizationContext.GetString(InjectableResourceId.Expires);
                            info.Values.Add(GetToday(context));
                            return info;
                        }
                    }

                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.Expired);
                    info.Values.Add(FormatDays(daysCount, context, GetYesterday(context),
                        context.LocalizationContext.GetString(InjectableResourceId.DaysAgo)));
                    return info;
                }

                if (OperatorComparer.Equals(item.Operator, "occurredMoreThan"))
                {
                    info.Property = context.LocalizationContext.GetString(InjectableResourceId.Account);

                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.ExpiredMoreThan);

                    info.Values.Add(FormatDays(item, context, InjectableResourceId.DayAgo, InjectableResourceId.DaysAgo));

                    return info;
                }

                // Strict and inclusive comparisons share the same wording, so lt and le both read
                // "expires before <date>".
                if (OperatorComparer.Equals(item.Operator, "lt")
                    || OperatorComparer.Equals(item.Operator, "le"))
                {
                    info.Property = context.LocalizationContext.GetString(InjectableResourceId.Account);

                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.ExpiresBefore);

                    info.Values.Add(FormatDate(item, context));

                    return info;
                }

                if (OperatorComparer.Equals(item.Operator, "gt")
                    || OperatorComparer.Equals(item.Operator, "ge"))
                {
                    info.Property = context.LocalizationContext.GetString(InjectableResourceId.Account);

                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.ExpiresAfter);

                    info.Values.Add(FormatDate(item, context));

                    return info;
                }

                // Unmatched operators fall back to generic formatting with the AccountExpires
                // syntax.
                var defaultFormatter = new DefaultSimpleItemFormatter(Syntax.AccountExpires);

                return defaultFormatter.GetFormattedInfoCore(item, context);
            }

            /// <summary>
            /// Returns true for eq and false for ne, but only when the values are never/unspecified
            /// markers. A single value must be such a large integer. Two values must both be such
            /// large integers joined by And. Every other shape returns null. For example, ne with
            /// [never, unspecified] joined by And gives false, which reads "Account expires".
            /// </summary>
            private static bool? GetIsNeverValue(SimpleCriteriaItem item, FormatItemContext context)
            {
                bool isNever;
                if (OperatorComparer.Equals(item.Operator, "eq"))
                {
                    isNever = true;
                }
                else if (OperatorComparer.Equals(item.Operator, "ne"))
                {
                    isNever = false;
                }
                else
                {
                    return null;
                }

                var values = item.GetValuesSafe(context.ServiceContext, context.AreValueReferencesAllowed);

                // A single value that is not a large integer skips this block. Since the length is
                // not 2, it ends in the final null.
                if (values.Length == 1)
                {
                    var valueR1 = values[0] as IADsLargeInteger;
                    if (valueR1 != null)
                    {
                        if (AdsLargeInteger.IsUnspecified(valueR1) || AdsLargeInteger.IsNever(valueR1))
                        {
                            return isNever;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }

                if (values.Length == 2)
                {
                    var valueR1 = values[0] as IADsLargeInteger;
                    if (valueR1 == null)
                    {
                        return null;
                    }

                    var valueR2 = values[1] as IADsLargeInteger;
                    if (valueR2 == null)
                    {
                        return null;
                    }

                    if (item.ValueLogicalOperator != LogicalOperator.And)
                    {
                        return null;
                    }

                    if (!AdsLargeInteger.IsUnspecified(valueR1) && !AdsLargeInteger.IsNever(valueR1))
                    {
                        return null;
                    }

                    if (!AdsLargeInteger.IsUnspecified(valueR2) && !AdsLargeInteger.IsNever(valueR2))
                    {
                        return null;
                    }

                    return isNever;
                }

                return null;
            }
        }

        /// <summary>
        /// Special phrasing for creation and change dates, with a fixed property name. Operators it
        /// does not handle go to the DateTime formatter, which builds its own result from scratch.
        /// </summary>
        private class WhenCreatedChangedItemFormatter : DateTimeItemFormatter
        {
            private InjectableResourceId propNameId;

            public WhenCreatedChangedItemFormatter(InjectableResourceId propNameId)
            {
                this.propNameId = propNameId;
            }

            protected override FormattedSimpleItemInfo GetFormattedInfo(SimpleCriteriaItem item,
                FormatItemContext context)
            {
                var info = new FormattedSimpleItemInfo();

                info.Property = context.LocalizationContext.GetString(this.propNameId);

                // occurredLessThan reads as "less than N days ago" after the fixed property name.
                if (OperatorComparer.Equals(item.Operator, "occurredLessThan"))
                {
                    info.Operator = context.LocalizationContext.GetString(
                        InjectableResourceId.LessThanAgo);

                    string daysAgoStr = FormatDays(item, context, InjectableResourceId.DayAgo, InjectableResourceId.DaysAgo);

                    info.Values.Add(daysAgoStr);

                    return info;
                }

                // occurredAgo sets no operator, so the text reads "Created today", "Created
                // yesterday" or the "N days ago" template. Format leaves out the empty operator.
                if (OperatorComparer.Equals(item.Operator, "occurredAgo"))
                {
                    object daysCount = GetSingleValue<object>(item, context);

                    if (daysCount is int)
                    {
                        int days = (int)daysCount;

                        if (days == 0)
                        {
                            info.Values.Add(GetToday(context));
                            return info;
                        }
                    }

                    info.Values.Add(FormatDays(daysCount, context, GetYesterday(context),
                        context.LocalizationContext.GetString(InjectableResourceId.DaysAgo)));
                    return info;
                }

                if (OperatorComparer.Equals(item.Operator, "occurredMoreThan"))
                {
                    info.Operator = context.LocalizationContext.GetString(
                        InjectableResourceId.MoreThanAgo);

                    info.Values.Add(FormatDays(item, context, InjectableResourceId.DayAgo, InjectableResourceId.DaysAgo));

                    return info;
                }

                if (OperatorComparer.Equals(item.Operator, "lt")
                    || OperatorComparer.Equals(item.Operator, "le"))
                {
                    info.Operator = context.LocalizationContext.GetString(
                        InjectableResourceId.Before);

                    info.Values.Add(FormatDate(item, context));

                    return info;
                }

                if (OperatorComparer.Equals(item.Operator, "gt")
                    || OperatorComparer.Equals(item.Operator, "ge"))
                {
                    info.Operator = context.LocalizationContext.GetString(
                        InjectableResourceId.After);

                    info.Values.Add(FormatDate(item, context));

                    return info;
                }

                // eq and ne read as "on <date>" and "not on <date>". The DateTime formatter has no
                // such wording.
                if (OperatorComparer.Equals(item.Operator, "eq"))
                {
                    info.Operator = context.LocalizationContext.GetString(
                        InjectableResourceId.On);

                    info.Values.Add(FormatDate(item, context));

                    return info;
                }

                if (OperatorComparer.Equals(item.Operator, "ne"))
                {
                    info.Operator = context.LocalizationContext.GetString(
                        InjectableResourceId.NotOn);

                    info.Values.Add(FormatDate(item, context));

                    return info;
                }

                // The base result uses the schema display name instead of the fixed name. It
                // covers the future-date operators and the never/unspecified eq cases.
                return base.GetFormattedInfo(item, context);
            }

        }

        /// <summary>
        /// Phrases date conditions as "is before", "is in N days", "was N days ago" and similar.
        /// Operators without such wording go to the generic formatter with the attribute's syntax.
        /// </summary>
        private class DateTimeItemFormatter : SimpleItemFormatter
        {
            protected override FormattedSimpleItemInfo GetFormattedInfo(SimpleCriteriaItem item,
                FormatItemContext context)
            {
                var info = new FormattedSimpleItemInfo();

                info.Property = GetPropertyDisplayName(item, context);

                // eq gets special wording only for the never or unspecified markers. Any other eq
                // value matches none of the checks below and ends in the generic fallback.
                if (OperatorComparer.Equals(item.Operator, "eq"))
                {
                    var value = GetSingleValue<IADsLargeInteger>(item, context);
                    if (value != null)
                    {
                        if (AdsLargeInteger.IsNever(value))
                        {
                            info.Operator = context.LocalizationContext.GetString(InjectableResourceId.Is);
                            info.Values.Add(context.LocalizationContext.GetString(InjectableResourceId.Never));
                            return info;
                        }

                        if (AdsLargeInteger.IsUnspecified(value))
                        {
                            info.Operator = context.LocalizationContext.GetString(InjectableResourceId.Is);
                            info.Values.Add(context.LocalizationContext.GetString(InjectableResourceId.Unspecified));
                            return info;
                        }
                    }
                }

                if (OperatorComparer.Equals(item.Operator, "willOccurInMoreThan"))
                {
                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.IsInMoreThan);

                    info.Values.Add(FormatDays(item, context));

                    return info;
                }

                // willOccurIn with 0 reads "is today" and with 1 "is tomorrow". Any other value
                // reads "is in N days".
                if (OperatorComparer.Equals(item.Operator, "willOccurIn"))
                {
                    object daysCount = GetSingleValue<object>(item, context);

                    if (daysCount is int)
                    {
                        int days = (int)daysCount;

                        if (days == 0)
                        {
                            info.Operator = context.LocalizationContext.GetString(InjectableResourceId.Is);
                            info.Values.Add(GetToday(context));
                            return info;
                        }
                        else if (days == 1)
                        {
                            info.Operator = context.LocalizationContext.GetString(InjectableResourceId.Is);
                            info.Values.Add(GetTomorrow(context));
                            return info;
                        }
                    }

                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.IsIn);
                    info.Values.Add(FormatDays(daysCount, context));
                    return info;
                }

                if (OperatorComparer.Equals(item.Operator, "willOccurInLessThan"))
                {
                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.IsInLessThan);

                    info.Values.Add(FormatDays(item, context));

                    return info;
                }

                if (OperatorComparer.Equals(item.Operator, "occurredLessThan"))
                {
                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.WasLessThanAgo);

                    string daysAgoStr = FormatDays(item, context, InjectableResourceId.DayAgo, InjectableResourceId.DaysAgo);

                    info.Values.Add(daysAgoStr);

                    return info;
                }

                // occurredAgo with 0 reads "is today". With 1 it reads "was yesterday", because
                // the single form is replaced. Larger counts use the "days ago" template.
                if (OperatorComparer.Equals(item.Operator, "occurredAgo"))
                {
                    object daysCount = GetSingleValue<object>(item, context);

                    if (daysCount is int)
                    {
                        int days = (int)daysCount;

                        if (days == 0)
                        {
                            info.Operator = context.LocalizationContext.GetString(InjectableResourceId.Is);
                            info.Values.Add(GetToday(context));
                            return info;
                        }
                    }

                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.WasAgo);
                    info.Values.Add(FormatDays(daysCount, context, GetYesterday(context),
                        context.LocalizationContext.GetString(InjectableResourceId.DaysAgo)));
                    return info;
                }

                if (OperatorComparer.Equals(item.Operator, "occurredMoreThan"))
                {
                    info.Operator = context.LocalizationContext.GetString(
                        InjectableResourceId.WasMoreThanAgo);

                    info.Values.Add(FormatDays(item, context, InjectableResourceId.DayAgo, InjectableResourceId.DaysAgo));

                    return info;
                }

                // lt and le, and likewise gt and ge, are worded the same, so the boundary date's
                // inclusion is not shown.
                if (OperatorComparer.Equals(item.Operator, "lt")
                    || OperatorComparer.Equals(item.Operator, "le"))
                {
                    info.Operator = context.LocalizationContext.GetString(
                        InjectableResourceId.IsBefore);

                    info.Values.Add(FormatDate(item, context));

                    return info;
                }

                if (OperatorComparer.Equals(item.Operator, "gt")
                    || OperatorComparer.Equals(item.Operator, "ge"))
                {
                    info.Operator = context.LocalizationContext.GetString(
                        InjectableResourceId.IsAfter);

                    info.Values.Add(FormatDate(item, context));

                    return info;
                }

                // This fallback takes its syntax from the directory schema's attribute definition,
                // not from the criteria schema used in GetItemFormatter.
                var defaultFormatter = new DefaultSimpleItemFormatter(
                    context.ServiceContext.Schema.GetAttributeSyntax(item.Property));

                return defaultFormatter.GetFormattedInfoCore(item, context);
            }
        }

        /// <summary>
        /// Words the disabled flag as "Account is Disabled/Enabled". With ne the boolean is
        /// inverted first, so ne true reads "Account is Enabled". A null value or any other
        /// operator gets generic boolean formatting under the "account disabled" name.
        /// </summary>
        private class AccountStatusFormatter : SimpleItemFormatter
        {
            protected override FormattedSimpleItemInfo GetFormattedInfo(SimpleCriteriaItem item, FormatItemContext context)
            {
                if (CriteriaOperators.Comparer.Equals(item.Operator, "eq")
                    || CriteriaOperators.Comparer.Equals(item.Operator, "ne"))
                {
                    var value = GetSingleValue<bool?>(item, context);
                    if (value != null)
                    {
                        if (CriteriaOperators.Comparer.Equals(item.Operator, "ne"))
                        {
                            value = !value;
                        }

                        return new FormattedSimpleItemInfo
                        {
                            Property = context.LocalizationContext.GetString(InjectableResourceId.Account)
                            , Operator = context.LocalizationContext.GetString(InjectableResourceId.Is)
                            , Values = { (bool)value ? context.LocalizationContext.GetString(InjectableResourceId.Disabled) : context.LocalizationContext.GetString(InjectableResourceId.Enabled) }
                        };
                    }
                }

                var defaultFormatter = new DefaultSimpleItemFormatter(Syntax.Boolean, InjectableResourceId.AccountDisabled);

                return defaultFormatter.GetFormattedInfoCore(item, context);
            }
        }

        /// <summary>
        /// For eq and ne, maps stored values to localized names through the dictionary it was
        /// given. Other operators get generic string formatting, keeping the same fixed property
        /// name.
        /// </summary>
        private class EnumItemFormatter : SimpleItemFormatter
        {
            private Dictionary<string, InjectableResourceId> displayNames;
            private readonly InjectableResourceId? propertyDisplayNameId;

            public EnumItemFormatter(Dictionary<string, InjectableResourceId> displayNames,
                InjectableResourceId? propertyDisplayNameId = null)
            {
                this.displayNames = displayNames;
                this.propertyDisplayNameId = propertyDisplayNameId;
            }

            protected override FormattedSimpleItemInfo GetFormattedInfo(SimpleCriteriaItem item,
                FormatItemContext context)
            {
                var info = new FormattedSimpleItemInfo();

                info.Property = this.propertyDisplayNameId != null
                    ? context.LocalizationContext.GetString((InjectableResourceId)this.propertyDisplayNameId)
                    : GetPropertyDisplayName(item, context)
                    ;

                if (CriteriaOperators.Comparer.Equals(item.Operator, "eq"))
                {
                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.Is);
                    AddValues(item, context, info.Values);
                }
                else if (CriteriaOperators.Comparer.Equals(item.Operator, "ne"))
                {
                    info.Operator = context.LocalizationContext.GetString(InjectableResourceId.IsNot);
                    AddValues(item, context, info.Values);
                }
                else
                {
                    var defaultFormatter =
                        new DefaultSimpleItemFormatter(Syntax.String, this.propertyDisplayNameId);

                    return defaultFormatter.GetFormattedInfoCore(item, context);
                }

                return info;
            }

            /// <summary>
            /// String values are looked up ignoring case, and a string with no matching key is
            /// shown as stored. A non-string value gives "not available", so the output keeps one
            /// entry per input value.
            /// </summary>
            private void AddValues(SimpleCriteriaItem item, FormatItemContext context, List<string> container)
            {
                foreach (var value in item.GetValuesSafe(context.ServiceContext,
                    context.AreValueReferencesAllowed))
                {
                    var valueStr = value as string;
                    if (valueStr != null)
                    {
                        InjectableResourceId displayNameId;
                        if (this.displayNames.TryGetValue(valueStr, out displayNameId))
                        {
                            container.Add(
                                context.LocalizationContext.GetString(displayNameId));
                        }
                        else
                        {
                            container.Add(valueStr);
                        }
                    }
                    else
                    {
                        container.Add(context.LocalizationContext.GetString(InjectableResourceId.NotAvailable));
                    }
                }
            }
        }

        /// <summary>
        /// The generic formatter is used, but each formatted value is replaced by the object type's
        /// display name from the criteria schema.
        /// </summary>
        private class ObjectTypeFormatter : DefaultSimpleItemFormatter
        {
            public ObjectTypeFormatter()
                : base(Syntax.String)
            {

            }

            protected override string FormatValue(object value, Syntax syntax, FormatItemContext context)
            {
                // The base conversion runs first, so allowed value-reference strings and syntax
                // handling apply before the type lookup.
                var stringValue = base.FormatValue(value, syntax, context);

                return context.CriteriaSchema.GetObjectType(stringValue).DisplayName;
            }
        }

        /// <summary>
        /// Output of a simple formatter. Values starts as an empty list so formatters can add to
        /// it, or set it in an object initializer, without creating it first.
        /// </summary>
        private class FormattedSimpleItemInfo
        {
            public string Property;
            public string Operator;
            public List<string> Values = new List<string>();
        }

        /// <summary>
        /// Orders object type names for display. The higher weight comes first, and ties are broken
        /// by culture-aware comparison of schema display names.
        /// </summary>
        private class ObjectClassComparer : IComparer<string>
        {
            private IDirectorySchema schema;

            /// <summary>
            /// Fixed ranking for common types, matched ignoring case. Unlisted types weigh 0 and
            /// the all-types name weighs -1, so it sorts after everything else.
            /// </summary>
            private static Dictionary<string, int> objectTypeWights
                = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
                {
                    { "user", 50 }
                    , { "group", 40 }
                    , { "computer", 30 }
                    , { "contact", 20 }
                    , { "adm-RoomMailbox", 10 }
                    , { "adm-EquipmentMailbox", 9 }
                };

            public ObjectClassComparer(IDirectorySchema schema)
            {
                this.schema = schema;
            }

            public int Compare(string x, string y)
            {
                int xw = GetTypeWeight(x);
                int yw = GetTypeWeight(y);
                // The weights lie between -1 and 50, so subtracting cannot overflow. For user (50)
                // against group (40) the result is 40 - 50 = -10, which puts user first.
                if (xw != yw)
                {
                    // higher weight means less index
                    return yw - xw;
                }

                // A class missing from the schema gives null, and the raw name is compared in
                // place of a display name.
                ObjectClass xClass = schema.TryGetObjectClass(x);
                ObjectClass yClass = schema.TryGetObjectClass(y);

                string xname = xClass?.DisplayName ?? x;
                string yname = yClass?.DisplayName ?? y;
                // The thread's current culture is used here, not the localization context's
                // culture used for the rest of the text.
                return StringComparer.CurrentCulture.Compare(xname, yname);
            }

            private static int GetTypeWeight(string objectType)
            {
                int weight;

                if (objectTypeWights.TryGetValue(objectType, out weight))
                {
                    return weight;
                }

                if (string.IsNullOrEmpty(objectType)
                    || StringComparer.OrdinalIgnoreCase.Equals(objectType, "*"))
                {
                    return -1;
                }

                return 0;
            }
        }
    }
}
