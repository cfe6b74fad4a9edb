/*
 * Adds five artificial mailbox object classes to the schema as subclasses of user and lets
 * searches use them. AddSchemaObjectClasses registers the classes and links them from user.
 * ProcessSearchResult reads msExchRecipientTypeDetails from one search result and appends the
 * matching artificial class name to that result's objectClass values. UpdateLdapFilter rewrites
 * equality terms on objectClass or objectCategory that name one of these classes into a match on
 * msExchRecipientTypeDetails. Each class has a name, an OID, a display name and recipient values
 * in the constants and in the recipientTypes2ObjectClasses table, so a change to one class must be
 * made in all of these places.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory
{
    internal abstract partial class ArtificialObjectClassProvider
    {
        /// <summary>
        /// Has no instance fields of its own; all of its lookup data is static.
        /// </summary>
        private class MailboxArtificialObjectClassProvider : ArtificialObjectClassProvider
        {
            #region Constants

            private const string RoomMailboxDisplayName = "Room Mailbox";
            private const string EquipmentMailboxDisplayName = "Equipment Mailbox";
            private const string LinkedMailboxDisplayName = "Linked Mailbox";
            private const string PublicFolderMailboxDisplayName = "Public Folder Mailbox";
            private const string SystemMailboxDisplayName = "System Mailbox";

            /// <summary>
            /// This attribute is read from search results and is the target of rewritten filters.
            /// It is also the provider's only required property.
            /// </summary>
            private const string MsExchangeRecipientTypeDetailsName = "msExchRecipientTypeDetails";

            /// <summary>
            /// GetDisplayName and ParseFilter match these names ignoring case, and
            /// ProcessSearchResult appends them to objectClass values exactly as written here.
            /// </summary>
            private const string ObjectClassRoomMailboxName = "adm-RoomMailbox";
            private const string ObjectClassEquipmentMailboxName = "adm-EquipmentMailbox";
            private const string ObjectClassLinkedMailboxName = "adm-LinkedMailbox";
            private const string ObjectClassPublicFolderMailboxName = "adm-PublicFolderMailbox";
            private const string ObjectClassSystemMailboxName = "adm-SystemMailbox";

            /// <summary>
            /// Each OID is used as the id of an artificial class and as a link target from the user
            /// class in AddSchemaObjectClasses.
            /// </summary>
            private const string ObjectClassOidRoomMailbox = "1.3.6.1.4.1.15741.2.4.1";
            private const string ObjectClassOidEquipmentMailbox = "1.3.6.1.4.1.15741.2.4.2";
            private const string ObjectClassOidLinkedMailbox = "1.3.6.1.4.1.15741.2.4.4";
            private const string ObjectClassOidPublicFolderMailbox = "1.3.6.1.4.1.15741.2.4.5";
            private const string ObjectClassOidSystemMailbox = "1.3.6.1.4.1.15741.2.4.6";

            #endregion // Constants

            #region Public methods

            /// <summary>
            /// Makes msExchRecipientTypeDetails the single entry of RequiredProperties, since
            /// ProcessSearchResult needs that attribute in each search result.
            /// </summary>
            public MailboxArtificialObjectClassProvider()
                : base(
                    new string[] {
						MsExchangeRecipientTypeDetailsName }
                )
            {
            }

            /// <summary>
            /// Each call below builds one class derived from user and, when user has a content
            /// rule, a copy of that rule for the new class. All five classes are added before the
            /// links are added.
            /// </summary>
            public override void AddSchemaObjectClasses(ServerInfo.AddArtificialSchemaItemsContext context)
            {
                AddMailboxArtificialObjectClass(
                    context,
                    ObjectClassRoomMailboxName,
                    ObjectClassOidRoomMailbox,
                    ObjectClassGuids.AdmRoomMailbox,
                    RoomMailboxDisplayName);

                AddMailboxArtificialObjectClass(
                    context,
                    ObjectClassEquipmentMailboxName,
                    ObjectClassOidEquipmentMailbox,
                    ObjectClassGuids.AdmEquipmentMailbox,
                    EquipmentMailboxDisplayName);

                AddMailboxArtificialObjectClass(
                    context,
                    ObjectClassLinkedMailboxName,
                    ObjectClassOidLinkedMailbox,
                    ObjectClassGuids.AdmLinkedMailbox,
                    LinkedMailboxDisplayName);

                AddMailboxArtificialObjectClass(
                    context,
                    ObjectClassPublicFolderMailboxName,
                    ObjectClassOidPublicFolderMailbox,
                    ObjectClassGuids.AdmPublicFolderMailbox,
                    PublicFolderMailboxDisplayName);

                AddMailboxArtificialObjectClass(
                    context,
                    ObjectClassSystemMailboxName,
                    ObjectClassOidSystemMailbox,
                    ObjectClassGuids.AdmSystemMailbox,
                    SystemMailboxDisplayName);

                // Links the user class OID to all five artificial class OIDs. These must match the
                // ids passed to the calls above.
                context.AddLinksToArtificialObjectClasses(
                    ObjectClassOidUser,
                    new[]
                    {
						ObjectClassOidRoomMailbox,
						ObjectClassOidEquipmentMailbox,
						ObjectClassOidLinkedMailbox,
						ObjectClassOidPublicFolderMailbox,
						ObjectClassOidSystemMailbox
					});
            }

            /// <summary>
            /// Maps an artificial class name to its display name, comparing ordinally and ignoring
            /// case. Any other name, including null, is returned unchanged.
            /// </summary>
            public override string GetDisplayName(string objectClassName)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(
                        objectClassName,
                        ObjectClassRoomMailboxName))
                {
                    return RoomMailboxDisplayName;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(
                        objectClassName,
                        ObjectClassEquipmentMailboxName))
                {
                    return EquipmentMailboxDisplayName;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(
                        objectClassName,
                        ObjectClassLinkedMailboxName))
                {
                    return LinkedMailboxDisplayName;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(
                        objectClassName,
                        ObjectClassPublicFolderMailboxName))
                {
                    return PublicFolderMailboxDisplayName;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(
                        objectClassName,
                        ObjectClassSystemMailboxName))
                {
                    return SystemMailboxDisplayName;
                }

                return objectClassName;
            }

            /// <summary>
            /// Appends at most one artificial class name to objectClassProperty. The result is left
            /// unchanged when the attribute is absent, null, not a boxed long, or not an exact key
            /// of recipientTypes2ObjectClasses. For example, 0x200000000 adds adm-RoomMailbox, but
            /// 0x30 combines two keys, matches none and adds nothing.
            /// </summary>
            public override void ProcessSearchResult(
                AdmSearchResultProperty objectClassProperty,
                AdmSearchResult searchResult)
            {
                if (!searchResult.ContainsProperty(
                        MsExchangeRecipientTypeDetailsName))
                    return;

                AdmSearchResultProperty recipientTypeDetailsProperty =
                    searchResult.Properties[MsExchangeRecipientTypeDetailsName];

                if (recipientTypeDetailsProperty.Value == null)
                    return;

                long recipientTypeDetailsValue;
                try
                {
                    // Unboxing to long succeeds only for a boxed long. A boxed int or a string
                    // throws InvalidCastException, which is caught below and ends processing.
                    recipientTypeDetailsValue = (long)recipientTypeDetailsProperty.Value;
                }
                catch (InvalidCastException)
                {
                    return;
                }

                string objectClassName;
                // Lookup is by exact value, so several values lead to the same name: three keys
                // give rooms and six give system mailboxes.
                if (recipientTypes2ObjectClasses.TryGetValue(
                    recipientTypeDetailsValue,
                    out objectClassName))
                {
                    objectClassProperty.Values.Add(objectClassName);
                }
            }

            /// <summary>
            /// Rewrites each leaf term of the form (objectClass=name) or (objectCategory=name) that
            /// names an artificial class and leaves all other text as it was. Null or empty input,
            /// or a filter with no such term, is returned as the same string.
            /// </summary>
            public override string UpdateLdapFilter(string ldapFilter, bool isSearchInTombstone)
            {
                if (String.IsNullOrEmpty(ldapFilter))
                    return ldapFilter;

                List<ReplacementItem> replacementItems = ParseFilter(ldapFilter);
                if (replacementItems.Count == 0)
                    return ldapFilter;

                // Edits are made on a copy of the filter, at positions that ParseFilter recorded
                // against the original text.
                StringBuilder builder = new StringBuilder(ldapFilter);

                // Process last items at first to not broke indexes.
                for (int i = replacementItems.Count - 1; i >= 0; i--)
                {
                    ReplacementItem item = replacementItems[i];

                    long replacementValue;
                    string replacementString;

                    switch (item.ReplacementType)
                    {
                        case ReplacementType.RoomMailbox:
                            // Each value is the bitwise OR of the recipientTypes2ObjectClasses
                            // keys mapped to the same class. Here 0x10 | 0x200000000 |
                            // 0x20000000000 gives 0x20200000010.
                            replacementValue = 0x20200000010;
                            break;

                        case ReplacementType.EquipmentMailbox:
                            replacementValue = 0x400000020;
                            break;

                        case ReplacementType.LinkedMailbox:
                            replacementValue = 0x002;
                            break;

                        case ReplacementType.PublicFolderMailbox:
                            replacementValue = 0x1000000000;
                            break;

                        case ReplacementType.SystemMailbox:
                            // This is the OR of the six system mailbox keys: 0x2000 | 0x4000 |
                            // 0x800000 | 0x20000000 | 0x8000000000 | 0x40000000000 =
                            // 0x48020806000.
                            replacementValue = 0x48020806000;
                            break;

                        default:
                            continue;
                    }


                    // For tombstone searches the new term is the bit match alone. Otherwise it is
                    // ANDed with a sAMAccountType equality term.
                    if (isSearchInTombstone)
                    {
                        replacementString = FilterBuilder.CreateBitOrMatch(
                            MsExchangeRecipientTypeDetailsName,
                            replacementValue);
                    }
                    else
                    {
                        replacementString = "(&(sAMAccountType=805306368)" +
                            FilterBuilder.CreateBitOrMatch(
                            MsExchangeRecipientTypeDetailsName,
                            replacementValue) + ")";
                    }

                    // Example: in (&(objectClass=adm-RoomMailbox)(cn=a)) the item starts at 2 and
                    // has length 29. Those 29 characters are removed, and outside tombstone
                    // searches (&(sAMAccountType=805306368)...) is inserted at 2, so the outer (&
                    // and the (cn=a)) part stay around it.
                    builder.Remove(item.StartIndex, item.Length);
                    builder.Insert(item.StartIndex, replacementString);
                }

                return builder.ToString();
            }

            #endregion // Public methods

            #region Private methods

            #region ParseFilter

            /// <summary>
            /// Scans the filter once with a small state machine and returns the start, length and
            /// class of each matching leaf term, in the order their closing parentheses are found.
            /// Leaf terms contain no parentheses, so the items never overlap and their start
            /// indexes rise.
            /// </summary>
            private static List<ReplacementItem> ParseFilter(string ldapFilter)
            {
                List<ReplacementItem> result = new List<ReplacementItem>();

                ParseFilterState state = ParseFilterState.WaitForAttrName;
                StringBuilder attrName = new StringBuilder();
                StringBuilder condition = new StringBuilder();
                StringBuilder attrValue = new StringBuilder();

                StringComparer StringComparerIOIC = StringComparer.OrdinalIgnoreCase;
                string str_filterOpen = '('.ToString(CultureInfo.InvariantCulture);
                string str_filterClose = ')'.ToString(CultureInfo.InvariantCulture);
                string str_condition = '='.ToString(CultureInfo.InvariantCulture);

                for (int i = 0; i < ldapFilter.Length; i++)
                {
                    char ch = ldapFilter[i];

                    // Every '(' starts a new term and discards any partial text. Operator terms
                    // such as (& or (| are therefore overwritten by the next nested term and never
                    // reach the check below.
                    if (ch == '(')
                    {
                        state = ParseFilterState.ReadAttributeName;

                        attrName.Clear();
                        condition.Clear();
                        attrValue.Clear();
                    }
                    else if (ch == ')')
                    {
                        // A ')' ends the current term: the buffers are read and cleared, and the
                        // parser goes back to waiting. A ')' that closes an operator term finds
                        // empty buffers and is skipped by the next check.
                        string nameString = attrName.ToString();
                        attrName.Clear();

                        string conditionString = condition.ToString();
                        condition.Clear();

                        string valueString = attrValue.ToString();
                        attrValue.Clear();

                        state = ParseFilterState.WaitForAttrName;

                        if (String.IsNullOrEmpty(nameString) ||
                            String.IsNullOrEmpty(conditionString) ||
                            String.IsNullOrEmpty(valueString))
						{
                            continue;
						}

                        // Rebuilds the length of the term from its parts. For
                        // (objectClass=adm-LinkedMailbox) this is 1 + 11 + 1 + 17 + 1 = 31.
                        int currEntryLength = str_filterOpen.Length + nameString.Length +
                            conditionString.Length +
                            valueString.Length + str_filterClose.Length;

                        // The term ends at i, so it starts length minus 1 characters earlier, at i
                        // + 1 minus length. The checks below reject a negative start or a start
                        // that is not '('.
                        int startIndex = (i + 1) - currEntryLength;

                        if (startIndex < 0) 
                            continue;

                        // Only an exact '=' condition on objectCategory or objectClass qualifies.
                        // Terms using ~=, >=, <= or an extensible ':' match are left alone.
                        if (ldapFilter[startIndex] != '(' ||
                            (!StringComparerIOIC.Equals(nameString, "objectCategory") &&
                            !StringComparerIOIC.Equals(nameString, "objectClass")) ||
                            !StringComparerIOIC.Equals(conditionString, str_condition))
                        {
                            continue;
                        }


                        ReplacementType? replacementType = null;

                        // The value must equal a whole class name, ignoring case. A wildcard such
                        // as adm-Room* does not match.
                        if (StringComparerIOIC.Equals(valueString, ObjectClassRoomMailboxName))
                            replacementType = ReplacementType.RoomMailbox;

                        else if (StringComparerIOIC.Equals(valueString, ObjectClassEquipmentMailboxName))
                            replacementType = ReplacementType.EquipmentMailbox;

                        else if (StringComparerIOIC.Equals(valueString, ObjectClassLinkedMailboxName))
                            replacementType = ReplacementType.LinkedMailbox;

                        else if (StringComparerIOIC.Equals(valueString, ObjectClassPublicFolderMailboxName))
                            replacementType = ReplacementType.PublicFolderMailbox;

                        else if (StringComparerIOIC.Equals(valueString, ObjectClassSystemMailboxName))
                            replacementType = ReplacementType.SystemMailbox;


                        if (replacementType.HasValue)
                        {
                            result.Add(
                                new ReplacementItem(
                                    startIndex,
                                    currEntryLength,
                                    replacementType.Value
                                    )
                                );
                        }
                    }
                    else
                    {
                        switch (state)
                        {
                            case ParseFilterState.WaitForAttrName:
                                break;

                            case ParseFilterState.ReadAttributeName:
                                // An operator character ends the name. The i-- makes the loop read
                                // the same character again in ReadCondition, so it becomes the
                                // first character of the condition.
                                if (ch == '=' || ch == '>' || ch == '<' || ch == ':')
                                {
                                    state = ParseFilterState.ReadCondition;
                                    i--;
                                }
                                else
                                {
                                    attrName.Append(ch);
                                }
                                break;

                            case ParseFilterState.ReadCondition:
                                condition.Append(ch);
                                // The condition runs up to and including the first '='. So >= and
                                // := give two-character conditions, and :rule:= keeps the rule
                                // text.
                                if (ch == '=')
                                {
                                    state = ParseFilterState.ReadAttributeValue;
                                }
                                break;

                            // Everything after the condition belongs to the value until the next
                            // parenthesis, including any further '=' characters.
                            case ParseFilterState.ReadAttributeValue:
                                attrValue.Append(ch);
                                break;
                        }
                    }
                }

                return result;
            }
            #endregion ParseFilter

            #endregion // Private methods

            #region Private fields

            /// <summary>
            /// Maps exact msExchRecipientTypeDetails values to artificial class names.
            /// ProcessSearchResult looks values up here, and each replacement value in
            /// UpdateLdapFilter is the OR of one class's keys, so adding a key here also means
            /// updating that value.
            /// </summary>
            private static readonly Dictionary<long, string> recipientTypes2ObjectClasses =
                new Dictionary<long, string>()
                {
                    { 0x000000010, ObjectClassRoomMailboxName },
                    { 0x200000000, ObjectClassRoomMailboxName },
                    { 0x20000000000, ObjectClassRoomMailboxName },
                    { 0x000000020, ObjectClassEquipmentMailboxName },
                    { 0x400000000, ObjectClassEquipmentMailboxName },
                    { 0x000000002, ObjectClassLinkedMailboxName },
                    { 0x1000000000, ObjectClassPublicFolderMailboxName },
                    { 0x00000002000, ObjectClassSystemMailboxName },
                    { 0x00000004000, ObjectClassSystemMailboxName },
                    { 0x00000800000, ObjectClassSystemMailboxName },
                    { 0x00020000000, ObjectClassSystemMailboxName },
                    { 0x08000000000, ObjectClassSystemMailboxName },
                    { 0x40000000000, ObjectClassSystemMailboxName }
                };

            #endregion // Private fields

            #region Private structs

            /// <summary>
            /// Holds the start and length of one matching term in the original filter string, and
            /// the class it names.
            /// </summary>
            private struct ReplacementItem
            {
                #region Public methods

                public ReplacementItem(
                    int startIndex,
                    int length,
                    ReplacementType replacementType
                    )
                {
                    this.startIndex = startIndex;
                    this.length = length;
                    this.replacementType = replacementType;
                }

                public int StartIndex { get { return startIndex; } }
                public int Length { get { return length; } }
                public ReplacementType ReplacementType { get { return replacementType; } }

                #endregion // Public methods

                #region Private fields

                private int startIndex;
                private int length;
                private ReplacementType replacementType;

                #endregion // Private fields
            }

            #endregion // Private structs

            #region Private enums

            /// <summary>
            /// The parser waits at the start or after a ')', then reads the name, the condition
            /// operator and the value within one term.
            /// </summary>
            private enum ParseFilterState
            {
                WaitForAttrName,
                ReadAttributeName,
                ReadCondition,
                ReadAttributeValue
            };

            /// <summary>
            /// Has one value per artificial class; UpdateLdapFilter picks its bit value from this.
            /// </summary>
            private enum ReplacementType
            {
                RoomMailbox,
                EquipmentMailbox,
                LinkedMailbox,
                PublicFolderMailbox,
                SystemMailbox
            }

            #endregion // Private enums
        }
    }
}
