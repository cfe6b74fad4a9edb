/*
 * Implements a wizard page where the target of a homepage action is chosen: the current user, one
 * specific object by DN, or objects the user picks, with optional limits on container, object
 * types and LDAP filter. SetData must run first, because every other method reads the stored
 * wizard. UpdateData(false) configures the text boxes, copies wizard state into the controls and
 * builds the object-type adapter. UpdateData(true) copies the controls back into the wizard. The
 * designer wires the radio buttons and most check boxes to UpdateControlsEvent, so enabling and
 * the wizard buttons follow every click, and ValidateData checks only the inputs the chosen mode
 * needs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.Base
{
    internal sealed partial class TargetObjectMultiTypePagePane : WizardPaneControl, IWizardPage
    {
        #region IWizardPage Members

        public string Title
        {
            get
            {
                return PageTitle;
            }
        }

        public string Subtitle
        {
            get
            {
                return PageSubtitle;
            }
        }

        #endregion

        /// <summary>
        /// Assigned only in SetData; until then it is null and UpdateData, UpdateControls and the
        /// button handlers would fail.
        /// </summary>
        private IHomePageActionWizard wizard;
        /// <summary>
        /// Created only by UpdateData(false), yet UpdateData(true), ValidateData and the Other
        /// button all use it, so the page must be loaded before it is saved or validated.
        /// </summary>
        ObjectTypesListViewAdapter objTypesAdapter;

        public TargetObjectMultiTypePagePane()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Stays at zero width and height until ScaleControl runs; AdjustObjetTypesList derives its
        /// pixel gaps from it.
        /// </summary>
        private SizeF actualScaleFactor;

        /// <summary>
        /// Keeps the factor WinForms scaled by, so later manual layout gaps grow with DPI; a factor
        /// of 1.5 gives AdjustObjetTypesList a gap of 7 (7.5 truncated).
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            this.actualScaleFactor = factor;
        }

        /// <summary>
        /// Direction flag: true saves the controls into the wizard, false loads the wizard into the
        /// controls and refreshes enabling.
        /// </summary>
        public void UpdateData(bool fromControls)
        {
            if (fromControls)
            {
                // The three radio buttons share one parent, so at most one is checked; if none is
                // checked, TargetSelectionType keeps its previous value.
                if (this.performOnCurrentUserRadioButton.Checked)
                    this.wizard.TargetSelectionType = TargetObjectSelectionType.SelectSelf;
                if (this.viewSpecificADObjectRadioButton.Checked)
                    this.wizard.TargetSelectionType = TargetObjectSelectionType.SelectSpecificObject;
                if (this.performOnSelectedADObjectsRadioButton.Checked)
                    this.wizard.TargetSelectionType = TargetObjectSelectionType.AllowUserSelectObject;

                // Every field is written whatever mode is selected, so values typed in disabled
                // panels are kept in the wizard.
                this.wizard.TargetObjectSpecificDN = this.viewSpecificADObjectTextBox.Text;
                this.wizard.AllowMultipleSelection = this.allowMultipeSelectionCheckBox.Checked;
                this.wizard.AllowSelectingUnderSpecificObjectOnly = this.allowSelectingLocatedUnderOnlyCheckBox.Checked;
                this.wizard.TargetObjectBaseContainerDn = this.specificOUTextBox.Text;
                this.wizard.AllowSelectingObjectsOfSpecificTypesOnly = this.allowSelectingOnlySpecificTypesCheckBox.Checked;
                // The list is replaced rather than merged, so types the user unchecked are
                // dropped.
                this.wizard.AllowedObjectTypes.Clear();
                this.wizard.AllowedObjectTypes.AddRange(this.objTypesAdapter.GetChecked());

                this.wizard.AllowSelectingObjectsMatchingFilterOnly = this.allowSelectingObjectsMatchingFilterCheckBox.Checked;
                this.wizard.TargetObjectSelectionFilter = this.specificLDAPFilterTextBox.Text;
                // The check box holds the inverse of TargetObjectAutoStartSearch: checked stores
                // false.
                this.wizard.TargetObjectAutoStartSearch = !this.allowPendingDisplayCheckBox.Checked;
            }
            else
            {
                // Each value-reference box gets its dialog data, the wizard's value-reference
                // object types and its examples link before its text is assigned below.
                this.viewSpecificADObjectTextBox.Configure(GetDataForSpecificDN(this.wizard),
                    wizard.GetValRefObjectTypes(), this.viewSpecificADObjectExamplesLinkButton);
                this.specificOUTextBox.Configure(Config.ContainerDn(this.wizard.ConfigurationType),
                    wizard.GetValRefObjectTypes(), this.specificOUExamplesLinkButton);
                this.specificLDAPFilterTextBox.ConfigureAsSingleLine(this.wizard.AdmService.GetSchemaOrDefault(),
                    this.wizard.GetValRefObjectTypes());

                // The wizard must hold one of the three known selection types; any other value
                // throws.
                switch (this.wizard.TargetSelectionType)
                {
                    case TargetObjectSelectionType.SelectSelf:
                        this.performOnCurrentUserRadioButton.Checked = true;
                        break;
                    case TargetObjectSelectionType.SelectSpecificObject:
                        this.viewSpecificADObjectRadioButton.Checked = true;
                        break;
                    case TargetObjectSelectionType.AllowUserSelectObject:
                        this.performOnSelectedADObjectsRadioButton.Checked = true;
                        break;

                    default:
                        throw new InvalidOperationException("Invalid state");
                }
                this.viewSpecificADObjectTextBox.Text = this.wizard.TargetObjectSpecificDN;
                this.allowMultipeSelectionCheckBox.Checked = this.wizard.AllowMultipleSelection;
                this.allowSelectingLocatedUnderOnlyCheckBox.Checked = wizard.AllowSelectingUnderSpecificObjectOnly;
                this.specificOUTextBox.Text = this.wizard.TargetObjectBaseContainerDn;
                this.allowSelectingOnlySpecificTypesCheckBox.Checked = this.wizard.AllowSelectingObjectsOfSpecificTypesOnly;

                // The adapter is rebuilt on every load from the wizard's default and allowed
                // types, and it must exist before the layout and validation code uses it.
                this.objTypesAdapter = new ObjectTypesListViewAdapter(wizard.ConfigurationType, this.otListView, wizard.DefaultObjectTypes, wizard.AllowedObjectTypes);
                this.allowSelectingObjectsMatchingFilterCheckBox.Checked = this.wizard.AllowSelectingObjectsMatchingFilterOnly;
                this.specificLDAPFilterTextBox.Text = this.wizard.TargetObjectSelectionFilter;
                this.allowPendingDisplayCheckBox.Checked = !this.wizard.TargetObjectAutoStartSearch;

                // Runs after every control holds its loaded value, so enabling and wizard buttons
                // match the restored state.
                UpdateControls();
                AdjustObjetTypesList();
            }
        }

        /// <summary>
        /// Picks the DN dialog data by action type; ResetPassword, UnlockAccount and any type not
        /// listed fall through to TargetObjectDn with the "user" class.
        /// </summary>
        private static DialogData GetDataForSpecificDN(IHomePageActionWizard wizardArg)
        {
            string objectClass = "user";

            switch (wizardArg.ActionType)
            {
                case HomePageActionType.ResetPassword:
                case HomePageActionType.UnlockAccount:
                    objectClass = "user";
                    break;
                case HomePageActionType.EnableAccount:
                case HomePageActionType.DisableAccount:
                    return Config.AccountDn(wizardArg.ConfigurationType);
                case HomePageActionType.AddToGroup:
                case HomePageActionType.RemoveFromGroup:
                    return Config.AddRemoveToGroupDn(wizardArg.ConfigurationType);
                case HomePageActionType.Move:
                case HomePageActionType.Delete:
                    return Config.MoveDeleteDn(wizardArg.ConfigurationType);
                case HomePageActionType.SendSms:
                    return Config.SendSMSDn(wizardArg.ConfigurationType);

            }
            var d = Config.TargetObjectDn(wizardArg.ConfigurationType, objectClass);
            return d;
        }

        /// <summary>
        /// Checks only the inputs of the selected mode and shows a balloon on the first failing
        /// control; the current-user mode needs no checks.
        /// </summary>
        public bool ValidateData()
        {

            if (this.performOnCurrentUserRadioButton.Checked)
                return true;
            if (this.viewSpecificADObjectRadioButton.Checked)
            {
                string dnString = this.viewSpecificADObjectTextBox.EditBox.Text.Trim();
                // A result of -1 means the value references parse; any other value is the error
                // position, which the balloon uses to point into the text.
                var errPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(dnString);
                if (errPos > -1)
                {
                    BalloonHelper.Show(toolTip, viewSpecificADObjectTextBox.EditBox, ToolTipIcon.Error,Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, errPos);
                    return false;
                }
                if (!DNEditorValidator.Validate(this.viewSpecificADObjectTextBox.EditBox, components,
                                                Strings.UnspecifiedObjectDNMessage))
                    return false;

                return true;
            }
            if (this.performOnSelectedADObjectsRadioButton.Checked)
            {

                // The container DN is checked only when its check box is ticked, matching when its
                // panel is enabled.
                if (this.allowSelectingLocatedUnderOnlyCheckBox.Checked)
                {
                    string dnContainer = this.specificOUTextBox.EditBox.Text.Trim();
                    var errPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(dnContainer);
                    if (errPos > -1)
                    {
                        BalloonHelper.Show(toolTip, specificOUTextBox.EditBox, ToolTipIcon.Error, Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, errPos);
                        return false;
                    }

                    if (!DNEditorValidator.Validate(this.specificOUTextBox.EditBox, components,
                                       Strings.UnspecifiedContainerDNMessage))
                    {
                        return false;
                    }
                }


                // The type list is checked only when its check box is both enabled and ticked; an
                // empty checked set (length 0) is rejected.
                if (this.allowSelectingOnlySpecificTypesCheckBox.Enabled && this.allowSelectingOnlySpecificTypesCheckBox.Checked)
                {
                    var objTypes = objTypesAdapter.GetChecked();
                    if (objTypes.Length < 1)
                    {
                        BalloonHelper.ShowBalloon(otListView, components, ToolTipIcon.Error, Strings.EmptyObjectTypeFilterTitleText, Strings.EmptyObjectTypeText);
                        return false;
                    }
                }

                if (this.allowSelectingObjectsMatchingFilterCheckBox.Checked)
                {
                    // Blank or whitespace-only filters are rejected before their value references
                    // are parsed.
                    if (String.IsNullOrEmpty(this.specificLDAPFilterTextBox.Text.Trim()))
                    {
                        BalloonHelper.ShowBalloon(this.specificLDAPFilterTextBox.EditBox, components, ToolTipIcon.Error,
                                                  Strings.UnspecifiedParameter,
                                                  Strings.UnspecifiedLDAPFilterMessage);
                        return false;
                    }
                    string filter = this.specificLDAPFilterTextBox.EditBox.Text.Trim();
                    var errPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(filter);
                    if (errPos > -1)
                    {
                        BalloonHelper.Show(toolTip, specificLDAPFilterTextBox.EditBox, ToolTipIcon.Error, Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, errPos);
                        return false;
                    }

                }

                return true;
            }

            // Reached only when no radio button is checked.
            return false;
        }

        #region IWizardPage Members


        public void OnNextPage(CancelEventArgs e)
        {
        }

        public void OnPrevPage(CancelEventArgs e)
        {
        }

        public void OnWizardFinish(CancelEventArgs e)
        {
        }

        #endregion

        public void OnBeforeShow(CancelEventArgs e) 
        {
        }

        /// <summary>
        /// Casts to IHomePageActionWizard, so a wizard of another kind throws InvalidCastException
        /// here; this must be called before UpdateData.
        /// </summary>
        public void SetData(IWizard iWizard)
        {
            this.wizard = (IHomePageActionWizard)iWizard;
        }
        /// <summary>
        /// Recomputes every Enabled flag from the current check states and the wizard's
        /// capabilities, then pushes the matching button set to the wizard.
        /// </summary>
        private void UpdateControls()
        {
            this.performOnCurrentUserRadioButton.Enabled = wizard.CanPerformOnCurrentUser();
            // The hint label is active only when its radio button is both allowed and selected.
            this.performOnCurrentUserLabel.Enabled =
                this.performOnCurrentUserRadioButton.Enabled && this.performOnCurrentUserRadioButton.Checked;
            this.performOnSelectedADObjectsPanel.Enabled = this.performOnSelectedADObjectsRadioButton.Checked;
            this.viewSpecificADObjectPanel.Enabled = this.viewSpecificADObjectRadioButton.Checked;
            bool enabled = this.allowSelectingLocatedUnderOnlyCheckBox.Checked;
            this.allowSelectingLocatedUnderOnlyPanel.Enabled = enabled;
            enabled = wizard.CanPerformOnMultipleObjects();
            this.allowMultipeSelectionCheckBox.Enabled = enabled;
            this.allowMultipeSelectionLabel.Enabled = enabled;
            this.allowSelectingOnlySpecificTypesCheckBox.Enabled = wizard.CanSelectObjectTypes();
            // The types panel needs its check box both ticked and enabled; the Other button also
            // needs the wizard to allow extra object types.
            enabled = this.allowSelectingOnlySpecificTypesCheckBox.Checked && this.allowSelectingOnlySpecificTypesCheckBox.Enabled;
            this.allowSelectingOnlySpecificTypesPanel.Enabled = enabled;
            this.allowSelectingOnlySpecificTypesOtherButton.Enabled = enabled && wizard.AllowOtherObjectTypes;
            // enable aditonal control
            enabled = this.allowSelectingObjectsMatchingFilterCheckBox.Checked;
            this.allowSelectingObjectsMatchingFilterPanel.Enabled = enabled;

            WizardButtons btns = GetButtons(wizard);
            wizard.SetWizardButtons((int)btns);
        }

        /// <summary>
        /// Resizes the type list panel around the Other button; at a scale factor of 1.0 the gaps
        /// are a = 5 and c = 1 pixels.
        /// </summary>
        private void AdjustObjetTypesList()
        {
            int a = (int)(this.actualScaleFactor.Width * 5);
            int c = (int)(this.actualScaleFactor.Width * 1);

            Button otherButton = this.allowSelectingOnlySpecificTypesOtherButton;
            // With extra types allowed, the panel ends a pixels left of the button; otherwise it
            // stretches to the button's right edge minus c and is brought to the front over the
            // button.
            if (this.wizard.CanSelectObjectTypes() == true && this.wizard.AllowOtherObjectTypes == true)
            {
                this.otListViewPanel.Width = otherButton.Left - this.otListViewPanel.Left - a;
                otherButton.Visible = true;
            }
            else
            {
                this.otListViewPanel.Width = (otherButton.Right) - this.otListViewPanel.Left - c;
                this.otListViewPanel.BringToFront();
            }
        }


        /// <summary>
        /// Next is always present; Back is added for multi-page actions and Finish for actions that
        /// end here, so Delete yields Next|Finish and an unlisted type gets Next alone.
        /// </summary>
        static WizardButtons GetButtons(IHomePageActionWizard wizardArg)
        {
            WizardButtons buttons = WizardButtons.Next;

            switch (wizardArg.ActionType)
            {
                case HomePageActionType.ResetPassword:
                case HomePageActionType.Move:
                case HomePageActionType.AddToGroup:
                case HomePageActionType.RemoveFromGroup:
                case HomePageActionType.SendSms:

                    buttons |= WizardButtons.Back;

                    break;
                case HomePageActionType.EnableAccount:
                case HomePageActionType.DisableAccount:
                case HomePageActionType.UnlockAccount:
                case HomePageActionType.Delete:

                    buttons |= WizardButtons.Finish;

                    break;
            }
            return buttons;
        }

        private void UpdateControlsEvent(object sender, EventArgs e)
        {
            this.UpdateControls();
        }

        /// <summary>
        /// Opens the add-type dialog with the current schema; a result other than OK leaves the
        /// list unchanged, and OK adds the chosen type through the adapter.
        /// </summary>
        private void allowSelectingOnlySpecificTypesOtherButton_Click(object sender, EventArgs e)
        {
            using (var dlg = new AddObjectTypeDialog(this.wizard.ConfigurationType, wizard.AdmService.GetSchemaOrDefault()))
            {
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                this.objTypesAdapter.AddItem(dlg.ObjectType, true);
            }
        }

    }
}
