/*
 * Lists directory objects that match a letter of a chosen alphabet. The user picks a language, a
 * letter, object types in CBPanel and a container in the directory drop-down, and InitGrid turns
 * these into the grid's base path, subtree scope and filter. The selected letter is kept in
 * control state, and the language and checked types are kept in cookies. Path, letter and page
 * index travel in the query string: InitFromQueryString reads them on the first request, and
 * OnPreRender writes them back as the grid's return URL. OnLoad rebinds the letters on every
 * request and refreshes the grid whenever a letter is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.UserControls.Search;
using Daldalio.Adaxes.Web.UI.Utils;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls.Search
{
	public partial class AlphabeticalSearchControl : UserControlBase
	{
		private const string cookieKeySelectedLanguage = "selectedLanguage";

		/// <summary>
		/// '\0' means no letter is chosen; that value is neither saved in control state nor used to
		/// search.
		/// </summary>
		private char selectedChar;

		#region WebControls.

		protected override void OnInit(EventArgs e)
		{
			Page.RegisterRequiresControlState(this);
			base.OnInit(e);

			if (!IsPostBack)
			{
				// Only the first request restores checked types from the cookie; on postbacks
				// CBPanel reads them from the form. CBPanel's own Init, which builds its
				// checkboxes, runs before this one.
				CBPanel.LoadSelectedCheckBoxesFromCookie();
			}

			DirectoryDropDownList.DropDownListWidth = new Unit(250, UnitType.Pixel);
			ManagedDomainCache mdc = new ManagedDomainCache(ExecutionContext.NearestService);
			DirectoryDropDownList.SetRootDomains(mdc.GetDomains(true), String.Empty);

			LettersRepeater.ItemDataBound += LettersRepeater_ItemDataBound;
			LettersRepeater.ItemCommand += LettersRepeater_ItemCommand;

			LanguagesDropDownList.SelectedIndexChanged += LanguagesDropDownList_SelectedIndexChanged;
			LanguagesDropDownList.DataValueField = "LanguageName";
			LanguagesDropDownList.DataTextField = "LanguageName";
			// The language list is rebound on every Init. A cookie value then preselects the
			// language, and on postbacks the posted selection replaces it later in the lifecycle.
			LanguagesDropDownList.DataSource = SearchSettingsSection.ReadOnlyInstance.Alphabets;
			LanguagesDropDownList.DataBind();
			HttpCookie cookie = Request.Cookies[cookieKeySelectedLanguage];
			if (cookie != null && !String.IsNullOrEmpty(cookie.Value))
			{
				try
				{
					LanguagesDropDownList.SelectedValue = cookie.Value;
				}
				catch (ArgumentOutOfRangeException)
				{
					// This may happen if the value written into the cookie
					// is corrupted or configuration has changed.
				}
			}

			Grid.AutoGenerateFavoriteTriggers = (ExecutionContext.CurrentUser.AdmObject != null);

			Grid.SetVisibleColumns("Description", "Parent");

			Page.PreRenderComplete += Page_PreRenderComplete;

			if (!Page.IsPostBack)
			{
				InitFromQueryString();
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			BindAlphabetRepeater();

			// On postbacks, selectedChar has already been restored from control state, which loads
			// before Load.
			if (selectedChar != '\0')
			{
				InitGrid();
			}
			else
			{
				Grid.NoObjectsMessage = SearchStrings.ChooseLetter;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			Dictionary<String, String> queryParams = new Dictionary<string, string>();
			if (!String.IsNullOrEmpty(Grid.SearchBaseObjectPath))
			{
				queryParams.Add("path", Grid.SearchBaseObjectPath);
			}
			// The letter is always included and pageIndex only when it is not zero. For example,
			// PageIndex 2 for letter B gives letter=B&pageIndex=2 plus any path.
			queryParams.Add("letter", selectedChar.ToString(CultureInfo.InvariantCulture));
			if (Grid.PageIndex != 0)
			{
				queryParams.Add("pageIndex",
					Grid.PageIndex.ToString(CultureInfo.InvariantCulture));
			}
			Grid.ReturnUrl = ResolveUrl(UrlBuilder.BuildUrl("~/SearchAlphabetical.aspx", queryParams));
		}

		protected override void LoadControlState(object savedState)
		{
			if (savedState != null)
			{
				selectedChar = (char)savedState;
			}
		}

		protected override object SaveControlState()
		{
			// Returning null when no letter is chosen makes LoadControlState leave selectedChar at
			// '\0'.
			if (selectedChar == '\0')
			{
				return null;
			}

			return selectedChar;
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			// Fills in the generic message only when no more specific one has been set.
			if (String.IsNullOrEmpty(Grid.NoObjectsMessage))
			{
				Grid.NoObjectsMessage = Strings.NoObjectsFound;
			}
		}

		#endregion

		#region Utils.

		private void BindAlphabetRepeater()
		{
			string language = LanguagesDropDownList.SelectedValue;
			IList<char> alphabet = SearchSettingsSection.ReadOnlyInstance.Alphabets.GetAlphabet(language).Letters.ToCharArray();
			LettersRepeater.DataSource = alphabet;
			LettersRepeater.DataBind();
		}

		private string BuildSearchFilter()
		{
			// With no object types or no letter, returns the negation of (objectClass=*), which
			// matches no object, and sets a grid message saying what is missing.
			ICollection<string> objectClasses = CBPanel.GetSelectedObjectTypes();
			if (objectClasses.Count == 0)
			{
				Grid.NoObjectsMessage = Strings.SpecifySearchObjectTypes;
				return FilterBuilder.CreateNegation("(objectClass=*)");
			}

			if (selectedChar == '\0')
			{
				Grid.NoObjectsMessage = SearchStrings.ChooseLetter;
				return FilterBuilder.CreateNegation("(objectClass=*)");
			}

			// Otherwise it ANDs an OR of objectCategory terms, one per selected type, with an anr
			// term on the single letter. For example, types user and group with letter K search
			// both categories for ambiguous-name matches on K.
			StringBuilder resultBuilder = new StringBuilder();
			resultBuilder.Append("(&");
			resultBuilder.Append(FilterBuilder.CreateOrred("objectCategory", objectClasses));
			resultBuilder.Append(FilterBuilder.Create("anr", new String(selectedChar, 1)));
			resultBuilder.Append(")");

			return resultBuilder.ToString();
		}

		private void InitGrid()
		{
			string rootObjPath = DirectoryDropDownList.SelectedObjectPath;
			if (StringComparer.OrdinalIgnoreCase.Equals(
					DirectoryObjectInfoDalc.RootAdsPath.ToString(),
					rootObjPath))
			{
				rootObjPath = String.Empty;
			}

			Grid.SearchBaseObjectPath = rootObjPath;
			Grid.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			Grid.SearchFilter = BuildSearchFilter();
		}

		private void InitFromQueryString()
		{
			string queryPath = Request.QueryString["path"];
			if (!String.IsNullOrEmpty(queryPath))
			{
				DirectoryDropDownList.SelectedObjectPath = queryPath;
			}

			string letter = Request.QueryString["letter"];
			if (!String.IsNullOrEmpty(letter))
			{
				// Only the first character of "letter" is used.
				selectedChar = letter[0];
			}

			string pageIndex = Request.QueryString["pageIndex"];
			int pageIndexInt;
			// A missing or non-numeric pageIndex leaves the grid's page unchanged.
			if (!String.IsNullOrEmpty(pageIndex) && Int32.TryParse(pageIndex,
				NumberStyles.Integer, CultureInfo.InvariantCulture, out pageIndexInt))
			{
				Grid.PageIndex = pageIndexInt;
			}
		}

		#endregion

		#region Event handlers.

		private void LettersRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			// Gives the chosen letter its own CSS class and the first item an extra "firstLetter"
			// class; the command argument carries the letter back to ItemCommand.
			char letter = (char) e.Item.DataItem;

			Panel letterPanel = (Panel) e.Item.FindControl("LetterPanel");
			if (letter == selectedChar)
			{
				letterPanel.CssClass = "selectedLetterPanel";
			}
			else
			{
				letterPanel.CssClass = "letterPanel";
			}

            if (e.Item.ItemIndex == 0)
            {
                letterPanel.CssClass += " firstLetter";
            }

			LinkButton letterLink = (LinkButton) e.Item.FindControl("LetterLink");
			letterLink.Text = letter.ToString(CultureInfo.CurrentCulture);
			letterLink.CommandArgument = letter.ToString(CultureInfo.InvariantCulture);
		}

		private void LettersRepeater_ItemCommand(object source, RepeaterCommandEventArgs e)
		{
			string letter = (string) e.CommandArgument;
			if (String.IsNullOrEmpty(letter))
			{
				return;
			}

			// Rebinding lets ItemDataBound move the highlight to the new letter. The grid then
			// restarts at page 0, and the current type choice is stored in the cookie read on
			// later first requests.
			selectedChar = letter[0];
			LettersRepeater.DataBind();

			Grid.PageIndex = 0;
			InitGrid();

			CBPanel.SaveSelectedCheckBoxesInCookie();
		}

		private void LanguagesDropDownList_SelectedIndexChanged(object sender, EventArgs e)
		{
			HttpCookie cookie = new HttpCookie(
				cookieKeySelectedLanguage, LanguagesDropDownList.SelectedValue);
			// Keeps the language choice for one year, and the new alphabet and grid take effect at
			// once.
			cookie.Expires = DateTime.Now.AddYears(1);
			Response.Cookies.Add(cookie);

			BindAlphabetRepeater();
			InitGrid();
		}

		private void Page_PreRenderComplete(object sender, EventArgs e)
		{
			// Runs after every control's PreRender, so the separator shows only when the grid
			// ended up empty.
			Separator.Visible = Grid.IsEmpty;
		}

		#endregion
    }
}
