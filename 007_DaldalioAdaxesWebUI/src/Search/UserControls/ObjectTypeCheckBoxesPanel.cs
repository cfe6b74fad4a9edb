/*
 * Shows one check box for each configured search-for item that is visible for the current search
 * type, and turns the checked boxes into a list of object types. Check boxes are created in OnInit
 * by binding the repeater, whose ItemDataBound handler fills visibleCheckBoxes. The selection
 * methods read that list, so OnInit must have run before they are called. Each check box value
 * holds its item's object types as lower-case text, which is converted back into type names when
 * read. When only one check box is visible, it always counts as selected and the panel is hidden.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Search.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.Search.UserControls
{
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Search/ObjectTypeCheckBoxesPanel.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.ObjectTypeCheckBoxesPanel")]
    [ValidationProperty("Value")]
    public class ObjectTypeCheckBoxesPanel : Common.UserControls.ScriptUserControlBase
    {
        #region Controls

        protected Panel MainPanel;
        protected Repeater MainRepeater;

        #endregion //Controls

        #region Properties

        /// <summary>
        /// Name of the cookie used by LoadSelectedCheckBoxesFromCookie and
        /// SaveSelectedCheckBoxesInCookie.
        /// </summary>
        public string CheckedObjectTypesCookieName
        {
            set
            {
                checkedObjectTypesCookieName = value;
            }
            get
            {
                return checkedObjectTypesCookieName;
            }
        }

        public SearchType SearchType
        {
            set
            {
                // Changing the type after the check boxes were built rebuilds them for the new
                // type. Before that, the new type is simply used when OnInit builds them.
                if (searchType != value)
                {
                    searchType = value;
                    if (visibleCheckBoxes != null)
                    {
                        visibleCheckBoxes = null;
                        InitCheckBoxes();
                    }
                }
            }
            get
            {
                return searchType;
            }
        }

        /// <summary>
        /// Converts between one string and the sorted, de-duplicated object-type list using
        /// StringArrayConverter in both directions; setting it checks the matching boxes.
        /// </summary>
        public string Value
        {
            set
            {
                StringArrayConverter converter = new StringArrayConverter();
                string[] colsarr = (string[])converter.ConvertFrom(value);
                SetSelectedObjectTypes(colsarr);
            }
            get
            {
                StringArrayConverter converter = new StringArrayConverter();
                return converter.ConvertToString(GetSelectedObjectTypes());
            }
        }

        #endregion //Properties

        #region Fields

        private string checkedObjectTypesCookieName;
        /// <summary>
        /// Holds only the visible check boxes and is filled during repeater binding; it stays null
        /// until InitCheckBoxes runs.
        /// </summary>
        private List<HtmlInputCheckBox> visibleCheckBoxes;
        private SearchType searchType;

        #endregion //Fields

        #region Methods

        public string[] GetSelectedObjectTypes()
        {
            List<string> objectTypes = new List<string>();
            // Groups are flattened and sorted ignoring case, then equal neighbours are removed.
            // Walking from the end keeps RemoveAt from shifting entries not yet visited. Example:
            // groups [user, contact] and [User] sort to contact, user, User and reduce to contact
            // plus one of the two user spellings.
            IList<string[]> types = GetSelectedObjectTypesGrouped();
            for (int i = 0; i < types.Count; ++i)
            {
                objectTypes.AddRange(types[i]);
            }
            objectTypes.Sort(StringComparer.OrdinalIgnoreCase);
            for (int i = objectTypes.Count - 1; i > 0; --i)
            {
                string nextTypeInList = objectTypes[i];
                string currTypeInList = objectTypes[i - 1];
                if (StringComparer.OrdinalIgnoreCase.Equals(nextTypeInList, currTypeInList))
                {
                    objectTypes.RemoveAt(i);
                }
            }
            return objectTypes.ToArray();
        }

        public IList<string[]> GetSelectedObjectTypesGrouped()
        {
            List<string[]> selectedObjectTypes = new List<string[]>();
            StringArrayConverter converter = new StringArrayConverter();
            // A single visible check box always counts as selected, whatever its Checked state;
            // otherwise only checked boxes add their group.
            if (visibleCheckBoxes.Count == 1)
            {
                selectedObjectTypes.Add((string[])
                    converter.ConvertFrom(visibleCheckBoxes[0].Value));
            }
            else
            {
                foreach (HtmlInputCheckBox checkbox in visibleCheckBoxes)
                {
                    if (checkbox.Checked)
                    {
                        selectedObjectTypes.Add((string[])converter.ConvertFrom(checkbox.Value));
                    }
                }
            }
            // The returned list is a read-only wrapper.
            return selectedObjectTypes.AsReadOnly();
        }

        public void LoadSelectedCheckBoxesFromCookie()
        {
            HttpCookie cookie = Request.Cookies[CheckedObjectTypesCookieName];
            // A missing or empty cookie leaves the current check boxes as they are.
            if (cookie == null)
            {
                return;
            }
            string colsValue = cookie.Value;
            if (!string.IsNullOrEmpty(colsValue))
            {
                Value = colsValue;
            }
        }

        public void SaveSelectedCheckBoxesInCookie()
        {
            string[] controls = GetSelectedObjectTypes();

            StringArrayConverter converter = new StringArrayConverter();
            // No expiry is set, so the cookie lasts only for the browser session; it is scoped to
            // the application's cookie path.
            HttpCookie cookie = new HttpCookie(CheckedObjectTypesCookieName,
                (string)converter.ConvertTo(controls, typeof(string)));
            cookie.Path = HtmlUtils.GetCurrentAppCookiePath(HttpContextImpl.GetCurrent(Context), false);
            Response.Cookies.Add(cookie);
        }

        public void SetSelectedObjectTypes(string[] objectTypes)
        {
            if (objectTypes == null)
            {
                throw new ArgumentNullException("objectTypes");
            }
            // With a single visible check box the input is ignored, because that box always counts
            // as selected.
            if (visibleCheckBoxes.Count == 1)
            {
                return;
            }

            StringArrayConverter converter = new StringArrayConverter();
            // Sorts the caller's array in place with the same comparer that BinarySearch uses
            // below, which binary search requires.
            Array.Sort(objectTypes, StringComparer.OrdinalIgnoreCase);

            foreach (HtmlInputCheckBox checkbox in visibleCheckBoxes)
            {
                string[] checkBoxObjectTypes = (string[])
                    converter.ConvertFrom(checkbox.Value);
                // Each box is cleared first and checked if any one of its object types appears in
                // the list, so boxes with no match end up unchecked.
                checkbox.Checked = false;
                foreach (string type in checkBoxObjectTypes)
                {
                    if (Array.BinarySearch(objectTypes, type, StringComparer.OrdinalIgnoreCase) >= 0)
                    {
                        checkbox.Checked = true;
                        break;
                    }
                }
            }
        }

        #endregion //Methods

        #region Protected Members

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            MainRepeater.ItemDataBound += MainRepeater_ItemDataBound;
            // The handler must be attached before InitCheckBoxes binds the repeater, because
            // binding is what adds entries to visibleCheckBoxes.
            InitCheckBoxes();
        }

        #endregion //Protected Members

        #region Private Members

        private void InitCheckBoxes()
        {
            // A new list is created on each call, so rebuilding after a search type change drops
            // the check boxes from the earlier binding.
            visibleCheckBoxes = new List<HtmlInputCheckBox>(WebInterfaceSection.ReadOnlyInstance.SearchComponent.SearchForItems.Count);
            MainRepeater.DataSource = WebInterfaceSection.ReadOnlyInstance.SearchComponent.SearchForItems;
            MainRepeater.DataBind();
            if (visibleCheckBoxes.Count == 1)
            {
                visibleCheckBoxes[0].Checked = true;
                // A lone check box is checked and the panel is hidden with display:none. Otherwise
                // the style is removed, so a panel hidden earlier becomes visible again.
                MainPanel.Style[HtmlTextWriterStyle.Display] = "none";
            }
            else
            {
                MainPanel.Style.Remove(HtmlTextWriterStyle.Display);
            }
        }

        private void MainRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no search-for item, so they are skipped.
            if (e.Item.ItemType != ListItemType.Item &&
                e.Item.ItemType != ListItemType.AlternatingItem)
            {
                return;
            }
            SearchForItemElement itemDescr = (SearchForItemElement)e.Item.DataItem;
            bool visible = false;
            bool checked1 = false;
            // A search type not handled by this switch leaves the item hidden.
            switch (SearchType)
            {
                case SearchType.Simple:
                    visible = itemDescr.VisibleForSimpleSearch;
                    checked1 = itemDescr.DefaultForSimpleSearch;
                    break;

                case SearchType.Quick:
                    visible = itemDescr.VisibleForQuickSearch;
                    checked1 = itemDescr.DefaultForQuickSearch;
                    break;

                case SearchType.Alphabetical:
                    visible = itemDescr.VisibleForAlphabeticalSearch;
                    checked1 = itemDescr.DefaultForAlphabeticalSearch;
                    break;
            }
            if (!visible)
            {
                e.Item.Visible = false;
                return;
            }
            HtmlInputCheckBox checkbox = (HtmlInputCheckBox)e.Item.FindControl("ObjectTypeCheckBox");
            // The check box value stores the item's ObjectTypes text in lower case, which the
            // selection methods convert back into type names.
            checkbox.Value = itemDescr.ObjectTypes.ToString().ToLowerInvariant();
            visibleCheckBoxes.Add(checkbox);
            // On postback a box is checked only when the form posted a non-empty value for it; on
            // the first request the configured default applies.
            if (Page.IsPostBack)
            {
                if (!string.IsNullOrEmpty(Context.Request.Form[checkbox.UniqueID]))
                {
                    checkbox.Checked = true;
                }
            }
            else
            {
                checkbox.Checked = checked1;
            }
            HtmlControl label = (HtmlControl)e.Item.FindControl("CheckBoxLabel");
            // Ties the label to the check box so that clicking the label toggles it.
            label.Attributes["for"] = checkbox.ClientID;
            Localize title = (Localize)e.Item.FindControl("ObjectTypeLocalize");
            // An explicit title is used when present; otherwise the title is looked up by its
            // resource key.
            if (!string.IsNullOrEmpty(itemDescr.Title))
            {
                title.Text = itemDescr.Title;
            }
            else
            {
                title.Text = global::Daldalio.Adaxes.Web.Utils.GlobalResourceRetriever.Instance.GetResource(
                    itemDescr.TitleResourceKey);
            }
        }

        #endregion //Private Members
    }
}
