/*
 * Recognizes whole, fixed LDAP filters and replaces each one with a predefined Criteria. The
 * filters cover mail-enabled recipients, contacts, users, distribution lists, hidden recipients
 * and remote mailboxes. They also cover two critical-system exclusions and the (objectObject=*)
 * match-all filter. Each filter string is parsed once into a tree and wrapped in a GlobalPattern
 * with a factory method. No value reference is declared, and permutations are marked unsupported.
 * Detection runs through PatternDetector with a PreCheck that accepts every node. Each factory
 * builds a fresh Criteria whenever a pattern produces one.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
    internal class GlobalPatternDetector
    {
        /// <summary>
        /// Built during type initialization, so every filter string is parsed there. An exception
        /// from LdapFilterParser.Parse would surface as a TypeInitializationException on the first
        /// use of this class.
        /// </summary>
        static readonly List<Pattern> patterns = CreatePatterns();

        /// <summary>
        /// Every call shares the static pattern list but gets its own PatternDetector.
        /// </summary>
        public static Criteria DetectDirectly(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context) =>
            new PatternDetector(patterns, PreCheck).DetectDirectly(treeNode, context);

        /// <summary>
        /// Returns true for every node and context, so it never rules out any node.
        /// </summary>
        private static bool PreCheck(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
        {
           return true;
        }

        /// <summary>
        /// Each block pairs one literal filter with one factory. The match is against the filter as
        /// written, with doesNotSupportPermutations set to true and isContainsValueReference set to
        /// false for all nine patterns.
        /// </summary>
        private static List<Pattern> CreatePatterns()
        {
            var patterns = new List<Pattern>();

            // The three OR branches correspond to the user, contact and group entries that
            // CreateMailEnabledRecipientsCriteria produces.
            const string selectMailEnabledRecipientsFilter = "(&(mailNickname=*)(|(&(targetAddress=*)(!(msExchRecipientTypeDetails=*))(!(objectCategory=publicFolder)))(msExchRecipientTypeDetails=128)(objectCategory=group)))";
            var criteriaPattern = new GlobalPattern(
                new PatternInfo(
                    patternRoot: LdapFilterParser.Parse(selectMailEnabledRecipientsFilter),
                    isContainsValueReference: false,
                    doesNotSupportPermutations: true,
                    TombstoneAllowability.Everywhere),
                CreateMailEnabledRecipientsCriteria);
            patterns.Add(criteriaPattern);


            // The matched filter names objectClass=contact, so the resulting criteria only carry a
            // contact entry.
            const string selectMailEnabledContactsFilter = "(&(objectClass=contact)(mailNickname=*)(targetAddress=*))";
            criteriaPattern = new GlobalPattern(
                new PatternInfo(
                    patternRoot: LdapFilterParser.Parse(selectMailEnabledContactsFilter),
                    isContainsValueReference: false,
                    doesNotSupportPermutations: true,
                    TombstoneAllowability.Everywhere),
                CreateMailEnabledContactsCriteria);
            patterns.Add(criteriaPattern);

            // msExchHideFromAddressLists=TRUE (in the AB)
            const string selectForHiddenFromAddressRecipientsFilter = "(&(msExchHideFromAddressLists=TRUE)(!(objectClass=publicFolder)))";
            criteriaPattern = new GlobalPattern(
                new PatternInfo(
                    patternRoot: LdapFilterParser.Parse(selectForHiddenFromAddressRecipientsFilter),
                    isContainsValueReference: false,
                    doesNotSupportPermutations: true,
                    TombstoneAllowability.Everywhere),
                CreateHiddenFromAddressRecipientsCriteria);
            patterns.Add(criteriaPattern);

            // sAMAccountType=805306368 is the same test used in the remote-mailbox and
            // critical-system filters, and each of those maps it to the "user" type key.
            const string selectForMailEnabledUsersFilter = "(&(sAMAccountType=805306368)(mailNickname=*)(targetAddress=*)(|(msExchRecipientTypeDetails=128)(!(msExchRecipientTypeDetails=*))))";
            criteriaPattern = new GlobalPattern(
                new PatternInfo(
                    patternRoot: LdapFilterParser.Parse(selectForMailEnabledUsersFilter),
                    isContainsValueReference: false,
                    doesNotSupportPermutations: true,
                    TombstoneAllowability.Everywhere),
                CreateMailEnabledUserCriteria);
            patterns.Add(criteriaPattern);

            // Four AND conditions are matched as a unit and collapse into a single group-type
            // criterion.
            const string selectMailEnabledDistributionListsFilter = "(&(objectCategory=group)(!(msExchRecipientTypeDetails=8796093022208))(!(msExchRecipientTypeDetails=1099511627776))(!(groupType:1.2.840.113556.1.4.803:=2147483648))(mailNickname=*))";
            criteriaPattern = new GlobalPattern(
                new PatternInfo(
                    patternRoot: LdapFilterParser.Parse(selectMailEnabledDistributionListsFilter),
                    isContainsValueReference: false,
                    doesNotSupportPermutations: true,
                    TombstoneAllowability.Everywhere),
                CreateMailEnabledDistributionListCriteria);
            patterns.Add(criteriaPattern);

            // The six alternatives are not carried over one by one. They collapse into one
            // mailbox-type value.
            const string selectRemoteMailboxesFilter = "(&(sAMAccountType=805306368)(|(msExchRecipientTypeDetails=2147483648)(msExchRecipientTypeDetails=8589934592)(msExchRecipientTypeDetails=17179869184)(msExchRecipientTypeDetails=34359738368)(msExchRecipientTypeDetails=274877906944)(msExchRecipientTypeDetails=8796093022208)))";
            criteriaPattern = new GlobalPattern(
                new PatternInfo(
                    patternRoot: LdapFilterParser.Parse(selectRemoteMailboxesFilter),
                    isContainsValueReference: false,
                    doesNotSupportPermutations: true,
                    TombstoneAllowability.Everywhere),
                CreateRemoteMailboxesCriteria);
            patterns.Add(criteriaPattern);

            // (&(|(!(objectCategory=group))(!(isCriticalSystemObject=TRUE)))(|(!(sAMAccountType=805306368))(!(isCriticalSystemObject=TRUE))))
            const string excludeCriticalSystemUserGroupsFilter = "(&(|(!(objectCategory=group))(!(isCriticalSystemObject=TRUE)))(|(!(sAMAccountType=805306368))(!(isCriticalSystemObject=TRUE))))";
            // The filter is the AND of two OR branches, one per object kind. Each branch either
            // fails the kind test or excludes isCriticalSystemObject=TRUE, and each becomes a
            // per-type entry in the factory.
            criteriaPattern = new GlobalPattern(
                new PatternInfo(
                    patternRoot: LdapFilterParser.Parse(excludeCriticalSystemUserGroupsFilter),
                    isContainsValueReference: false,
                    doesNotSupportPermutations: true,
                    TombstoneAllowability.Everywhere),
                CreateExcludeCriticalSystemUserGroups);
            patterns.Add(criteriaPattern);


            //(&(|(!(objectCategory=group))(&(!(groupType:1.2.840.113556.1.4.803:=1))(!(isCriticalSystemObject=TRUE))))(|(!(sAMAccountType=805306368))(&(!(userAccountControl:1.2.840.113556.1.4.803:=2))(!(isCriticalSystemObject=TRUE))(|(accountExpires=0)(accountExpires>=%datetime:format[timestamp]%)))))
            const string excludeCriticalSystemGroupsAndDisabledExpiredCriticalSystemUsersFilter = "(&(|(!(objectCategory=group))(&(!(groupType:1.2.840.113556.1.4.803:=1))(!(isCriticalSystemObject=TRUE))))(|(!(sAMAccountType=805306368))(&(!(userAccountControl:1.2.840.113556.1.4.803:=2))(!(isCriticalSystemObject=TRUE))(|(accountExpires=0)(accountExpires>=%datetime:format[timestamp]%)))))";
            // The accountExpires test compares against a %datetime% placeholder in the text. It is
            // matched as part of the literal filter, and the factory turns it into an "expired"
            // false condition.
            criteriaPattern = new GlobalPattern(
                new PatternInfo(
                    patternRoot: LdapFilterParser.Parse(excludeCriticalSystemGroupsAndDisabledExpiredCriticalSystemUsersFilter),
                    isContainsValueReference: false,
                    doesNotSupportPermutations: true,
                    TombstoneAllowability.Everywhere),
                CreateExcludeCriticalSystemGroupsAndDisabledExpiredCriticalSystemUsers);
            patterns.Add(criteriaPattern);

            // objectClass=*
            const string alwaysTrueFilter = "(objectClass=*)";
            // Maps to a Criteria with no type entries at all.
            criteriaPattern = new GlobalPattern(
                new PatternInfo(
                    patternRoot: LdapFilterParser.Parse(alwaysTrueFilter),
                    isContainsValueReference: false,
                    doesNotSupportPermutations: true,
                    TombstoneAllowability.Everywhere),
                CreateEmptyCriteria);
            patterns.Add(criteriaPattern);

            return patterns;
        }




        /// <summary>
        /// Builds a separate compound and simple item for each of user, contact and group, so no
        /// item instance is shared between types. Each compound holds one condition:
        /// adm-SearchAttrMailEnabled eq true.
        /// </summary>
        static Criteria CreateMailEnabledRecipientsCriteria()
        {
            var criteria = new Criteria();
            var compoundItem = criteria.CreateCompound();
            var simpleItem = criteria.CreateSimple();
            simpleItem.Property = "adm-SearchAttrMailEnabled";
            simpleItem.Operator = "eq";
            simpleItem.AddValue(true);
            compoundItem.Add(simpleItem);
            criteria.AddType("user", compoundItem);

            compoundItem = criteria.CreateCompound();
            simpleItem = criteria.CreateSimple();
            simpleItem.Property = "adm-SearchAttrMailEnabled";
            simpleItem.Operator = "eq";
            simpleItem.AddValue(true);
            compoundItem.Add(simpleItem);
            criteria.AddType("contact", compoundItem);

            compoundItem = criteria.CreateCompound();
            simpleItem = criteria.CreateSimple();
            simpleItem.Property = "adm-SearchAttrMailEnabled";
            simpleItem.Operator = "eq";
            simpleItem.AddValue(true);
            compoundItem.Add(simpleItem);
            criteria.AddType("group", compoundItem);

            return criteria;
        }

        /// <summary>
        /// Unlike the recipients case, a bare simple item is filed under contact, with no compound
        /// wrapper.
        /// </summary>
        static Criteria CreateMailEnabledContactsCriteria()
        {
            var criteria = new Criteria();
            var item = new SimpleCriteriaItem
            {
                Property = "adm-SearchAttrMailEnabled",
                Operator = "eq",
                Values = { true }
            };
            criteria.AddType("contact", item);
            return criteria;
        }

        /// <summary>
        /// Follows the same three-type layout as CreateMailEnabledRecipientsCriteria. The filter's
        /// TRUE literal becomes the boolean true on msExchHideFromAddressLists.
        /// </summary>
        static Criteria CreateHiddenFromAddressRecipientsCriteria()
        {
            var criteria = new Criteria();
            var compoundItem = criteria.CreateCompound();
            var simpleItem = criteria.CreateSimple();
            simpleItem.Property = "msExchHideFromAddressLists";
            simpleItem.Operator = "eq";
            simpleItem.AddValue(true);
            compoundItem.Add(simpleItem);
            criteria.AddType("user", compoundItem);

            compoundItem = criteria.CreateCompound();
            simpleItem = criteria.CreateSimple();
            simpleItem.Property = "msExchHideFromAddressLists";
            simpleItem.Operator = "eq";
            simpleItem.AddValue(true);
            compoundItem.Add(simpleItem);
            criteria.AddType("contact", compoundItem);

            compoundItem = criteria.CreateCompound();
            simpleItem = criteria.CreateSimple();
            simpleItem.Property = "msExchHideFromAddressLists";
            simpleItem.Operator = "eq";
            simpleItem.AddValue(true);
            compoundItem.Add(simpleItem);
            criteria.AddType("group", compoundItem);

            return criteria;
        }

        /// <summary>
        /// A single condition under the user type only.
        /// </summary>
        static Criteria CreateMailEnabledUserCriteria()
        {
            var criteria = new Criteria();
            var item = new SimpleCriteriaItem
            {
                Property = "adm-SearchAttrMailEnabled",
                Operator = "eq",
                Values = { true }
            };
            criteria.AddType("user", item);
            return criteria;
        }

        /// <summary>
        /// The group type is compared against the string value "mail-enabled distribution" rather
        /// than a boolean.
        /// </summary>
        static Criteria CreateMailEnabledDistributionListCriteria()
        {
            var criteria = new Criteria();
            var item = new SimpleCriteriaItem
            {
                Property = "adm-SearchAttrGroupType",
                Operator = "eq",
                Values = { "mail-enabled distribution" }
            };
            criteria.AddType("group", item);
            return criteria;
        }

        /// <summary>
        /// Filed under the "*" key rather than a specific type, with the string value "remote".
        /// </summary>
        static Criteria CreateRemoteMailboxesCriteria()
        {
            var criteria = new Criteria();
            var item = new SimpleCriteriaItem
            {
                Property = "adm-SearchAttrMailboxType",
                Operator = "eq",
                Values = { "remote" }
            };
            criteria.AddType("*", item);
            return criteria;
        }

        /// <summary>
        /// The AddType calls are chained on the value each one returns. First a user entry with
        /// isCriticalSystemObject ne true, then a group entry with the same condition, then a "*"
        /// entry with no item.
        /// </summary>
        static Criteria CreateExcludeCriticalSystemUserGroups()
        {
            var criteria = new Criteria();
            var innerCriteria = criteria.AddType("user", new SimpleCriteriaItem
            {
                Property = "isCriticalSystemObject",
                Operator = "ne",
                Values = { true }
            });
            innerCriteria.AddType("group", new SimpleCriteriaItem
            {
                Property = "isCriticalSystemObject",
                Operator = "ne",
                Values = { true }
            }).AddType("*");
            return criteria;
        }


        /// <summary>
        /// Follows the same chaining shape as CreateExcludeCriticalSystemUserGroups. The user entry
        /// ANDs three conditions: not disabled, not critical-system, and not expired. The group
        /// entry ANDs two: group type not "system", and not critical-system. A bare "*" entry
        /// closes the chain.
        /// </summary>
        static Criteria CreateExcludeCriticalSystemGroupsAndDisabledExpiredCriticalSystemUsers()
        {
            var criteria = new Criteria();
            var innerCriteria = criteria.AddType("user",
                new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.And,
                    Items =
                    {
                        new SimpleCriteriaItem
                        {
                            // Stands for the userAccountControl bit test in the filter, expressed
                            // as a boolean virtual property compared to false.
                            Property = "adm-SearchAttrAccountDisabled",
                            Operator = "eq",
                            Values = { false }
                        },
                        new SimpleCriteriaItem
                        {
                            Property = "isCriticalSystemObject",
                            Operator = "ne",
                            Values = { true }
                        },
                        new SimpleCriteriaItem
                        {
                            Property = "accountExpires",
                            Operator = "expired",
                            Values = { false }
                        }
                    }
                });
            innerCriteria.AddType("group",
                new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.And,
                    Items =
                    {
                        new SimpleCriteriaItem
                        {
                            // Stands for the groupType bit test in the filter, expressed as a
                            // string comparison on the group-type virtual property.
                            Property = "adm-SearchAttrGroupType",
                            Operator = "ne",
                            Values = { "system" }
                        },
                        new SimpleCriteriaItem
                        {
                            Property = "isCriticalSystemObject",
                            Operator = "ne",
                            Values = { true }
                        }
                    }
                }).AddType("*");
            return criteria;
        }


        /// <summary>
        /// Returns a Criteria with no types added, for the filter that only tests objectClass
        /// presence.
        /// </summary>
        static Criteria CreateEmptyCriteria()
        {
            return new Criteria();
        }
    }
}
