/*
 * Offers a way to raise a domain's functional level. LoadView hides the panel unless the target is
 * a domain whose level can be read, is not 2008 and whose msDS-Behavior-Version the user may
 * modify. It then asks the domain which levels it can reach and shows one of three things: an
 * already-highest panel, a list of blocking domain controllers, or a drop-down of target levels.
 * InitView wires the raise button, and its click handler writes the chosen level, saves it, shows
 * the result and reloads the page. AddRequiredProperties names the two attributes this work relies
 * on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    /// <summary>
    /// Represents a presenter of <see cref="T:IAdditionalOperationPanel"/> view
    /// for raise domain functional level operation.
    /// </summary>
    public class RaiseDomainLevelOperationPanelPresenter : AdditionalOperationPanelPresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="T:RaiseDomainLevelOperationPanelPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public RaiseDomainLevelOperationPanelPresenter(IAdditionalOperationPanel view)
            : base(view)
        { }

        #region AdditionalOperationPanelPresenter overrides

        /// <summary>
        /// Adds the required properties to the set of required properties.
        /// </summary>
        /// <param name="requiredProperties">The set of required properties.</param>
        public override void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            if (requiredProperties == null)
            {
                throw new ArgumentNullException("requiredProperties");
            }

            // Both attributes go into a set shared with other panels; HashSet.Add ignores any that
            // are already requested.
            requiredProperties.Add("msDS-Behavior-Version");
            requiredProperties.Add("nTMixedDomain");
        }

        #endregion AdditionalOperationPanelPresenter overrides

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

            // The cast expects MainControl to implement IRaiseFunctionalLevelRollupButton.
            // Subscribing here, not in LoadView, attaches the click handler a single time.
            IRaiseFunctionalLevelRollupButton rollupButton = (IRaiseFunctionalLevelRollupButton)View.MainControl;
            rollupButton.RaiseLevelButton.Click += RaiseDomainLevelButton_Click;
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

            // Domain level information.
            IAdmDomain targetDomain = View.TargetObject.AdmObject as IAdmDomain;
            // A target that is not a domain, for example an organizational unit, gets no panel.
            if (null == targetDomain)
            {
                View.Visible = false;
                return;
            }

            ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM domainLevel;
            // A COMException while reading the level hides the panel instead of failing the whole
            // page.
            try
            {
                domainLevel = targetDomain.DomainFunctionalLevel;
            }
            catch (COMException)
            {
                View.Visible = false;
                return;
            }
            // A domain already at the 2008 level gets no panel, so this code never offers a domain
            // level above 2008.
            if (domainLevel == ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008)
            {
                View.Visible = false;
                return;
            }

            // Domain level modification abilities information.
            if (View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("msDS-Behavior-Version") == false)
            {
                View.Visible = false;
                return;
            }

            // Raise level panel
            IRaiseFunctionalLevelRollupButton raiseButton = (IRaiseFunctionalLevelRollupButton)View.MainControl;

            ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM highestLevel;
            object cantRaiseReasons;
            // highestLevel is the top level the domain reports it can reach. cantRaiseReasons is
            // cast to a string array of server names that block a raise, and an empty array means
            // nothing blocks.
            targetDomain.CanRaiseFunctionalLevel(out highestLevel, out cantRaiseReasons);
            string[] notAppropriateDCs = (string[])cantRaiseReasons;

            Dictionary<int, string> raiseLevelListItems = new Dictionary<int, string>();
            // Candidates run from one above the current level up to highestLevel inclusive; if
            // highestLevel is not above the current level, the loop does not run. For example,
            // current N and highest N+2 offer N+1 and N+2, minus the skipped levels below. The
            // keys are the enum's integer values, so the selected value can be parsed back in the
            // click handler.
            for (int levelInt = (int)domainLevel + 1; levelInt <= (int)highestLevel; levelInt++)
            {
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM level = (ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM)levelInt;

                // Don't include MIXED and NATIVE domain functional levels in the list.
                switch (level)
                {
                    case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED:
                        continue;

                    case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE:
                        continue;
                }

                raiseLevelListItems.Add(levelInt, DomainInfoHelper.ConvertDomainFunctionalLevelToString(level));
            }

            // There are three exclusive outcomes. With nothing to offer and no blockers, the
            // highest-level panel is shown. Any blocking server shows the reason panel, even when
            // levels were listed. Otherwise the drop-down and the footer with the raise button are
            // shown.
            if (raiseLevelListItems.Count == 0 && notAppropriateDCs.Length == 0)
            {
                raiseButton.HighestLevelPanel.Visible = true;
                raiseButton.CanNotRaiseReasonPanel.Visible = false;
                raiseButton.AvailableLevelsPanel.Visible = false;
                raiseButton.FooterPanel.Visible = false;
            }
            else if (notAppropriateDCs.Length != 0)
            {
                raiseButton.HighestLevelPanel.Visible = false;
                raiseButton.CanNotRaiseReasonPanel.Visible = true;
                // The joined server names fill the single placeholder of the resource template,
                // formatted for the current UI culture.
                raiseButton.CanNotRaiseReasonLabel.Text = string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.Strings.CanNotRaiseDomainLevelDCTemplate,
                    DomainInfoHelper.JoinServerNames(notAppropriateDCs));
                raiseButton.AvailableLevelsPanel.Visible = false;
                raiseButton.FooterPanel.Visible = false;
            }
            else
            {
                raiseButton.HighestLevelPanel.Visible = false;
                raiseButton.CanNotRaiseReasonPanel.Visible = false;
                raiseButton.AvailableLevelsPanel.Visible = true;
                raiseButton.AvailableLevelsDropDownList.DataSource = raiseLevelListItems;
                // Each item's value is the level as an integer and its text is the readable level
                // name.
                raiseButton.AvailableLevelsDropDownList.DataValueField = "Key";
                raiseButton.AvailableLevelsDropDownList.DataTextField = "Value";
                raiseButton.AvailableLevelsDropDownList.DataBind();
                raiseButton.FooterPanel.Visible = true;
            }
        }
        #endregion OperationPanelPresenter overrides

        #region Event handlers
        void RaiseDomainLevelButton_Click(object sender, EventArgs args)
        {
            IRaiseFunctionalLevelRollupButton raiseButton = (IRaiseFunctionalLevelRollupButton)View.MainControl;

            // Parse level value from string
            string rawLevelValue = raiseButton.AvailableLevelsDropDownList.SelectedValue;
            int levelAsInt;
            // Parsing with the invariant culture matches the integer keys bound in LoadView. An
            // empty or non-numeric selection returns early, with no change and no redirect.
            if (!int.TryParse(rawLevelValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out levelAsInt))
            {
                return;
            }

            try
            {
                // Set new level
                IAdmDomain domain = (IAdmDomain)View.TargetObject.AdmObject;
                // The integer is cast back to the enum value it was bound from in LoadView.
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM level = (ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM)levelAsInt;
                // This assignment only sets the property; SetInfo below commits it to the
                // directory, and if SetInfo throws, the catch reports the error.
                domain.DomainFunctionalLevel = level;

                // Save changes
                domain.SetInfo();

                // Display successful function result
                var funcResult = Common.OperationResult.CreateSuccessOperationResult(Utils.AdsiHelper.GetLastOperationInfo(domain));
                View.Page.DisplayResult(funcResult);
            }
            catch (COMException exc)
            {
                // Display error function result.
                var funcResult = Common.OperationResult.CreateErrorOperationResult(exc, Utils.AdsiHelper.GetLastOperationInfo(View.TargetObject.AdmObject));
                // Only COMException is handled. The operation info comes from the same AdmObject
                // that was cast to the domain, so a failure is reported with the last operation
                // recorded on it.
                View.Page.DisplayResult(funcResult);
            }

            // Update object information.
            View.Context.Response.Redirect(View.Context.Request.RawUrl);
        }

        #endregion
    }
}
