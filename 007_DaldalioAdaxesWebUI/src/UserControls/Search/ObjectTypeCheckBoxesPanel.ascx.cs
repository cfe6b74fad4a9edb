/*
 * Shows one checkbox per search item from the daldalio.adaxes/searchSettings configuration section
 * and reports which directory object types are checked. InitCheckBoxes, called from OnInit, binds
 * the repeater. Its ItemDataBound handler collects each checkbox, stores the item's types as a
 * lowercase list in the checkbox value, and sets the checked state from the posted form or from
 * the item's default for the current SearchType. GetSelectedObjectTypes flattens the checked lists
 * into one sorted list without duplicates, which Value joins for validation and the cookie methods
 * persist. All of these readers need OnInit to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls.Search
{
	[ValidationProperty("Value")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/UserControls/Search/ObjectTypeCheckBoxesPanelControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.ObjectTypeCheckBoxesPanelControl")]
	public partial class ObjectTypeCheckBoxesPanel : ScriptUserControlBase
	{
		private string checkedObjectTypesCookieName;
		/// <summary>
		/// Filled only during repeater binding, and null until InitCheckBoxes runs.
		/// </summary>
		private List<HtmlInputCheckBox> checkBoxes;
		private SearchType searchType;

		#region Properties.

		public string CheckedObjectTypesCookieName
		{
			get { return checkedObjectTypesCookieName; }
			set { checkedObjectTypesCookieName = value; }
		}

		public SearchType SearchType
		{
			get { return searchType; }

			set
			{
				// Changing the type after the checkboxes exist rebinds them, so on a first request
				// the defaults for the new type apply.
				if (searchType != value)
				{
					searchType = value;
					if (checkBoxes != null)
					{
						checkBoxes = null;
						InitCheckBoxes();
					}
				}
			}
		}

		public String Value
		{
			get
			{
				return String.Join(",", GetSelectedObjectTypes());
			}
		}

		#endregion

		public string[] GetSelectedObjectTypes()
		{
			List<string> result = new List<string>();
			IList<string[]> groupedObjectTypes = GetSelectedObjectTypesGrouped();
			for (int i = 0; i < groupedObjectTypes.Count; i++)
			{
				result.AddRange(groupedObjectTypes[i]);
			}
			result.Sort(StringComparer.OrdinalIgnoreCase);

			// Walks backward over the case-insensitively sorted list and drops each entry equal to
			// its predecessor. For example, checked lists [user, contact] and [User] sort to
			// contact, user, User and leave contact plus one user. Going backward keeps RemoveAt
			// from shifting items not yet visited.
			for (int i = result.Count - 1; i > 0; --i)
			{
				string current = result[i];
				string previous = result[i - 1];
				if (StringComparer.OrdinalIgnoreCase.Equals(current, previous))
				{
					result.RemoveAt(i);
				}
			}

			return result.ToArray();
		}

        public IList<string[]> GetSelectedObjectTypesGrouped()
        {
            List<string[]> result = new List<string[]>();

            StringArrayConverter arrayConverter = new StringArrayConverter();
            foreach (HtmlInputCheckBox checkBox in checkBoxes)
            {
                if (checkBox.Checked)
                {
                    result.Add((string[]) arrayConverter.ConvertFrom(checkBox.Value));
                }
            }

            return result.AsReadOnly();
        }

		public void LoadSelectedCheckBoxesFromCookie()
		{
			// Does nothing without a non-empty cookie. Otherwise each box is cleared and checked
			// again only if one of its types appears in the sorted cookie list.
			HttpCookie cookie = Request.Cookies[CheckedObjectTypesCookieName];
			if (cookie != null && !String.IsNullOrEmpty(cookie.Value))
			{
				StringArrayConverter arrayConverter = new StringArrayConverter();
				string[] selected = (string[])arrayConverter.ConvertFrom(cookie.Value);
				Array.Sort(selected, StringComparer.OrdinalIgnoreCase);

				foreach (HtmlInputCheckBox checkBox in checkBoxes)
				{
					string[] classes = (string[])arrayConverter.ConvertFrom(checkBox.Value);
					checkBox.Checked = false;

					foreach (string objectClass in classes)
					{
						if (Array.BinarySearch(selected, objectClass) >= 0)
						{
							checkBox.Checked = true;
							break;
						}
					}
				}
			}
		}

		public void SaveSelectedCheckBoxesInCookie()
		{
			string[] types = GetSelectedObjectTypes();
			StringArrayConverter arrayConverter = new StringArrayConverter();
			// No expiry is set, so this is a session cookie.
			HttpCookie cookie = new HttpCookie(
				CheckedObjectTypesCookieName,
				(string)arrayConverter.ConvertTo(types, typeof(string)));

			Response.Cookies.Add(cookie);
		}
		
		#region WebControls.

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			MainRepeater.ItemDataBound += MainRepeater_ItemDataBound;

			InitCheckBoxes();
		}

		#endregion

		#region Utils.

		private void InitCheckBoxes()
		{
			SearchSettingsSection settings = (SearchSettingsSection)
				ConfigurationManager.GetSection("daldalio.adaxes/searchSettings");
			// Capacity matches the configured item count, and the list is rebuilt on each call.
			checkBoxes = new List<HtmlInputCheckBox>(settings.SearchForItems.Count);
			MainRepeater.DataSource = settings.SearchForItems;
			MainRepeater.DataBind();
		}

		#endregion

		#region Event handlers.

		private void MainRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem)
			{
				return;
			}

			Panel containerPanel = (Panel) e.Item.FindControl("ContainerPanel");
			// Every item but the last gets the right-margin class.
			if (e.Item.ItemIndex < ((ICollection) MainRepeater.DataSource).Count - 1)
			{
				containerPanel.CssClass += " margin-right-2";
			}

			SearchForItemElement itemElement = (SearchForItemElement)e.Item.DataItem;

			HtmlInputCheckBox checkBox = (HtmlInputCheckBox)e.Item.FindControl("ObjectTypeCheckBox");
			checkBox.Value = itemElement.ObjectTypes.ToString().ToLowerInvariant();
			checkBoxes.Add(checkBox);

			// On postbacks the checked state comes straight from the posted form. A browser posts
			// a checkbox only when it is checked, so a non-empty value means checked.
			if(Page.IsPostBack)
			{
				if(!String.IsNullOrEmpty(Context.Request.Form[checkBox.UniqueID]))
				{
					checkBox.Checked = true;
				}
			}
			else
			{
				// On a first request the item's default for the current SearchType decides, and
				// any other SearchType leaves the box unchecked.
				switch(SearchType)
				{
					case SearchType.Simple:
						checkBox.Checked = itemElement.DefaultForSimpleSearch;
						break;

					case SearchType.Quick:
						checkBox.Checked = itemElement.DefaultForQuickSearch;
						break;

					case SearchType.Alphabetical:
						checkBox.Checked = itemElement.DefaultForAlphabeticalSearch;
						break;
				}
			}

			HtmlControl checkBoxLabel = (HtmlControl)e.Item.FindControl("CheckBoxLabel");
			// Ties the label to the checkbox so clicking the text toggles it.
			checkBoxLabel.Attributes["for"] = checkBox.ClientID;

			Localize typeLocal = (Localize)e.Item.FindControl("ObjectTypeLocalize");
			typeLocal.Text = GlobalResourceRetriever.GetResource(itemElement.TitleResourceKey);
		}
		
		#endregion
	}
}
