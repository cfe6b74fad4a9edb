/*
 * Offers a way to raise the forest functional level from a domain object. LoadView reaches the
 * forest's cross-reference container through the domain. It hides the panel on any read failure,
 * at the 2008 level, or when msDS-Behavior-Version is not listed as modifiable. Otherwise it asks
 * the container which levels are reachable and what blocks them, then shows an already-highest
 * panel, a reason message, or a drop-down of levels. The click handler wired in InitView writes
 * the chosen level to the container, saves it, displays the result and reloads the page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    /// <summary>
    /// Represents a presenter of <see cref="T:IAdditionalOperationPanel"/> view
    /// for raise forest functional level operation.
    /// </summary>
    public class RaiseForestLevelOperationPanelPresenter : AdditionalOperationPanelPresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:RaiseForestLevelOperationPanelPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public RaiseForestLevelOperationPanelPresenter(IAdditionalOperationPanel view)
            : base(view)
        { }

        #region OperationPanelPresenter overrides

        /// <summary>
        /// When overridden in a derived presenter, initializes all visual view
        /// controls to the default state.
        /// </summary>
        /// <remarks>
        /// This method is invoked only once per page per control.
        /// </remarks>
        protected override void InitView()
        {
            base.InitView();

            IRaiseFunctionalLevelRollupButton rollupButton = (IRaiseFunctionalLevelRollupButton)View.MainControl;
            // The cast expects MainControl to implement IRaiseFunctionalLevelRollupButton.
            // Attaching the handler in InitView, not in LoadView, subscribes it a single time.
            rollupButton.RaiseLevelButton.Click += RaiseLevelButton_Click;
        }

        /// <summary>
        /// When overridden in a derived presenter, loads the data into the
        /// view controls.
        /// </summary>
        protected override void LoadView()
        {
            base.LoadView();

            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            // Domain object, to get CrossRef container to obtain Forest level.
            IAdmDomain targetDomain = View.TargetObject.AdmObject as IAdmDomain;
            // Only a domain object exposes ForestCrossRefContainer, so any other target hides the
            // panel.
            if (null == targetDomain)
            {
                View.Visible = false;
                return;
            }

            // CrossRef container, to obtain Forest level and Forest level modification abilities.
            IAdmCrossRefContainer crossRefContainer;
            try
            {
                // Fetching the container can fail with a COMException; the panel is then hidden
                // instead of the page failing.
                crossRefContainer = targetDomain.ForestCrossRefContainer;
            }
            catch (COMException)
            {
                View.Visible = false;
                return;
            }

            // Forest level information.
            ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestLevel;
            try
            {
                // Reading the level is guarded separately, because the container may be available
                // while its level still cannot be read.
                forestLevel = crossRefContainer.ForestFunctionalLevel;
            }
            catch (COMException)
            {
                View.Visible = false;
                return;
            }
            // A forest already at the 2008 level gets no panel, so this code offers no forest
            // level above 2008.
            if (forestLevel == ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008)
            {
                View.Visible = false;
                return;
            }

            // Forest level modification abilities information.
            if (CanBehaviorVersionBeModified(crossRefContainer) == false)
            {
                View.Visible = false;
                return;
            }

            // Raise level panel
            ADM_FOREST_FUNCTIONAL_LEVEL_ENUM highestLevel;
            object domainNamingNotAppropriateDCs, infrastructureUpdateNotAppropriateDCs, cantRaiseReasons;
            // The three object outputs are cast below to string arrays, in this order: blocking
            // domain controllers, domains held in ntMixedModeDomains, and domains held in
            // windows2003InterimDomains. An empty array means nothing of that kind blocks a raise.
            crossRefContainer.CanRaiseForestFunctionalLevel(out highestLevel, out cantRaiseReasons, out domainNamingNotAppropriateDCs, out infrastructureUpdateNotAppropriateDCs);
            string[] notAppropriateDCs = (string[])cantRaiseReasons;
            string[] ntMixedModeDomains = (string[])domainNamingNotAppropriateDCs;
            string[] windows2003InterimDomains = (string[])infrastructureUpdateNotAppropriateDCs;

            Dictionary<int, string> raiseLevelListItems = new Dictionary<int, string>();
            int crossRefContainerLevelInt = (int)forestLevel;
            // Candidates run from one above the current level up to highestLevel inclusive. For
            // example, current N and highest N+1 offer only N+1, and when highestLevel equals the
            // current level the list stays empty. Integer keys let the click handler parse the
            // selection back into the enum.
            for (int raiseLevelInt = crossRefContainerLevelInt + 1; raiseLevelInt <= (int)highestLevel; raiseLevelInt++)
            {
                ADM_FOREST_FUNCTIONAL_LEVEL_ENUM raiseLevel = (ADM_FOREST_FUNCTIONAL_LEVEL_ENUM)raiseLevelInt;

                // The MIXED forest functional level is not offered in the list
                if (raiseLevel != ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2000)
                {
                    raiseLevelListItems.Add(raiseLevelInt, DomainInfoHelper.ConvertForestLevelToString(raiseLevel));
                }
            }

            IRaiseFunctionalLevelRollupButton raiseButton = (IRaiseFunctionalLevelRollupButton)View.MainControl;
            // A blocker of any of the three kinds takes priority over available levels. The
            // drop-down appears only when no blocker exists and at least one level is listed.
            if (raiseLevelListItems.Count == 0 && notAppropriateDCs.Length == 0 && ntMixedModeDomains.Length == 0 && windows2003InterimDomains.Length == 0)
            {
                raiseButton.HighestLevelPanel.Visible = true;
                raiseButton.CanNotRaiseReasonPanel.Visible = false;
                raiseButton.AvailableLevelsPanel.Visible = false;
                raiseButton.FooterPanel.Visible = false;
            }
            else if (notAppropriateDCs.Length != 0 || ntMixedModeDomains.Length != 0 || windows2003InterimDomains.Length != 0)
            {
                raiseButton.HighestLevelPanel.Visible = false;
                raiseButton.CanNotRaiseReasonPanel.Visible = true;
                // The label gets HTML built by BuildCanNotRaiseForestLevelMessage, because the
                // message uses br tags as line breaks.
                raiseButton.CanNotRaiseReasonLabel.Text = BuildCanNotRaiseForestLevelMessage(notAppropriateDCs, ntMixedModeDomains, windows2003InterimDomains);
                raiseButton.AvailableLevelsPanel.Visible = false;
                raiseButton.FooterPanel.Visible = false;
            }
            else
            {
                raiseButton.HighestLevelPanel.Visible = false;
                raiseButton.CanNotRaiseReasonPanel.Visible = false;
                raiseButton.AvailableLevelsPanel.Visible = true;
                // Each item's value is the level as an integer and its text is the readable level
                // name.
                raiseButton.AvailableLevelsDropDownList.DataSource = raiseLevelListItems;
                raiseButton.AvailableLevelsDropDownList.DataValueField = "Key";
                raiseButton.AvailableLevelsDropDownList.DataTextField = "Value";
                raiseButton.AvailableLevelsDropDownList.DataBind();
                raiseButton.FooterPanel.Visible = true;
            }
        }
        #endregion OperationPanelPresenter overrides

        #region Static GenericMethods

        /// <summary>
        /// Decides modifiability by searching the object's PropertiesAllowedToModify for
        /// msDS-Behavior-Version, ignoring case. The cast expects admTop to also implement
        /// IAdmAllowedOperationsInfo, and an empty array returns false.
        /// </summary>
        protected static bool CanBehaviorVersionBeModified(IAdmTop admTop)
        {
            IAdmAllowedOperationsInfo info = (IAdmAllowedOperationsInfo)admTop;
            string[] allowedProps = (string[])info.PropertiesAllowedToModify;
            for (int i = 0; i < allowedProps.Length; i++)
            {
                // The comparison is ordinal and ignores case, so for example msds-behavior-version
                // also matches.
                if (StringComparer.OrdinalIgnoreCase.Equals(allowedProps[i], "msDS-Behavior-Version"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the header reason followed by one detail part. The else-if chain means only the
        /// first non-empty group appears, checked in this order: blocking domain controllers, then
        /// domains in ntMixedModeDomains, then domains in windows2003InterimDomains.
        /// </summary>
        private static string BuildCanNotRaiseForestLevelMessage(string[] notAppropriateDCs, string[] ntMixedModeDomains, string[] windows2003InterimDomains)
        {
            StringBuilder message = new StringBuilder();
            message.Append(Resources.Strings.CanNotRaiseForestLevelReason);
            // Two HTML line breaks separate the header from the detail part, which is why the
            // result goes into a label as markup.
            message.Append("<br/><br/>");

            if (notAppropriateDCs.Length != 0)
            {
                message.Append(BuildCanNotRaiseForestLevelMessagePart(notAppropriateDCs, Resources.Strings.DCNotAppropriateWindowsTemplate, Resources.Strings.DCsNotAppropriateWindowsTemplate));
            }
            else if (ntMixedModeDomains.Length != 0)
            {
                message.Append(BuildCanNotRaiseForestLevelMessagePart(ntMixedModeDomains, Resources.Strings.DomainAtWin2000MixedTemplate, Resources.Strings.DomainsAtWin2000MixedTemplate));
            }
            else if (windows2003InterimDomains.Length != 0)
            {
                message.Append(BuildCanNotRaiseForestLevelMessagePart(windows2003InterimDomains, Resources.Strings.DomainAtWin2003InterimTemplate, Resources.Strings.DomainsAtWin2003InterimTemplate));
            }

            return message.ToString();
        }

        /// <summary>
        /// Picks the singular or plural template by count. One name fills the singular template
        /// directly, while two or more, for example DC1 and DC2, are joined by
        /// DomainInfoHelper.JoinServerNames into the plural template. Callers pass only non-empty
        /// arrays.
        /// </summary>
        private static string BuildCanNotRaiseForestLevelMessagePart(string[] serversOrDomains, string oneMessage, string manyMessage)
        {
            if (serversOrDomains.Length == 1)
            {
                return string.Format(CultureInfo.CurrentCulture, oneMessage, serversOrDomains[0]);
            }
            else
            {
                return string.Format(CultureInfo.CurrentCulture, manyMessage, DomainInfoHelper.JoinServerNames(serversOrDomains));
            }
        }

        #endregion Static GenericMethods

        #region Event handlers
        private void RaiseLevelButton_Click(object sender, EventArgs args)
        {
            IRaiseFunctionalLevelRollupButton raiseButton = (IRaiseFunctionalLevelRollupButton)View.MainControl;

            // Parse level value from string
            string rawLevelValue = raiseButton.AvailableLevelsDropDownList.SelectedValue;
            int levelAsInt;
            // An empty or non-numeric selection returns with no change and no redirect.
            if (!int.TryParse(rawLevelValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out levelAsInt))
            {
                return;
            }

            // Set new level
            ADM_FOREST_FUNCTIONAL_LEVEL_ENUM level = (ADM_FOREST_FUNCTIONAL_LEVEL_ENUM)levelAsInt;
            // Starts as null so the catch can tell whether the container was ever obtained.
            IAdmCrossRefContainer crossRefContainer = null;
            try
            {
                // The container is fetched again on postback rather than kept from LoadView, since
                // each request builds a new presenter state.
                crossRefContainer = ((IAdmDomain)View.TargetObject.AdmObject).ForestCrossRefContainer;
                crossRefContainer.ForestFunctionalLevel = level;

                // Save changes
                crossRefContainer.SetInfo();

                // Display successful function result
                var funcResult = Common.OperationResult.CreateSuccessOperationResult(AdsiHelper.GetLastOperationInfo(crossRefContainer));
                View.Page.DisplayResult(funcResult);
            }
            catch (COMException exc)
            {
                // Display error function result
                IAdmOperationInfo failedOperationInfo = null;
                // If fetching the container itself failed, no operation info exists and the error
                // result is built with null.
                if (crossRefContainer != null)
                {
                    failedOperationInfo = AdsiHelper.GetLastOperationInfo(crossRefContainer);
                }
                var funcResult = Common.OperationResult.CreateErrorOperationResult(exc, failedOperationInfo);
                View.Page.DisplayResult(funcResult);
            }

            // Update object information
            View.Context.Response.Redirect(View.Context.Request.RawUrl);
        }

        #endregion
    }
}
