/*
 * Recognizes LDAP filters for user, contact, inetOrgPerson, mailbox-user and mail-enabled group
 * searches and turns them into Criteria holding object types, plus mailbox or mail-enabled
 * conditions where a pattern supplies them. Both entry points give a new PatternDetector the
 * shared static pattern list and PreCheck. Only when no pattern yields a result do they fall back
 * to DetectDefaultTypes, which reads a lone objectClass or objectCategory equality match.
 * CreatePatterns builds the list once, during static field initialization, as small filter trees
 * wrapped in ObjectTypePattern objects. It then sorts the list so that higher-weight patterns are
 * tried first and win when several would match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
    /// <summary>
    /// Detects criteria this library can generate: "user" i.e. Person, "contact", "user + contact".
    /// Uses <see cref="PatternDetector"/> to be resistant to additional Ldap filter member order or basic changes.
    /// </summary>
    internal static class ObjectTypeDetector
    {
        #region Internal methods

        /// <summary>
        /// Used when the whole tree must equal one pattern. For a filter of just
        /// (objectClass=group), no pattern matches and PreCheck passes. The fallback then returns a
        /// Criteria whose only type is group.
        /// </summary>
        public static Criteria DetectDirectly(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
        {
            Criteria criteria = new PatternDetector(patterns, PreCheck).DetectDirectly(treeNode, context);

            if (criteria != null)
                return criteria;

            // Also reached when PreCheck rejected the tree. The fallback returns null for anything
            // but an equality match on objectClass or objectCategory.
            return DetectDefaultTypes(treeNode);
        }

        /// <summary>
        /// Here patterns are matched against the unprocessed children of treeNode, and Pattern
        /// flags the matched children IsProcessed. The fallback still reads the data of treeNode
        /// itself, not its children.
        /// </summary>
        public static Criteria DetectAsPartOfAndOrComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
        {
            Criteria criteria = new PatternDetector(patterns, PreCheck).DetectAsPartOfAndOrComponent(treeNode, context);

            if (criteria != null)
                return criteria;

            return DetectDefaultTypes(treeNode);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Checks for the necessity of full tree comparison. If no necessity returns false.
        /// </summary>
        private static bool PreCheck(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
        {
            // Every pattern built in CreatePatterns contains a Match on one of these three
            // attributes. A tree with none of them can therefore match no pattern, and the
            // per-pattern permutation scans are skipped. Attribute names compare
            // case-insensitively.
            return treeNode.FindNode(component => component.ComponentType == LdapFilterComponentType.Match &&
                   (StringComparer.OrdinalIgnoreCase.Equals(component.AttributeName, "objectCategory")
                   || StringComparer.OrdinalIgnoreCase.Equals(component.AttributeName, "objectClass")
                   || StringComparer.OrdinalIgnoreCase.Equals(component.AttributeName, "sAMAccountType"))) != null;
        }

        private static Criteria DetectDefaultTypes(TreeNode<LdapFilterComponentInfo> treeNode)
        {
            LdapFilterComponentInfo info = treeNode.Data;
            if (info.ComponentType != LdapFilterComponentType.Match)
                return null;
            // Any matching type other than equality, an extensible match for example, yields null.
            if (info.MatchingType.Value != LdapMatchingType.EqualityMatch)
                return null;
            if (!StringComparer.OrdinalIgnoreCase.Equals(info.AttributeName, "objectClass") &&
                !StringComparer.OrdinalIgnoreCase.Equals(info.AttributeName, "objectCategory"))
            {
                return null;
            }
            string objectType = info.Value;
            // The set ignores case, so (objectClass=User) is declined too, and those three types
            // come only from the patterns. A lone (objectClass=user) therefore gives null, while
            // (objectCategory=computer) passes every check and becomes a Criteria with type
            // computer.
            if (typesThatDetectsByPatterns.Contains(objectType))
                return null;

            // The type is the filter value as written, case included.
            Criteria criteria = new Criteria();
            criteria.AddType(objectType);
            return criteria;
        }

        #endregion

        #region Patterns

        /// <summary>
        /// Each pattern is a TreeNode&lt;LdapFilterComponent&gt; tree shaped like the expected
        /// filter. It is wrapped in a PatternInfo and an ObjectTypePattern that knows which
        /// Criteria to build on a match. All child orderings are left to PatternInfo permutations,
        /// so the order of children here only fixes one form.
        /// </summary>
        private static List<Pattern> CreatePatterns()
        {
            List<Pattern> patterns = new List<Pattern>();
            TreeNode<LdapFilterComponent> p;
            Pattern objectTypePattern;

            // Single-node pattern: a filter that is only the sAMAccountType equality match maps to
            // type user.
            p = TreeNode<LdapFilterComponent>.CreateRootNode(CreateSamAccountTypeUserComponent());
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p), "user");
            patterns.Add(objectTypePattern);

            #region user

            /* Exchange for User object */

            //(&
            //  (sAMAccountType=805306368)
            //  (|
            //      (!
            //          (msExchRecipientTypeDetails=*)
            //      )
            //      (!
            //          (!
            //              (msExchRecipientTypeDetails:1.2.840.113556.1.4.803:={0})
            //          )
            //      )
            //  )
            //)

            p = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            AddSamAccountTypeUserFilter(p);
            TreeNode<LdapFilterComponent> orComponent = p.CreateAndAddAsChild(LdapFilterComponent.CreateOrComponent());
            AddRecipientTypeDetailsIsEmpty(orComponent);
            // This mask goes under a Not as a bitwise match and is compared as a value string, so
            // only a filter with exactly this mask matches the entry. The three Exchange user
            // patterns have this same shape and differ only in the mask and in the Criteria they
            // return.
            long bits = 7276219883574L;
            AddNotRecipientTypeDetailsBitOr(orComponent, bits);
            // On a match the result is type user with adm-SearchAttrMailboxType ne shared, built
            // by CreateUserWithoutSharedMailboxCriteria.
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p), CreateUserWithoutSharedMailboxCriteria);
            patterns.Add(objectTypePattern);

            //(&
            //  (sAMAccountType=805306368)
            //  (|
            //      (!
            //          (msExchRecipientTypeDetails=*)
            //      )
            //      (!
            //          (!
            //              (msExchRecipientTypeDetails:1.2.840.113556.1.4.803:={0})
            //          )
            //      )
            //  )
            //)

            p = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            AddSamAccountTypeUserFilter(p);
            orComponent = p.CreateAndAddAsChild(LdapFilterComponent.CreateOrComponent());
            AddRecipientTypeDetailsIsEmpty(orComponent);
            bits = 7241860145202L;
            AddNotRecipientTypeDetailsBitOr(orComponent, bits);
            // Same tree with another mask, mapping to plain user.
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p), "user");
            patterns.Add(objectTypePattern);

            //(&
            //  (sAMAccountType=805306368)
            //  (|
            //      (!
            //          (msExchRecipientTypeDetails=*)
            //      )
            //      (!
            //          (!
            //              (msExchRecipientTypeDetails:1.2.840.113556.1.4.803:={0})
            //          )
            //      )
            //  )
            //)

            p = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            AddSamAccountTypeUserFilter(p);
            orComponent = p.CreateAndAddAsChild(LdapFilterComponent.CreateOrComponent());
            AddRecipientTypeDetailsIsEmpty(orComponent);
            bits = 5017067085824L;
            AddNotRecipientTypeDetailsBitOr(orComponent, bits);
            // The third mask maps to user together with the linked, room and equipment mailbox
            // types.
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p), "user", "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox");
            patterns.Add(objectTypePattern);

            //(&
            //  (sAMAccountType=805306368)
            //  (|
            //      (msExchRecipientTypeDetails=1)
            //      (msExchRecipientTypeDetails=2)
            //      (msExchRecipientTypeDetails=4)
            //      (msExchRecipientTypeDetails=128)
            //      (!
            //          (msExchRecipientTypeDetails=*)
            //      )
            //  )
            //)

            p = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            // The Or holds four explicit recipient-type-detail values plus the absent check, five
            // children in all. A filter Or with a different child count fails
            // CompareNodesDirectly, which keeps this entry apart from the look-alikes below.
            AddSamAccountTypeUserFilter(p);
            orComponent = p.CreateAndAddAsChild(LdapFilterComponent.CreateOrComponent());
            orComponent.AddChildren(
                LdapFilterComponent.CreateEqualComponent("msExchRecipientTypeDetails", 1L),
                LdapFilterComponent.CreateEqualComponent("msExchRecipientTypeDetails", 2L),
                LdapFilterComponent.CreateEqualComponent("msExchRecipientTypeDetails", 4L),
                LdapFilterComponent.CreateEqualComponent("msExchRecipientTypeDetails", 128L));
            AddRecipientTypeDetailsIsEmpty(orComponent);
            // Result is type user restricted to mailbox type ne remote, plus adm-LinkedMailbox.
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p), () =>
            {
                Criteria c = new Criteria();
                c.AddType("user", new SimpleCriteriaItem
                {
                    Property = "adm-SearchAttrMailboxType",
                    Operator = "ne",
                    Values = { "remote" }
                });
                c.AddType("adm-LinkedMailbox");
                return c;
            });
            patterns.Add(objectTypePattern);

            //(&
            //  (sAMAccountType=805306368)
            //  (mailNickname=*)
            //  (msExchHomeServerName=*)
            //  (|
            //      (msExchRecipientTypeDetails=1)
            //      (msExchRecipientTypeDetails=2)
            //      (msExchRecipientTypeDetails=4)
            //      (!
            //          (msExchRecipientTypeDetails=*)
            //      )
            //  )
            //)

            p = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            // Unlike the entries above, the And root has four children: the sAMAccountType match,
            // two presence checks and the Or.
            p.AddChildren(
                CreateSamAccountTypeUserComponent(),
                LdapFilterComponent.CreatePresentComponent("mailNickname"),
                LdapFilterComponent.CreatePresentComponent("msExchHomeServerName"));
            orComponent = p.CreateAndAddAsChild(LdapFilterComponent.CreateOrComponent());
            orComponent.AddChildren(
                LdapFilterComponent.CreateEqualComponent("msExchRecipientTypeDetails", 1L),
                LdapFilterComponent.CreateEqualComponent("msExchRecipientTypeDetails", 2L),
                LdapFilterComponent.CreateEqualComponent("msExchRecipientTypeDetails", 4L));
            AddRecipientTypeDetailsIsEmpty(orComponent);
            // The Or has three values plus the absent check, and the entry maps to user with
            // mailbox type eq local plus adm-LinkedMailbox.
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p, false, true), () =>
            {
                Criteria c = new Criteria();
                c.AddType("user", new SimpleCriteriaItem
                {
                    Property = "adm-SearchAttrMailboxType",
                    Operator = "eq",
                    Values = { "local" }
                });
                c.AddType("adm-LinkedMailbox");
                return c;
            });
            patterns.Add(objectTypePattern);

            //(&
            //  (sAMAccountType=805306368)
            //  (mailNickname=*)
            //  (msExchHomeServerName=*)
            //  (|
            //      (msExchRecipientTypeDetails=1)
            //      (msExchRecipientTypeDetails=2)
            //      (!
            //          (msExchRecipientTypeDetails=*)
            //      )
            //  )
            //)

            p = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            p.AddChildren(
                CreateSamAccountTypeUserComponent(),
                LdapFilterComponent.CreatePresentComponent("mailNickname"),
                LdapFilterComponent.CreatePresentComponent("msExchHomeServerName"));
            // Differs from the previous entry only in having two detail values in the Or. The
            // differing child count means the same filter can never match both.
            orComponent = p.CreateAndAddAsChild(LdapFilterComponent.CreateOrComponent());
            orComponent.AddChildren(
                LdapFilterComponent.CreateEqualComponent("msExchRecipientTypeDetails", 1L),
                LdapFilterComponent.CreateEqualComponent("msExchRecipientTypeDetails", 2L));
            AddRecipientTypeDetailsIsEmpty(orComponent);
            // This shorter form maps to mailbox type eq local user instead of local.
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p, false, true), () =>
            {
                Criteria c = new Criteria();
                c.AddType("user", new SimpleCriteriaItem
                {
                    Property = "adm-SearchAttrMailboxType",
                    Operator = "eq",
                    Values = { "local user" }
                });
                c.AddType("adm-LinkedMailbox");
                return c;
            });
            patterns.Add(objectTypePattern);

            #endregion
            #region Person

            //(&
            //  (objectCategory=person)
            //  (objectClass=user)
            //)

            p = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            // The objectCategory=person plus objectClass=user pair maps to type user.
            p.AddChildren(
                 LdapFilterComponent.CreateEqualComponent("objectCategory", "person"),
                 LdapFilterComponent.CreateEqualComponent("objectClass", "user"));
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p), "user");
            patterns.Add(objectTypePattern);

            //(&
            //  (objectClass=user)
            //  (!
            //      (objectClass=computer)
            //  )
            //) not strict

            p = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            // Builds (&(objectClass=user)(!(objectClass=computer))): the Not node is returned by
            // CreateAndAddAsChild and receives the computer match as its child.
            p.CreateAndAddAsChild(LdapFilterComponent.CreateEqualComponent("objectClass", "user"));
            p.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent())
                .CreateAndAddAsChild(LdapFilterComponent.CreateEqualComponent("objectClass", "computer"));
            // TombstoneAllowability.Everywhere makes CheckTombstoneAllowability accept this
            // pattern whatever the context.
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p, false, false, TombstoneAllowability.Everywhere), "user");
            patterns.Add(objectTypePattern);

            #endregion
            #region Contact

            //(&
            //  (objectCategory=person)
            //  (objectClass=contact)
            //)

            p = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            // Each AddChildren call appends one child, giving the same two-child And as a single
            // call would.
            p.AddChildren(LdapFilterComponent.CreateEqualComponent("objectCategory", "person"));
            p.AddChildren(LdapFilterComponent.CreateEqualComponent("objectClass", "contact"));
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p), "contact");
            patterns.Add(objectTypePattern);

            //(&
            //  (objectCategory=contact)
            //  (objectClass=contact)
            //)

            p = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            p.AddChildren(LdapFilterComponent.CreateEqualComponent("objectCategory", "contact"));
            p.AddChildren(LdapFilterComponent.CreateEqualComponent("objectClass", "contact"));
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p), "contact");
            patterns.Add(objectTypePattern);

            //(objectClass=contact) not strict

            p = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateEqualComponent("objectClass", "contact"));
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p, false, false, TombstoneAllowability.Everywhere), "contact");
            patterns.Add(objectTypePattern);

            #endregion
            #region InetOrgPerson

            //(&
            //  (sAMAccountType=805306368)
            //  (objectClass=inetOrgPerson)
            //)

            p = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            // The sAMAccountType match combined with objectClass=inetOrgPerson maps to type
            // inetOrgPerson.
            p.AddChildren(
                CreateSamAccountTypeUserComponent(),
                LdapFilterComponent.CreateEqualComponent("objectClass", "inetOrgPerson"));
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p), "inetOrgPerson");
            patterns.Add(objectTypePattern);

            //(objectClass=inetOrgPerson) not strict

            p = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateEqualComponent("objectClass", "inetOrgPerson"));
            // Loose single-node form, allowed everywhere for tombstones.
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p, false, false, TombstoneAllowability.Everywhere), "inetOrgPerson");
            patterns.Add(objectTypePattern);

            #endregion

            #region SpecificLdapTypes

            //(&
            //  (objectCategory=group)
            //  (mailNickname=*)
            //)

            p = LdapFilterParser.Parse(
                "(&(objectCategory=group)(mailNickname=*))");
            // Maps to type group with adm-SearchAttrMailEnabled eq true.
            objectTypePattern = new ObjectTypePattern(new PatternInfo(p, false, true, TombstoneAllowability.Everywhere), CreateMailEnabledGroupsCriteriaCriteria);
            patterns.Add(objectTypePattern);

            #endregion

            // Sorts by descending Weight. PatternDetector returns the first non-null result, so
            // this order decides which Criteria wins when several patterns match. List.Sort is not
            // stable, so patterns of equal weight keep no set order among themselves.
            patterns.Sort((p1, p2) => p2.PatternInfo.Weight.CompareTo(p1.PatternInfo.Weight));

            return patterns;
        }

        /// <summary>
        /// Criteria for Exchange Mailbox user, shared mailbox is not included.
        /// </summary>
        /// <returns></returns>
        private static Criteria CreateUserWithoutSharedMailboxCriteria()
        {
            Criteria c = new Criteria();
            c.AddType("user", new SimpleCriteriaItem
            {
                Property = "adm-SearchAttrMailboxType",
                Operator = "ne",
                Values = { "shared" }
            });
            return c;
        }

        private static void AddSamAccountTypeUserFilter(TreeNode<LdapFilterComponent> parent)
        {
            parent.CreateAndAddAsChild(CreateSamAccountTypeUserComponent());
        }

        /// <summary>
        /// Shared by every sAMAccountType pattern, so they all compare against the same value text.
        /// </summary>
        private static LdapFilterComponent CreateSamAccountTypeUserComponent()
        {
            return LdapFilterComponent.CreateEqualComponent("sAMAccountType", "805306368");
        }

        /// <summary>
        /// Adds (!(msExchRecipientTypeDetails=*)), which holds when the attribute is absent.
        /// </summary>
        private static void AddRecipientTypeDetailsIsEmpty(TreeNode<LdapFilterComponent> parent)
        {
            parent
                .CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent())
                .CreateAndAddAsChild(LdapFilterComponent.CreatePresentComponent("msExchRecipientTypeDetails"));
        }

        /// <summary>
        /// Adds (!(bitwise match on msExchRecipientTypeDetails with the given mask)) under parent.
        /// </summary>
        private static void AddNotRecipientTypeDetailsBitOr(TreeNode<LdapFilterComponent> parent, long bits)
        {
            parent
                .CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent())
                .CreateAndAddAsChild(CreateRecipientTypeDetailsBitOrComponent(bits));
        }

        private static LdapFilterComponent CreateRecipientTypeDetailsBitOrComponent(long value)
        {
            return LdapFilterComponent.CreateBitOrMatchComponent("msExchRecipientTypeDetails", value);
        }

        private static Criteria CreateMailEnabledGroupsCriteriaCriteria()
        {
            var criteria = new Criteria();
            // The value is the boolean true, not the string "true".
            criteria.AddType(
                "group",
                new SimpleCriteriaItem
                {
                    Property = "adm-SearchAttrMailEnabled",
                    Operator = "eq",
                    Values = { true }
                });
            return criteria;
        }
        #endregion

        /// <summary>
        /// Types that are detected by patterns.
        /// </summary>
        private static readonly HashSet<string> typesThatDetectsByPatterns = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "user",
            "contact",
            "inetOrgPerson"
        };

        /// <summary>
        /// Predefined filter nodes.
        /// </summary>
        private static readonly List<Pattern> patterns = CreatePatterns();
    }
}
