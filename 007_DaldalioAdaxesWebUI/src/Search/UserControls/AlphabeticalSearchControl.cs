/*
 * Runs a letter-based directory search. The user picks a base object, a set of object types and
 * one letter from an alphabet chosen by language, and the grid searches for entries matching that
 * letter. The selected letter survives postbacks in control state and is written to and read from
 * the query string for history navigation. The language and object-type choices are kept in
 * cookies. The grid is set up on the first request; after that, the letter, language and
 * history-navigation paths each update state and then call InitGrid.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Search.UserControls
{
    [ClientScriptReference(ScriptFilePath="~/ClientSide/Search/AlphabeticalSearchControl.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.AlphabeticalSearchControl")]
    public class AlphabeticalSearchControl : Common.UserControls.ScriptUserControlBase, IQueryStringStateClient
    {
        /// <summary>
        /// Name of the cookie that remembers the chosen alphabet language between visits.
        /// </summary>
        private const string cookieKeySelectedLanguage = "selectedLanguage";
        #region Controls

        protected Common.Controls.DirectorySearchBaseObjectEditor BOEditor;
        protected UpdatePanel GridUpdatePanel;
        protected Panel LettersPanel;
        protected Repeater LettersRepeater;
        protected DropDownList LanguagesDropDownList;
        protected Panel ObjectTypeCheckBoxesPanel;
        protected ObjectTypeCheckBoxesPanel CBPanel;
        protected Common.Controls.PanelWithoutID Separator;
        protected DirectoryGridView Gr;

        #endregion //Controls

        #region Fields

        /// <summary>
        /// The chosen letter. '\0' means no letter is chosen, which blocks the search and is never
        /// saved to control state or the query string.
        /// </summary>
        private char selectedChar;

        #endregion //Fields

        #region IQueryStringStateClient Members

        public string QueryStringControlKey
        {
            get { return null; }
        }

        public void LoadQueryStringState(NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }
            // State is applied only on a first request or during history navigation. On a first
            // request, missing parameters leave the defaults. History navigation instead resets
            // them: the path goes back to the directory root and the letter to none.
            if (!Page.IsPostBack || forAsyncNavigating)
            {
                AdsPath adsPath = QueryStringUtils.GetAdsPathParameter(state, HttpContextImpl.GetCurrent(Context));
                if (adsPath != null)
                {
                    BOEditor.SelectedObjectPath = adsPath.ToString();
                }
                else if (forAsyncNavigating)
                {
                    BOEditor.SelectedObjectPath =
                        DirectoryObjectSearcher.RootAdsPath.ToString();
                }

                string letter = state["letter"];
                if (!string.IsNullOrEmpty(letter))
                {
                    selectedChar = letter[0];
                }
                else if (forAsyncNavigating)
                {
                    selectedChar = '\0';
                }

                if (forAsyncNavigating)
                {
                    // Object types are restored only for history navigation, and they are also
                    // saved to the cookie so the restored choice persists.
                    string objectTypes = state["objectTypes"];
                    if (objectTypes != null)
                    {
                        CBPanel.Value = objectTypes;
                        CBPanel.SaveSelectedCheckBoxesInCookie();
                    }
                    // The repeater is rebound so the highlighted letter follows the restored
                    // selection, and then the grid searches with the restored state.
                    BindAlphabetRepeater();
                    InitGrid();

                    ScriptManager sm = ScriptManager.GetCurrent(Page);
                    if (sm != null)
                    {
                        // Sends the restored path to the client as a data item tied to the base
                        // object editor.
                        sm.RegisterDataItem(BOEditor, BOEditor.SelectedObjectPath);
                    }
                }
            }
        }

        public void SaveQueryStringState(NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }
            // The path is always written. The letter is written only when one is chosen, and
            // object types only for history navigation, matching what LoadQueryStringState reads
            // back.
            state.Add("path", BOEditor.SelectedObjectPath);
            if (selectedChar != '\0')
            {
                state.Add("letter", selectedChar.ToString(CultureInfo.InvariantCulture));
            }
            if (forAsyncNavigating)
            {
                string cols = CBPanel.Value;
                if (!string.IsNullOrEmpty(cols))
                {
                    state.Add("objectTypes", cols);
                }
            }
        }

        #endregion //IQueryStringStateClient Members

        #region Methods

        #region Protected Overriden

        protected override void OnInit(EventArgs e)
        {
            // Registering for control state lets selectedChar survive postbacks through
            // LoadControlState and SaveControlState, even when view state is off.
            Page.RegisterRequiresControlState(this);
            base.OnInit(e);

            if (!IsPostBack)
            {
                // The cookie selection is applied only on the first request; on postbacks the
                // posted check boxes take effect instead.
                CBPanel.LoadSelectedCheckBoxesFromCookie();
            }

            LettersRepeater.ItemDataBound += LettersRepeater_ItemDataBound;
            LettersRepeater.ItemCommand += LettersRepeater_ItemCommand;
            LanguagesDropDownList.SelectedIndexChanged += LanguagesDropDownList_SelectedIndexChanged;
            LanguagesDropDownList.DataValueField = "LanguageName";
            LanguagesDropDownList.DataTextField = "LanguageName";
            // The drop-down lists the configured alphabets, using the language name as both value
            // and text.
            LanguagesDropDownList.DataSource = WebInterfaceSection.ReadOnlyInstance.SearchComponent.Alphabets;
            LanguagesDropDownList.DataBind();

            HttpCookie cookie = Request.Cookies[cookieKeySelectedLanguage];
            if (cookie != null && !string.IsNullOrEmpty(cookie.Value))
            {
                // A cookie naming a language that is not in the list makes SelectedValue throw
                // ArgumentOutOfRangeException. The exception is ignored and the default selection
                // stays.
                try
                {
                    LanguagesDropDownList.SelectedValue = cookie.Value;
                }
                catch (ArgumentOutOfRangeException)
                { }
            }

            // Registering with the page lets it call LoadQueryStringState and SaveQueryStringState
            // on this control.
            Page.PreRenderComplete += Page_PreRenderComplete;
            ((Common.Pages.PageBase)Page).RegisterRequiresQueryStringState(this);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Letters are rebound on every request, including postbacks. The grid is set up here
            // only on the first request; later it is set up by the event handlers.
            BindAlphabetRepeater();

            if (!IsPostBack)
            {
                InitGrid();
            }
        }

        protected override void LoadControlState(object savedState)
        {
            if (savedState != null)
            {
                // A null saved state leaves the letter at '\0', meaning none.
                selectedChar = (char)savedState;
            }
        }

        protected override object SaveControlState()
        {
            // Nothing is stored when no letter is chosen.
            if (selectedChar == '\0')
            {
                return null;
            }
            return selectedChar;
        }

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }
            base.BuildScriptDescriptor(descriptor);

            // Passes the base object editor's client ID so the client component can reach it as
            // directoryDropDownList.
            descriptor.AddComponentProperty("directoryDropDownList", BOEditor.ClientID);
        }

        #endregion //Protected Overriden

        private void BindAlphabetRepeater()
        {
            string selectedValue = LanguagesDropDownList.SelectedValue;
            // Gets the letters of the alphabet for the selected language; each character becomes
            // one repeater item.
            IList<char> letters =
                WebInterfaceSection.ReadOnlyInstance.SearchComponent.Alphabets.GetAlphabet(
                    selectedValue).Letters.ToCharArray();
            LettersRepeater.DataSource = letters;
            LettersRepeater.DataBind();
        }

        private string BuildSearchFilter()
        {
            string[] selectedObjectTypes = CBPanel.GetSelectedObjectTypes();
            // Without object types or without a letter there is no filter: the grid gets a prompt
            // message and null. Types are checked first, so missing types are the ones reported
            // when both are absent.
            if (selectedObjectTypes.Length == 0)
            {
                Gr.NotInitializedMessage = global::Resources.Strings.SpecifySearchObjectTypes;
                return null;
            }

            if (selectedChar == '\0')
            {
                Gr.NotInitializedMessage = global::Resources.SearchStrings.ChooseLetter;
                return null;
            }

            StringBuilder buf = new StringBuilder();
            buf.Append("(&");
            // The filter ANDs an OR over objectCategory for each selected type with an anr clause
            // on the single letter. For example, types user and contact with letter B give "(&",
            // then the OR clause, then the anr clause for "B", then ")".
            buf.Append(FilterBuilder.CombineWithOr("objectCategory", selectedObjectTypes));
            buf.Append(FilterBuilder.Create("anr", new string(selectedChar, 1)));
            buf.Append(")");
            return buf.ToString();
        }

        private void InitGrid()
        {
            string path = BOEditor.SelectedObjectPath;
            // A base path equal to the root path, compared ignoring case, is passed to the grid as
            // null.
            if (StringComparer.OrdinalIgnoreCase.Equals(
                DirectoryObjectSearcher.RootAdsPath.ToString(), path))
            {
                path = null;
            }
            Gr.BaseObjectPath = path;
            // Searches the whole subtree under the base object; Update runs only after the path,
            // scope and filter are all set.
            Gr.SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
            Gr.SearchFilter = BuildSearchFilter();
            Gr.Update();
        }

        private void LettersRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            char character = (char)e.Item.DataItem;
            Panel buttonPanel = (Panel)e.Item.FindControl("LetterPanel");
            // Adds extra CSS classes to the selected letter's panel and to the first letter's
            // panel; one item can get both.
            if (character == selectedChar)
            {
                buttonPanel.CssClass = Web.Utils.HtmlUtils.AddCssClass(buttonPanel.CssClass, "selectedButton");
            }
            if (e.Item.ItemIndex == 0)
            {
                buttonPanel.CssClass = Web.Utils.HtmlUtils.AddCssClass(buttonPanel.CssClass, "firstLetter");
            }
            LinkButton link = (LinkButton)e.Item.FindControl("LetterLink");
            // The displayed text uses the current culture, while the command argument uses the
            // invariant culture so that ItemCommand can read the character back as the first char.
            link.Text = character.ToString(CultureInfo.CurrentCulture);
            link.CommandArgument = character.ToString(CultureInfo.InvariantCulture);
        }

        private void LettersRepeater_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            string character = (string)e.CommandArgument;
            // An empty command argument is ignored and the selection stays unchanged.
            if (string.IsNullOrEmpty(character))
            {
                return;
            }
            selectedChar = character[0];
            // Rebinding moves the selected-letter highlight; the grid is reset before being
            // rebuilt with the new letter.
            LettersRepeater.DataBind();
            Gr.Reset();
            InitGrid();
            // Saves the object types to the cookie, then adds a history point for the new state.
            CBPanel.SaveSelectedCheckBoxesInCookie();
            ((Common.Pages.PageBase)Page).AddHistoryPoint();
        }

        private void LanguagesDropDownList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the language choice for one year under the application's cookie path. The
            // chosen letter is kept, while the letters and the grid are rebuilt for the new
            // alphabet.
            HttpCookie cookie = new HttpCookie(cookieKeySelectedLanguage, LanguagesDropDownList.SelectedValue);
            cookie.Expires = DateTime.Now.AddYears(1);
            cookie.Path = HtmlUtils.GetCurrentAppCookiePath(HttpContextImpl.GetCurrent(Context), false);
            Response.Cookies.Add(cookie);
            BindAlphabetRepeater();
            InitGrid();
        }

        private void Page_PreRenderComplete(object sender, EventArgs e)
        {
            // The separator is shown whenever the grid's content panel or its non-empty content
            // panel is hidden. This runs after pre-render so the grid's final visibility is known.
            Separator.Visible = !Gr.ContentPanel.Visible || !Gr.ContentPanel.NonEmptyContentPanel.Visible;
        }

        #endregion //Methods
    }
}
