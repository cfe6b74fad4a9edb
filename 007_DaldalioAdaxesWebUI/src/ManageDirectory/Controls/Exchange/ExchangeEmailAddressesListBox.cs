/*
 * Renders a list box of Exchange e-mail addresses grouped by address type, with the SMTP group
 * first and the external-address group last, and adds CSS classes to rows for primary and invalid
 * addresses. Client state arrives as a serialized array of items. LoadClientState adds them to
 * Items but holds back the item in the external group, which it stores through ExternalAddress.
 * RenderContents then flags the first matching list entry as external and appends the stored item
 * just before the base control renders. Group order comes from GroupComparer, which
 * CreateSortedDictionary supplies.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.Utils;
using Constants = Resources.ManageDirectoryStrings;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    [ClientScriptComponentType("Daldalio.Adaxes.ExchangeEmailAddressesListBox")]
    [ValidationProperty("Value")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/ExchangeEmailAddressesListBox.js")]
    public class ExchangeEmailAddressesListBox : UI.Common.Controls.ListBox
    {
        #region Constants
        private const string defaultCssClass = "eMailAddrLBox";
        private const string primaryEmailAddressCssClass = "eMailAddrLBox-primaryAddr";
        private const string invalidEmailAddressCssClass = "eMailAddrLBox-invalidAddr";
        #endregion

        #region Fields
        private ExchangeEmailAddressesListBoxItem externalAddress;
        #endregion

        #region Public Members
        public ExchangeEmailAddressesListBoxItem ExternalAddress
        {
            get
            {
                return externalAddress;
            }
            set
            {
                //set to external group
                if (value != null)
                {
                    value.MakeMeExternal();
                }

                externalAddress = value;
            }
        }
        #endregion

        #region Overloaded Members

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // With no external address stored, rendering leaves Items untouched.
            if (externalAddress != null)
            {
                //find external addresses that are currently in the list 
                // and move them to the external group
                foreach (ExchangeEmailAddressesListBoxItem item in Items)
                {
                    if (StringComparer.CurrentCultureIgnoreCase.Equals(
                        item.Value, externalAddress.Value))
                    {
                        item.IsExternal = true;
                        break;
                    }
                }

                // The external item is appended only after the scan, so it is never compared
                // against itself.
                Items.Add(externalAddress);
            }

            base.RenderContents(writer);
        }

        protected override string CreateGroupDisplayName(string groupName)
        {
            if (ExchangeEmailAddressesListBoxItem.IsExternalAddressGroupName(groupName))
            {
                return global::Resources.ManageDirectoryStrings.ExternalEmailAddress;
            }

            // Any other group is shown upper-cased, so "smtp" becomes "SMTP".
            return groupName.ToUpper();
        }

        protected override void BuildRowCssClass(ListBoxItem item, StringBuilder cssClassBuilder)
        {
            base.BuildRowCssClass(item, cssClassBuilder);

            var exItem = item as ExchangeEmailAddressesListBoxItem;
            // Rows of other item types keep only the base classes.
            if (exItem == null)
            {
                return;
            }

            if (exItem.IsPrimary)
            {
                HtmlUtils.AddCssClass(cssClassBuilder, primaryEmailAddressCssClass);
            }

            if (!exItem.IsValid)
            {
                HtmlUtils.AddCssClass(cssClassBuilder, invalidEmailAddressCssClass);
            }
        }

        protected override SortedDictionary<string, List<ListBoxItem>> CreateSortedDictionary()
        {
            var comparer = new GroupComparer();
            return new SortedDictionary<string, List<ListBoxItem>>(comparer);
        }

        #region GroupComparer

        /// <summary>
        /// Orders group keys for the sorted dictionary.
        /// </summary>
        private class GroupComparer : Comparer<string>
        {
            public override int Compare(string x, string y)
            {
                // Starts from a case-insensitive invariant-culture comparison. The checks below
                // override it, and the SMTP checks run last. For example, Compare("X400", "smtp")
                // gives 1, and comparing the external group name with "X400" gives 1. Two "smtp"
                // keys fall through every override and compare as 0.
                var result = String.Compare(x, y, true, System.Globalization.CultureInfo.InvariantCulture);

                //put external to the bottom  
                if (ExchangeEmailAddressesListBoxItem.IsExternalAddressGroupName(x) &&
                    !ExchangeEmailAddressesListBoxItem.IsExternalAddressGroupName(y))
                {
                    result = 1;
                }

                if (!ExchangeEmailAddressesListBoxItem.IsExternalAddressGroupName(x) &&
                     ExchangeEmailAddressesListBoxItem.IsExternalAddressGroupName(y))
                {
                    result = -1;
                }

                //put SMTP  to the top  
                if (StringComparer.OrdinalIgnoreCase.Equals(x, "smtp") &&
                    !StringComparer.OrdinalIgnoreCase.Equals(y, "smtp"))
                {
                    result = -1;
                }

                if (!StringComparer.OrdinalIgnoreCase.Equals(x, "smtp") &&
                    StringComparer.OrdinalIgnoreCase.Equals(y, "smtp"))
                {
                    result = 1;
                }

                return result;
            }
        }

        #endregion

        #endregion

        #region Load/Save data
        protected override void LoadClientState(string source)
        {
            // Each deserialized item carries its own group, and that group decides whether the
            // item is the external one.
            var items = JavaScriptUtils.Deserialize<ExchangeEmailAddressesListBoxItem[]>(source);
            ExchangeEmailAddressesListBoxItem externalAddressItem = null;

            foreach (ExchangeEmailAddressesListBoxItem item in items)
            {
                if (item.IsInExternalAddressGroup)
                {
                    // If several items are in the external group, only the last one is kept, and
                    // none of them is added to Items.
                    externalAddressItem = item;
                    continue;
                }

                Items.Add(item);
            }

            // Assigning through the property after the loop runs the setter's external marking.
            // When no external item was sent, the stored value becomes null.
            ExternalAddress = externalAddressItem;
        }

        #endregion
    }
}
