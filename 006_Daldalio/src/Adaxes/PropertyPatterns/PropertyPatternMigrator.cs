/*
 * Carries stored property patterns forward after an upgrade by rewriting their items in the
 * directory. MigrateTo2022 runs a user pass and then a group and computer pass. Each pass searches
 * patterns for one object class, binds each result, finds items by property name, edits them and
 * commits them with SetInfo. ResetRegexIfEqual and CloneUsernameItem are shared helpers: the first
 * drops a value-format regex equal to a given expression, and the second copies a
 * userPrincipalName item into a new username item. MigrateTo20262 is a separate step that removes
 * mailbox-storage items from user patterns.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Utils.SystemLog;

using IAdmPropertyPatternItemClass = Daldalio.Adaxes.Interop.Adsi.PropertyPatterns.IAdmPropertyPatternItem;

namespace Daldalio.Adaxes.PropertyPatterns
{
    internal static class PropertyPatternMigrator
    {
        // E_ADS_PROPERTY_NOT_FOUND (0x8000500D)
        private const int PropertyNotFoundErrorCode = -2147463155;

        /// <summary>
        /// Entry point called during initialization. It returns at once for a null context or when
        /// the context does not report a start after this upgrade. Both passes run inside one try,
        /// so an exception in the user pass skips the group and computer pass. The exception is
        /// logged rather than rethrown, so initialization goes on.
        /// </summary>
        internal static void MigrateTo2022(InitializationContext context)
        {
            if (context == null) return;
            if (!context.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes2022)) return;
            try
            {
                MigrateTo2022User();
                MigrateTo2022ComputerAndGroup();
            }
            catch (Exception ex)
            {
                Logger.Log(2514, new LogMessageOptions { Exception = ex }, sender: null);
            }
        }

        private static void MigrateTo2022User()
        {
            // Each pattern is committed on its own. A failure midway leaves earlier patterns
            // migrated and later ones untouched.
            foreach (AdmSearchResult searchResult in PropertyPatternsQueries.GetPropertyPatterns("user", Array.Empty<string>(), false, false))
            {
                IAdmPropertyPattern propertyPattern = AdmObjectBinder.BindToObject(searchResult, null, false) as IAdmPropertyPattern;
                if (propertyPattern == null) continue;

                IAdmCollection iAdmCollection = propertyPattern.Items;
                IAdmPropertyPatternItemClass saMAccountItem = null;
                IAdmPropertyPatternItemClass upnItem = null;
                // Scans items until both the sAMAccountName and userPrincipalName items have been
                // seen. Names are compared ignoring case, and entries that are not pattern items
                // are skipped. If either item is absent, the loop runs to the end and leaves that
                // variable null.
                for (int i = 0; i < propertyPattern.Items.Count; i++)
                {
                    IAdmPropertyPatternItemClass propertyPatternItem = iAdmCollection.GetObject(i) as IAdmPropertyPatternItemClass;
                    if (propertyPatternItem == null) continue;
                    string property = propertyPatternItem.PropertyName;
                    if ("sAMAccountName".Equals(property, StringComparison.OrdinalIgnoreCase))
                        saMAccountItem = propertyPatternItem;
                    if ("userPrincipalName".Equals(property, StringComparison.OrdinalIgnoreCase))
                        upnItem = propertyPatternItem;

                    if (saMAccountItem != null && upnItem != null) break;
                }

                IAdmUsernamePropertyPatternItem usernamePropertyPatternItem = null;
                // The userPrincipalName item is replaced by a username item built from its stored
                // attributes. The replacement is swapped into the collection only after it has
                // been committed.
                if (upnItem != null)
                {
                    usernamePropertyPatternItem = CloneUsernameItem(propertyPattern.Items, upnItem);
                }

                string defaultValue = null;
                // A not-found error means the item has no default value, and it is treated like
                // null. Any other COM error propagates to MigrateTo2022 and ends the migration.
                try { defaultValue = usernamePropertyPatternItem?.DefaultValue as string; }
                catch (DirectoryComException ex) { if (ex.ErrorCode != PropertyNotFoundErrorCode) throw; }

                // Example: a userPrincipalName default of %sAMAccountName% makes the new username
                // item required. The sAMAccountName item below loses its required flag whenever it
                // exists, whatever the UPN default is.
                if (usernamePropertyPatternItem != null && "%sAMAccountName%".Equals(defaultValue, StringComparison.OrdinalIgnoreCase))
                    usernamePropertyPatternItem.IsPropertyRequired = true;
                if (saMAccountItem != null)
                    saMAccountItem.IsPropertyRequired = false;

                // When the UPN default was %sAMAccountName%, the defaults are swapped. The
                // username item takes the sAMAccountName item's former default, or null if it had
                // none, and the sAMAccountName item then derives from %username%. The copy must
                // come before the sAMAccountName default is overwritten, or the username item
                // would receive %username% itself.
                if (saMAccountItem != null && usernamePropertyPatternItem != null && "%sAMAccountName%".Equals(defaultValue, StringComparison.OrdinalIgnoreCase))
                {
                    try { usernamePropertyPatternItem.DefaultValue = saMAccountItem.DefaultValue; }
                    catch (DirectoryComException ex) { if (ex.ErrorCode != PropertyNotFoundErrorCode) throw; usernamePropertyPatternItem.DefaultValue = null; }
                    saMAccountItem.DefaultValue = "%username%";
                }

                if (saMAccountItem != null && usernamePropertyPatternItem != null)
                {
                    bool usernameGenerateValue, saMAccountGenerateValue;
                    // A missing flag reads as false. Only username true with sAMAccountName false
                    // moves the flag, so true/false becomes false/true. The combinations
                    // true/true, false/true and false/false stay as they are.
                    try { usernameGenerateValue = usernamePropertyPatternItem.GenerateDefaultValueDuringEditing; }
                    catch (DirectoryComException ex) { if (ex.ErrorCode != PropertyNotFoundErrorCode) throw; usernameGenerateValue = false; }
                    try { saMAccountGenerateValue = saMAccountItem.GenerateDefaultValueDuringEditing; }
                    catch (DirectoryComException ex) { if (ex.ErrorCode != PropertyNotFoundErrorCode) throw; saMAccountGenerateValue = false; }

                    if (usernameGenerateValue && !saMAccountGenerateValue)
                    {
                        usernamePropertyPatternItem.GenerateDefaultValueDuringEditing = false;
                        saMAccountItem.GenerateDefaultValueDuringEditing = true;
                    }
                }

                // A null item is handled inside the helper. The regex is removed only on a
                // case-insensitive match with this exact text, so any other expression is kept.
                ResetRegexIfEqual(saMAccountItem, "^[^/\\\\\\[\\]:;|=,+*?<>\"@]*$");

                // Commits the edited required flag, default, generation flag and constraints of
                // the sAMAccountName item.
                if (saMAccountItem != null) ((IADs)saMAccountItem).SetInfo();
                // The new username item is committed first. The old UPN item is then removed from
                // the item list and the new one added, and the pattern itself is committed last.
                if (usernamePropertyPatternItem != null)
                {
                    ((IADs)usernamePropertyPatternItem).SetInfo();
                    propertyPattern.Items.Remove(upnItem);
                    propertyPattern.Items.Add(usernamePropertyPatternItem);
                }
                ((IADs)propertyPattern).SetInfo();
            }
        }

        private static void MigrateTo2022ComputerAndGroup()
        {
            // Each class is paired with the regex that ResetRegexIfEqual should remove from that
            // class's sAMAccountName item.
            foreach (var (className, samRegex) in new[]
            {
                ("group", "^[^/\\\\\\[\\]:;|=,+*?<>\"]*$"),
                ("computer", "^[a-zA-Z0-9\\-\\$]*[a-zA-Z\\-\\$][a-zA-Z0-9\\-\\$]*\\$?$")
            })
            {
                foreach (AdmSearchResult searchResult in PropertyPatternsQueries.GetPropertyPatterns(className, Array.Empty<string>(), false, false))
                {
                    IAdmPropertyPattern propertyPattern = AdmObjectBinder.BindToObject(searchResult, null, false) as IAdmPropertyPattern;
                    if (propertyPattern == null) continue;

                    IAdmCollection iAdmCollection = propertyPattern.Items;

                    // Only group patterns look at mailNickname; computer patterns go straight to
                    // the regex pass.
                    if (className.Equals("group", StringComparison.OrdinalIgnoreCase))
                    {
                        IAdmPropertyPatternItemClass mailNicknameItem = null;
                        IAdmPropertyPatternItemClass saMAccountItem = null;
                        for (int i = 0; i < propertyPattern.Items.Count; i++)
                        {
                            IAdmPropertyPatternItemClass propertyPatternItem = iAdmCollection.GetObject(i) as IAdmPropertyPatternItemClass;
                            if (propertyPatternItem == null) continue;
                            string property = propertyPatternItem.PropertyName;
                            if ("mailNickname".Equals(property, StringComparison.OrdinalIgnoreCase))
                                mailNicknameItem = propertyPatternItem;
                            if ("sAMAccountName".Equals(property, StringComparison.OrdinalIgnoreCase))
                                saMAccountItem = propertyPatternItem;
                            if (saMAccountItem != null && mailNicknameItem != null)
                                break;
                        }

                        if (mailNicknameItem != null && saMAccountItem != null)
                        {
                            string mailNicknameDefaultValue = null;
                            try { mailNicknameDefaultValue = mailNicknameItem.DefaultValue as string; }
                            catch (DirectoryComException ex) { if (ex.ErrorCode != PropertyNotFoundErrorCode) throw; }

                            // Example: a mailNickname default of %sAMAccountName% together with a
                            // sAMAccountName default of %cn% turns the mailNickname default into
                            // %cn%. Any other combination, or a missing default, leaves it
                            // unchanged.
                            if (mailNicknameDefaultValue != null && mailNicknameDefaultValue.Equals("%sAMAccountName%", StringComparison.OrdinalIgnoreCase))
                            {
                                string saMAccountDefaultValue = null;
                                try { saMAccountDefaultValue = saMAccountItem.DefaultValue as string; }
                                catch (DirectoryComException ex) { if (ex.ErrorCode != PropertyNotFoundErrorCode) throw; }
                                if (saMAccountDefaultValue != null && saMAccountDefaultValue.Equals("%cn%", StringComparison.OrdinalIgnoreCase))
                                {
                                    mailNicknameItem.DefaultValue = "%cn%";
                                    ((IADs)mailNicknameItem).SetInfo();
                                }
                            }
                        }
                    }

                    // Only the first sAMAccountName item is handled. The item and the pattern are
                    // committed even when the regex did not match, and patterns without such an
                    // item are not saved in this loop.
                    for (int i = 0; i < propertyPattern.Items.Count; i++)
                    {
                        IAdmPropertyPatternItemClass samItem = iAdmCollection.GetObject(i) as IAdmPropertyPatternItemClass;
                        if (samItem == null) continue;
                        string property = samItem.PropertyName;
                        if ("sAMAccountName".Equals(property, StringComparison.OrdinalIgnoreCase))
                        {
                            ResetRegexIfEqual(samItem, samRegex);
                            ((IADs)samItem).SetInfo();
                            ((IADs)propertyPattern).SetInfo();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the item's value-format constraint. It removes that constraint only if it is a
        /// regular-expression constraint whose text equals the given regex, ignoring case, then
        /// writes the edited constraint set back to the item; the caller still has to commit the
        /// item. A missing constraint, another constraint type or any exception makes the method
        /// return quietly, so this step never aborts a migration pass.
        /// </summary>
        private static void ResetRegexIfEqual(IAdmPropertyPatternItemClass item, string regex)
        {
            try
            {
                if (item == null) return;

                IAdmPropertyPatternConstraints constraints = item.GetConstraints();
                IAdmPropertyPatternConstraint constraint;
                try { constraint = constraints.GetConstraint(ADM_PROPERTYCONSTRAINTCATEGORY_ENUM.ADM_PROPERTYCONSTRAINTCATEGORY_VALUEFORMAT); }
                catch (DirectoryComException) { /* Constraint does not exist; nothing to fix. */ return; }
                if (constraint == null || constraint.Type != ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_REGEXP)
                    return;
                IAdmRegexpConstraint regexpConstraint = constraint as IAdmRegexpConstraint;
                if (regexpConstraint == null)
                    return;
                if (regex.Equals(regexpConstraint.RegularExpression, StringComparison.OrdinalIgnoreCase))
                {
                    constraints.Remove(ADM_PROPERTYCONSTRAINTCATEGORY_ENUM.ADM_PROPERTYCONSTRAINTCATEGORY_VALUEFORMAT);
                    item.SetConstraints(constraints);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds a username pattern item carrying the stored attributes of src. The source cache
        /// is purged and reloaded with only the listed attributes, so just those are copied.
        /// CreateEx makes the new child in the same item collection, and the new item is not
        /// committed here.
        /// </summary>
        private static IAdmUsernamePropertyPatternItem CloneUsernameItem(IAdmCollection items, IAdmPropertyPatternItemClass src)
        {
            IAdmPropertyList srcAdmiPropertyList = (IAdmPropertyList)src;
            srcAdmiPropertyList.PurgePropertyList();
            ((IADs)src).GetInfoEx(new object[]
            {
                "adm-AttributeName",
                "adm-PropertyDefaultValue",
                "adm-PropertyDefaultValueType",
                "adm-IsPropertyRequired",
                "adm-PropertyConstraints",
                "adm-GenerateDefaultValueDuringCreating",
                "adm-GenerateDefaultValueDuringEditing",
                "adm-UsernameDomainSelectionOptions",
                "adm-HintText",
                "adm-PropertyInfoMode",
                "adm-HelpText",
            }, 0);

            IAdmUsernamePropertyPatternItem dst = (IAdmUsernamePropertyPatternItem)items.CreateEx("adm-UsernamePropertyPatternItem");
            IAdmPropertyList dstAdmiPropertyList = (IAdmPropertyList)dst;

            srcAdmiPropertyList.CopyTo(dstAdmiPropertyList);

            // CopyTo only copies the cached entries. Each entry is then put back with
            // ADS_PROPERTY_UPDATE, so the caller's SetInfo writes it as a replacement value on the
            // new object.
            for (int i = 0; i < dstAdmiPropertyList.PropertyCount; i++)
            {
                IADsPropertyEntry propertyEntry = (IADsPropertyEntry)dstAdmiPropertyList.Item(i);
                propertyEntry.ControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;
                dstAdmiPropertyList.PutPropertyItem(propertyEntry);
            }

            return dst;
        }

        /// <summary>
        /// A separate upgrade step gated the same way on its own version check. It has no try
        /// block, so an exception here propagates to the caller's Init.
        /// </summary>
        internal static void MigrateTo20262(InitializationContext context)
        {
            if (!context.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20262)) return;

            foreach (AdmSearchResult searchResult in PropertyPatternsQueries.GetPropertyPatterns("user", Array.Empty<string>(), false, false))
            {
                IAdmPropertyPattern propertyPattern = AdmObjectBinder.BindToObject(searchResult, null, false) as IAdmPropertyPattern;
                if (propertyPattern == null) continue;
                RemoveMailboxStorageItems(propertyPattern);
            }
        }

        private static void RemoveMailboxStorageItems(IAdmPropertyPattern pattern)
        {
            // Matching items are gathered first and removed afterwards, so the collection is not
            // changed while it is being enumerated. A pattern without such items is left alone.
            var items = new List<IAdmPropertyPatternItem>();
            foreach (IAdmPropertyPatternItem item in pattern.Items)
            {
                string itemClassName = AdsiHelper.GetObjectClassName((IAdmObject)item);
                if (StringComparer.OrdinalIgnoreCase.Equals(itemClassName, "adm-MailboxStoragePropertyPatterntItem"))
                {
                    items.Add(item);
                }
            }

            if (items.Count > 0)
            {
                foreach (var item in items)
                {
                    pattern.Items.Remove(item);
                }
            }
        }
    }
}
