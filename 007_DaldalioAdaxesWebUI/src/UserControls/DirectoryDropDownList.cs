/*
 * Builds a dropdown of directory locations (an optional "all domains" entry, one entry per managed
 * domain, plus any extra object chosen later) and pairs it with a browse rollup button rooted at
 * the same domains. SetRootDomains fills the list and must run before a selection can take effect.
 * A SelectedObjectPath assigned while the list is still empty is kept in a private field and
 * applied at the end of SetRootDomains. Selection is matched by ADS path, case-insensitively; a
 * path that matches no item is parsed and appended as a new item with the object's full name. The
 * client script component receives the dropdown element, the rollup button and the root path
 * string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/UserControls/DirectoryDropDownList.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.DirectoryDropDownList")]
    public class DirectoryDropDownList : ScriptUserControlBase
    {
        /// <summary>
        /// Appends items to whatever the list already holds. Whether the all-directory entry comes
        /// first depends on ShowAllDirectoryItem at call time. Each domain item shows the domain
        /// name and carries the domain's ADS path built from its name and default naming context.
        /// The entry matching selectedDomain (ordinal, case-insensitive) is marked selected. A
        /// selectedObjectPath stored earlier then overrides it through SetSelectedValue.
        /// </summary>
        public void SetRootDomains(
            ICollection<ManagedDomain> domains,
            string selectedDomain)
        {
            if (domains == null)
            {
                throw new ArgumentNullException("domains");
            }

            if (ShowAllDirectoryItem)
            {
                DropDownList.Items.Add(CreateAllDirectoryItem());
            }

            // One tree root, expanded and listing every passed domain by name, is handed to the
            // browse button so that browsing covers the same domains as the dropdown.
            ActiveDirectoryRoot root = new ActiveDirectoryRoot();
            root.Icon = "activedirectory.small.png";
            root.Expanded = true;

            List<string> rootDomains = new List<string>(domains.Count);
            foreach (ManagedDomain domain in domains)
            {
                AdsPath domainPath = new AdsPath(domain.Name, domain.DefaultNamingContext);
                ListItem domainItem = new ListItem(domain.Name, domainPath.ToString());
                if (StringComparer.OrdinalIgnoreCase.Equals(domain.Name, selectedDomain))
                {
                    domainItem.Selected = true;
                }

                DropDownList.Items.Add(domainItem);
                rootDomains.Add(domain.Name);
            }

            root.Domains = rootDomains.ToArray();
            BrowseDirectoryButton.Roots.Add(root);
            // A SelectedObjectPath set while the list was empty is applied only here, after the
            // items exist, because SetSelectedValue needs the items to match against.
            if (selectedObjectPath != null)
            {
                SetSelectedValue(selectedObjectPath);
            }
        }

        #region Properties

        [DefaultValue(typeof(Unit), "")]
        public Unit DropDownListWidth
        {
            get { return DropDownList.Width; }
            set { DropDownList.Width = value; }
        }
        
        /// <summary>
        /// Only Left and Right are accepted; any other value throws. The resizable grip offset is
        /// set to -3 for Left and +3 for Right.
        /// </summary>
        [DefaultValue(HorizontalPosition.Right)]
        public HorizontalPosition RollupButtonDirection
        {
            get { return BrowseDirectoryButton.HorizontalPosition; }

            set
            {
                switch (value)
                {
                    case HorizontalPosition.Left:
                    case HorizontalPosition.Right:
                        BrowseDirectoryButton.HorizontalPosition = value;
                        if (value == HorizontalPosition.Left)
                        {
                            BrowseDirectoryButton.ResizableGripOffsetX = -3;
                        }
                        else
                        {
                            BrowseDirectoryButton.ResizableGripOffsetX = 3;
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
            }
        }

        [DefaultValue("")]
        public string SelectedObjectPath
        {
            get
            {
                // On a visible postback the raw posted value for the dropdown is read from the
                // form instead of the control's SelectedValue.
                if (IsPostBack && Visible)
                {
                    return Request.Form[DropDownList.UniqueID];
                }

                return DropDownList.SelectedValue;
            }

            set
            {
                // While there are no items yet, the value is only stored and waits for
                // SetRootDomains.
                if (DropDownList.Items.Count == 0)
                {
                    selectedObjectPath = value;
                    return;
                }

                SetSelectedValue(value);
            }
        }

        /// <summary>
        /// Stored in view state and defaults to true. Toggling it on a filled list inserts or
        /// removes the all-directory item at index 0, checked with IsAllDirectoryPath so it is
        /// never duplicated or removed twice. On an empty list only the flag changes, and
        /// SetRootDomains reads it later.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowAllDirectoryItem
        {
            get { return ViewStateAccessor.GetValue<bool>("ShowAllDirectoryItem", true); }

            set
            {
                if (value != ShowAllDirectoryItem)
                {
                    ViewStateAccessor.SetValue("ShowAllDirectoryItem", value);
                    if (!value)
                    {
                        if (DropDownList.Items.Count > 0 &&
                            IsAllDirectoryPath(DropDownList.Items[0].Value))
                        {
                            DropDownList.Items.RemoveAt(0);
                        }
                    }
                    else
                    {
                        if (DropDownList.Items.Count > 0 &&
                            !IsAllDirectoryPath(DropDownList.Items[0].Value))
                        {
                            DropDownList.Items.Insert(0, CreateAllDirectoryItem());
                        }
                    }
                }
            }
        }
        #endregion

        #region Overrides

        protected override void BuildScriptDescriptor(
            ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);
            descriptor.AddElementProperty(
                "dropDownList", DropDownList.ClientID);
            descriptor.AddComponentProperty(
				"rollupButton", BrowseDirectoryButton.ClientID);
            // The root ADS path string is sent to the client as the only entry of pathsToNotAdd.
            descriptor.AddProperty(
				"pathsToNotAdd", new string[] { DirectoryObjectInfoDalc.RootAdsPath.ToString() });
        }
        #endregion

        /// <summary>
        /// The all-directory item's value is the root ADS path string; IsAllDirectoryPath
        /// recognises it by comparing against the same string, ignoring case.
        /// </summary>
        private static ListItem CreateAllDirectoryItem()
        {
            return new ListItem(Resources.Strings.AllDomains, DirectoryObjectInfoDalc.RootAdsPath.ToString());
        }

        private static bool IsAllDirectoryPath(string path)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(path, DirectoryObjectInfoDalc.RootAdsPath.ToString());
        }

        /// <summary>
        /// First looks for an existing item whose value equals the given path, ignoring case, and
        /// selects the first match. Otherwise it parses the value as an AdsPath and appends an item
        /// labelled with the object's full name, then selects that last item. A value that fails to
        /// parse raises FormatException, which is swallowed, so the current selection stays as it
        /// was.
        /// </summary>
        private void SetSelectedValue(string value)
        {
            for (int i = 0; i < DropDownList.Items.Count; i++)
            {
                ListItem item = DropDownList.Items[i];
                if (StringComparer.OrdinalIgnoreCase.Equals(item.Value, value))
                {
                    DropDownList.SelectedIndex = i;
                    return;
                }
            }

            try
            {
                AdsPath path = new AdsPath(value);
                ListItem item = new ListItem(AdsiHelper.GetObjectFullName(path), value);
                DropDownList.Items.Add(item);
                DropDownList.SelectedIndex = DropDownList.Items.Count - 1;
            }
            catch (FormatException)
            {
            }
        }
        /// <summary>
        /// Holds a path assigned before the list had items; SetRootDomains reads it after filling
        /// the list.
        /// </summary>
        private string selectedObjectPath = null;

        protected DropDownList DropDownList;
        protected BrowseDirectoryRollupButton BrowseDirectoryButton;
    }
}
