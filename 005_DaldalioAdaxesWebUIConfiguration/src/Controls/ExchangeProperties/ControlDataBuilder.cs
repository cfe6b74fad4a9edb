/*
 * Chooses which part of WinPropTree a control edits and builds a fresh ControlData for it.
 * GetSubset maps either a directory object type name or a RecipientType to one of the predefined
 * BNode trees. For pairs that tree with a new ExchangePropertiesElement, which Set passes through
 * BNode.Set before returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties
{
    class ControlDataBuilder
    {
        #region Predefined Subsets

        /// <summary>
        /// Type matching ignores case, so "User" or "GROUP" pick the same subsets as their
        /// lowercase forms.
        /// </summary>
        private static readonly StringComparer cmp = System.StringComparer.OrdinalIgnoreCase;

        private static readonly HashSet<string> userObjectTypes =
            new HashSet<string>(cmp) { "user", "inetOrgPerson" };

        private static bool IsUserObjectType(string objectType)
        {
            return userObjectTypes.Contains(objectType);
        }

        private static bool IsContactObjectType(string objectType)
        {
            return cmp.Equals("contact", objectType);
        }

        private static bool IsGroupObjectType(string objectType)
        {
            return cmp.Equals("group", objectType);
        }

        public static BNode GetSubset(string objectType)
        {
            if (IsUserObjectType(objectType))
                return WinPropTree.SectionsUserMailboxEnabled;

            if (IsContactObjectType(objectType))
                return WinPropTree.UserContactMailEnabled;

            if (IsGroupObjectType(objectType))
                return WinPropTree.GroupMailEnabled;

            // Any unmatched type, such as "computer", gets the full All tree.
            return WinPropTree.All;
        }

        public static BNode GetSubset(RecipientType props)
        {
            switch (props)
            {
                case RecipientType.MailboxEnabledUser: return WinPropTree.UserMailboxEnabled;
                case RecipientType.MailEnabledContact: case RecipientType.MailEnabledUserAndContact: case RecipientType.MailEnabledUser: return WinPropTree.UserContactMailEnabled;
                case RecipientType.MailEnabledGroup: return WinPropTree.GroupMailEnabled;
                // Unlisted recipient types share the mailbox-enabled user tree. Users matched by
                // object type get SectionsUserMailboxEnabled instead.
                default: return WinPropTree.UserMailboxEnabled;
            }
        }

        #endregion

        public static ControlData For(RecipientType props)
        {
            return Set(new ControlData
            {
                Bag = new ExchangePropertiesElement(),
                Subset = GetSubset(props)
            });
        }

        private static ControlData Set(ControlData data)
        {
            // The whole All tree is passed, not data.Subset, so the bag goes through this call
            // over every property whatever subset was chosen.
            BNode.Set(WinPropTree.All, data.Bag, true);

            return data;
        }
    }

}
