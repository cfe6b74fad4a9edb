/*
 * Lets the user choose which directory object a home page action targets: the current user, one
 * fixed DN, or an object the end user picks. A picked object can be limited to a container, to an
 * LDAP filter, or both. UpdateData(false) copies the wizard's settings into the controls,
 * configures the three value-reference text boxes and then calls UpdateControls. UpdateData(true)
 * copies every field back, whichever option is selected. ValidateData reads the controls directly
 * and checks only the fields of the selected option. SetData must run first, because every other
 * method dereferences the wizard field.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	internal sealed partial class EditExchangePropertiesObjectSelectionPagePane : WizardPaneControl, IWizardPage
	{
    IHomePageActionWizard wizard;

    public string Title
    {
      get { return base.PageTitle; }
    }

    public string Subtitle
    {
      get { return base.PageSubtitle; }
    }


		public EditExchangePropertiesObjectSelectionPagePane()
		{
			InitializeComponent();
		}


    /// <summary>
    /// Designer-wired Click handler for the three radio buttons and the two restriction check
    /// boxes, so the enabled states update on every click.
    /// </summary>
    private void UpdateControlsEvent(object sender, EventArgs e)
    {
      UpdateControls();
    }


    public void UpdateData(bool fromControls)
    {
      if (fromControls)
      {
        // Each checked radio button overwrites the selection type. If none is checked,
        // TargetSelectionType keeps its previous value.
        if (this.performOnCurrentUserRadioButton.Checked)
          this.wizard.TargetSelectionType = TargetObjectSelectionType.SelectSelf;

        if (this.viewSpecificADObjectRadioButton.Checked)
          this.wizard.TargetSelectionType = TargetObjectSelectionType.SelectSpecificObject;

        if (this.performOnSelectedADObjectsRadioButton.Checked)
          this.wizard.TargetSelectionType = TargetObjectSelectionType.AllowUserSelectObject;

        // Text from the unselected options is stored as well, so it is still there if the user
        // switches options.
        this.wizard.TargetObjectSpecificDN = this.viewSpecificADObjectTextBox.Text;
        // This page always sets AllowMultipleSelection to false.
        this.wizard.AllowMultipleSelection = false;

        this.wizard.AllowSelectingUnderSpecificObjectOnly = this.allowSelectingLocatedUnderOnlyCheckBox.Checked;
        this.wizard.TargetObjectBaseContainerDn = this.specificOUTextBox.Text;

        this.wizard.AllowSelectingObjectsMatchingFilterOnly = this.allowSelectingObjectsMatchingFilterCheckBox.Checked;
        this.wizard.TargetObjectSelectionFilter = this.specificLDAPFilterTextBox.Text;

        // Inverted mapping: a ticked pending-display box means the search does not start
        // automatically.
        this.wizard.TargetObjectAutoStartSearch = !this.allowPendingDisplayCheckBox.Checked;
      }
      else
      {
        // Any value other than the three known types throws InvalidOperationException. The wizard
        // must therefore hold a valid type before this page loads.
        switch (wizard.TargetSelectionType)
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

        this.viewSpecificADObjectTextBox.Text = wizard.TargetObjectSpecificDN;
        this.allowSelectingLocatedUnderOnlyCheckBox.Checked = wizard.AllowSelectingUnderSpecificObjectOnly;
        this.specificOUTextBox.Text = wizard.TargetObjectBaseContainerDn;
        this.allowSelectingObjectsMatchingFilterCheckBox.Checked = wizard.AllowSelectingObjectsMatchingFilterOnly;
        this.specificLDAPFilterTextBox.Text = wizard.TargetObjectSelectionFilter;
        // Mirrors the inversion in the save branch: AutoStartSearch true leaves the box unticked.
        this.allowPendingDisplayCheckBox.Checked = !wizard.TargetObjectAutoStartSearch;

        // The target DN box is configured from both the configuration type and the Exchange
        // recipient type. The container box uses only the configuration type. The filter box gets
        // the service schema instead.
        this.viewSpecificADObjectTextBox.Configure(
          Config.TargetObjectDn(wizard.ConfigurationType, wizard.ExchangePropRecipentType),
          wizard.GetValRefObjectTypes(),
          this.viewSpecificADObjectExamplesLinkButton);

        this.specificOUTextBox.Configure(
          Config.ContainerDn(wizard.ConfigurationType), 
          wizard.GetValRefObjectTypes(), 
          this.specificOUExamplesLinkButton);

        this.specificLDAPFilterTextBox.ConfigureAsSingleLine(
          wizard.AdmService.GetSchemaOrDefault(),
          wizard.GetValRefObjectTypes());

        // Runs last, so that panel enabling reflects the radio buttons and check boxes just
        // loaded.
        this.UpdateControls();
      }
    }


    public bool ValidateData()
    {
      // Targeting the current user has no fields to check.
      if (this.performOnCurrentUserRadioButton.Checked)
        return true;

      if (this.viewSpecificADObjectRadioButton.Checked)
      {
        string str = this.viewSpecificADObjectTextBox.EditBox.Text.Trim();
        if (TextBoxWithValueRef.ContainsValueReferences(str))
        {
          // A result of -1 means no error. Any other value is a position in the trimmed text, and
          // it is passed to the balloon to point at the bad reference.
          int errorPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(str);
          if (errorPos > -1)
          {
            BalloonHelper.Show(
              this.toolTip, 
              this.viewSpecificADObjectTextBox.EditBox, 
              ToolTipIcon.Error, 
              Strings.InvalidValueRefTitle, 
              Strings.InvalidValueRefText, 
              errorPos);
            return false;
          }
        }

        // Reached when the text has no value references or they all parse. The validator then
        // handles empty or malformed DNs with the unspecified-object message.
        if (!DNEditorValidator.Validate(
          this.viewSpecificADObjectTextBox.EditBox, 
          this.components, 
          Strings.UnspecifiedObjectDNMessage))
        {
          return false;
        }
      }

      // Each restriction is checked only when its box is ticked. With neither ticked, this option
      // passes.
      if (this.performOnSelectedADObjectsRadioButton.Checked)
      {
        if (this.allowSelectingLocatedUnderOnlyCheckBox.Checked)
        {
          string str = this.specificOUTextBox.EditBox.Text.Trim();

          if (TextBoxWithValueRef.ContainsValueReferences(str))
          {
            int errorPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(str);
            if (errorPos > -1)
            {
              BalloonHelper.Show(
                this.toolTip, 
                this.specificOUTextBox.EditBox, 
                ToolTipIcon.Error, 
                Strings.InvalidValueRefTitle, 
                Strings.InvalidValueRefText, 
                errorPos);
              return false;
            }
          }

          if (!DNEditorValidator.Validate(
            this.specificOUTextBox.EditBox, 
            this.components,
            Strings.UnspecifiedContainerDNMessage))
          {
            return false;
          }
        }

        if (this.allowSelectingObjectsMatchingFilterCheckBox.Checked)
        {
          // An empty or whitespace-only filter is rejected before any value-reference scan. This
          // balloon uses the components container, not the page's toolTip.
          if (string.IsNullOrEmpty(this.specificLDAPFilterTextBox.Text.Trim()))
          {
            BalloonHelper.ShowBalloon(
              this.specificLDAPFilterTextBox.EditBox,
              this.components,
              ToolTipIcon.Error,
              Strings.UnspecifiedParameter,
              Strings.UnspecifiedLDAPFilterMessage);
            return false;
          }

          string str = this.specificLDAPFilterTextBox.EditBox.Text.Trim();
          // Unlike the DN boxes, the filter is scanned for errors without first calling
          // ContainsValueReferences.
          int errorPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(str);
          if (errorPos > -1)
          {
            BalloonHelper.Show(
              this.toolTip, 
              this.specificLDAPFilterTextBox.EditBox, 
              ToolTipIcon.Error, 
              Strings.InvalidValueRefTitle, 
              Strings.InvalidValueRefText, 
              errorPos);
            return false;
          }
        }
      }

      // Reached when the checks for the selected option pass, or when no radio button is checked.
      return true;
    }


    public void OnNextPage(CancelEventArgs e)
    {
    }


    public void OnPrevPage(CancelEventArgs e)
    {
    }


    public void OnWizardFinish(CancelEventArgs e)
    {
    }


    public void OnBeforeShow(CancelEventArgs e)
    {
    }


    public void SetData(IWizard iWizard)
    {
      // Throws InvalidCastException if the wizard passed in is not an IHomePageActionWizard.
      this.wizard = (IHomePageActionWizard)iWizard;
    }


    private void UpdateControls()
    {
      // The current-user option can be chosen only when the wizard allows it. Its grey label is
      // enabled only while that radio button is both enabled and checked.
      this.performOnCurrentUserRadioButton.Enabled = this.wizard.CanPerformOnCurrentUser();
      this.performOnCurrentUserLabel.Enabled = this.performOnCurrentUserRadioButton.Enabled && this.performOnCurrentUserRadioButton.Checked;

      // Each option's panel is enabled only while its radio button is checked. The two restriction
      // panels sit inside performOnSelectedADObjectsPanel, so they are disabled along with it.
      this.performOnSelectedADObjectsPanel.Enabled = this.performOnSelectedADObjectsRadioButton.Checked;
      this.viewSpecificADObjectPanel.Enabled = viewSpecificADObjectRadioButton.Checked;

      bool locatedUnderOnlyChecked = this.allowSelectingLocatedUnderOnlyCheckBox.Checked;
      this.allowSelectingLocatedUnderOnlyPanel.Enabled = locatedUnderOnlyChecked;
      bool matchingFilterChecked = this.allowSelectingObjectsMatchingFilterCheckBox.Checked;
      this.allowSelectingObjectsMatchingFilterPanel.Enabled = matchingFilterChecked;
      // Only the Back button is enabled by this call.
      this.wizard.SetWizardButtons((int)WizardButtons.Back);
    }
	}
}
