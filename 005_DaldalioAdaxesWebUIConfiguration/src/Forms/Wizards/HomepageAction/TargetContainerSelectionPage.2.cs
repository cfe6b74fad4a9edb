/*
 * Edits how a home page action picks its target container: an optional subtree root that can
 * exclude itself, an optional default container that can be forced, an OU-only restriction, an
 * LDAP filter, and whether the search starts automatically. UpdateData(false) copies the wizard's
 * values into the controls and then calls UpdateControls, which sets which controls are enabled
 * and which wizard buttons are shown. Clicking most checkboxes runs UpdateControls again.
 * ValidateData checks the DNs, where the default container sits relative to the subtree root, and
 * the filter; UpdateData(true) writes the control values back to the wizard.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.DataAccess;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common;
using Daldalio.Adaxes.WinForms.Common.Dataset;
using Daldalio.Adaxes.WinForms.Common.Editors.BaseDN;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
	internal class TargetContainerSelectionPage : WizardPageBase
	{
		/// <summary>
		/// InitializeComponent must run first, because the text boxes configured below are created
		/// there.
		/// </summary>
		public TargetContainerSelectionPage(IHomePageActionWizard wizard)
		{
			InitializeComponent();

			this.wizard = wizard;

			// Each text box is made single-line using the wizard's schema, so the wizard must be
			// able to give a schema at construction time.
			allowSelectingOnlySubtreeTextBox.ConfigureAsSingleLine(wizard.Schema);
			selectSpecificADContainerTextBox.ConfigureAsSingleLine(wizard.Schema);
			displayObjectsFilterTextBox.ConfigureAsSingleLine(wizard.Schema);
		}

		/// <summary>
		/// Five checkboxes use this as their Click handler: subtree, root exclusion, specific
		/// container, always-use and filter. The OU-only and pending-display boxes do not, since no
		/// other control depends on them.
		/// </summary>
		private void updateControlsEvent(object sender, EventArgs e)
		{
			UpdateControls();
		}

		private void UpdateControls()
		{
			bool selectSpecificContainerMode = selectSpecificADContainerCheckBox.Checked;

			selectSpecificADContainerLabel.Enabled = selectSpecificContainerMode;
			selectSpecificADContainerTextBox.Enabled = selectSpecificContainerMode;
			selectSpecificADContainerExampleLink.Enabled = selectSpecificContainerMode;

			alwaysUseThisContainerCheckBox.Enabled = selectSpecificContainerMode;
			alwaysUseThisContainerLabel.Enabled = selectSpecificContainerMode;

			// This is true only when both boxes are checked. A checked "always use" box does not
			// count while the specific-container box is cleared and it is disabled.
			bool alwaysUseThisContainer = selectSpecificContainerMode && alwaysUseThisContainerCheckBox.Checked;

			// When a container is forced, the filter, OU-only and subtree controls are disabled,
			// but their checked states are kept.
			displayObjectsFilterCheckBox.Enabled = !alwaysUseThisContainer;
			allowSelectingOnlyOUsCheckBox.Enabled = displayObjectsFilterCheckBox.Enabled;
			bool displayFilterName = displayObjectsFilterCheckBox.Enabled && displayObjectsFilterCheckBox.Checked;
			displayObjectsFilterTextBox.Enabled = displayFilterName;
			displayObjectsFilterLabel.Enabled = displayFilterName;
			displayObjectsFilterExampleLabel.Enabled = displayFilterName;

			allowSelectingOnlySubtreeCheckBox.Enabled = !alwaysUseThisContainer;
			// Enabled is tested as well as Checked, so a subtree box that is checked but disabled
			// does not enable its root DN controls.
			bool allowSelectingOnlySubtreeMode = allowSelectingOnlySubtreeCheckBox.Checked
												 && allowSelectingOnlySubtreeCheckBox.Enabled;

			disallowSelectingThisOUCheckBox.Enabled = allowSelectingOnlySubtreeMode && !alwaysUseThisContainer;
			disallowSelectingThisOULabel.Enabled = disallowSelectingThisOUCheckBox.Enabled;
			allowSelectingOnlySubtreeLabel.Enabled = allowSelectingOnlySubtreeMode;
			allowSelectingOnlySubtreeTextBox.Enabled = allowSelectingOnlySubtreeMode;
			allowSelectingOnlySubtreeExampleLink.Enabled = allowSelectingOnlySubtreeMode;

			// Back is always offered. Next is added for the CreateNew, Modify and Copy action
			// types, and Finish for every other type.
			WizardButtons buttons = WizardButtons.Back;
			if (this.wizard.ActionType.In(HomePageActionType.CreateNew, HomePageActionType.Modify, HomePageActionType.Copy))
			{
				buttons |= WizardButtons.Next;
			}
			else
			{
				buttons |= WizardButtons.Finish;
			}
			this.wizard.SetWizardButtons(buttons);
		}

		#region WizardPageBase Members

		public override string Title
		{
			get { return this.resources.GetString("title"); }
		}

		public override string Subtitle
		{
			get { return this.resources.GetString("subtitle"); }
		}

		/// <summary>
		/// Values are copied whether or not their controls are enabled, so disabled boxes and texts
		/// are still saved as they stand.
		/// </summary>
		public override void UpdateData(bool save)
		{
			if (save)
			{
				wizard.AllowSelectingOnlyUnderSubtree = allowSelectingOnlySubtreeCheckBox.Checked;
				wizard.RootContainerDn = allowSelectingOnlySubtreeTextBox.Text;
				wizard.DisallowSelectingRootContainer = disallowSelectingThisOUCheckBox.Checked;

				wizard.SelectDefaultTargetContainer = selectSpecificADContainerCheckBox.Checked;
				wizard.TargetContainerDn = selectSpecificADContainerTextBox.Text;
				wizard.AlwaysUseDefaultContainer = alwaysUseThisContainerCheckBox.Checked;

				wizard.AllowSelectingOUsOnly = allowSelectingOnlyOUsCheckBox.Checked;
				wizard.SelectContainerMatchingFilterOnly = displayObjectsFilterCheckBox.Checked;
				wizard.TargetContainerSelectionFilter = displayObjectsFilterTextBox.Text;
				// The mapping is inverted: a checked pending-display box stores false for
				// auto-start search, and loading reverses it.
				wizard.TargetContainerAutoStartSearch = !allowPendingDisplayCheckBox.Checked;
				
			}
			else
			{
				allowSelectingOnlySubtreeCheckBox.Checked = wizard.AllowSelectingOnlyUnderSubtree;
				allowSelectingOnlySubtreeTextBox.Text = wizard.RootContainerDn;
				disallowSelectingThisOUCheckBox.Checked = wizard.DisallowSelectingRootContainer;

				selectSpecificADContainerCheckBox.Checked = wizard.SelectDefaultTargetContainer;
				selectSpecificADContainerTextBox.Text = wizard.TargetContainerDn;
				alwaysUseThisContainerCheckBox.Checked = wizard.AlwaysUseDefaultContainer;

				allowSelectingOnlyOUsCheckBox.Checked = wizard.AllowSelectingOUsOnly;
				displayObjectsFilterCheckBox.Checked = wizard.SelectContainerMatchingFilterOnly;
				displayObjectsFilterTextBox.Text = wizard.TargetContainerSelectionFilter;
				allowPendingDisplayCheckBox.Checked = !wizard.TargetContainerAutoStartSearch;

				// Setting Checked in code does not raise Click, so enabled states must be
				// refreshed here to match the loaded values.
				UpdateControls();
			}
		}

		/// <summary>
		/// Returns false at the first check that fails. The later checks are not evaluated.
		/// </summary>
		public override bool ValidateData()
		{
			// The subtree DN is validated only while its box is both checked and enabled, so a
			// forced container skips this check.
			if (allowSelectingOnlySubtreeCheckBox.Checked && allowSelectingOnlySubtreeCheckBox.Enabled)
			{
				if (!DNEditorValidator.Validate(allowSelectingOnlySubtreeTextBox.EditBox, resources.GetString("unspecifiedContainerDN.Message")))
					return false;
			}

			// The default container DN is validated whenever its box is checked, even if another
			// check fails later.
			if (selectSpecificADContainerCheckBox.Checked)
			{
				if (!DNEditorValidator.Validate(selectSpecificADContainerTextBox.EditBox,
					resources.GetString("unspecifiedContainerDN.Message")))
					return false;
			}

			// The two DNs are compared only when both are literal, meaning neither text contains
			// value references, and only when the container is not forced.
			if (allowSelectingOnlySubtreeCheckBox.Checked
				 && selectSpecificADContainerCheckBox.Checked
				 && !alwaysUseThisContainerCheckBox.Checked
                && !DNEditorValidator.ContainsValueReferences(allowSelectingOnlySubtreeTextBox.EditBox)
                && !DNEditorValidator.ContainsValueReferences(selectSpecificADContainerTextBox.EditBox)
				)
			{
				DN subtreeRoot = new DN(allowSelectingOnlySubtreeTextBox.Text);
				DN containerDN = new DN(selectSpecificADContainerTextBox.Text);

				// With the root excluded, the container must lie strictly below it. Take the root
				// OU=Sales,DC=x: the container OU=East,OU=Sales,DC=x passes, but OU=Sales,DC=x
				// fails.
				if (disallowSelectingThisOUCheckBox.Checked)
				{
					if (!containerDN.IsDescendantOf(subtreeRoot))
					{
						BalloonHelper.ShowBalloon(
							selectSpecificADContainerTextBox,
							ToolTipIcon.Error,
							Strings.InvalidValue,
							resources.GetString("notDescendantError.Message")
							);
						return false;
					}
				}
				else
				{
					// Without exclusion, the root itself is also an accepted default container.
					if (!containerDN.Equals(subtreeRoot) && !containerDN.IsDescendantOf(subtreeRoot))
					{
						BalloonHelper.ShowBalloon(
							selectSpecificADContainerTextBox,
							ToolTipIcon.Error,
							Strings.InvalidValue,
							resources.GetString("notDescendantError.Message")
							);
						return false;
					}
				}
			}

            // A filter is required only while its checkbox is enabled and checked. Text made up
            // only of whitespace counts as empty.
            if (displayObjectsFilterCheckBox.Enabled && displayObjectsFilterCheckBox.Checked)
            {
                if(String.IsNullOrEmpty(displayObjectsFilterTextBox.Text.Trim()))
                {
                    BalloonHelper.ShowBalloon(
                                               displayObjectsFilterTextBox,
                                               ToolTipIcon.Error,
                                               Strings.UnspecifiedParameter,
                                               resources.GetString("unspecifiedLDAPFilter.Message")
                                               );
                    return false;
                }
            }

			return true;
		}

		#endregion

		#region Windows Forms Designer Generated Code

		/// <summary>
		/// Disposes the components container, if one exists, before base disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds every control and adds it to controlPanel. Most positions, sizes and texts are
		/// read from the page's resources, and five checkboxes have their Click events wired to
		/// updateControlsEvent.
		/// </summary>
		private void InitializeComponent()
		{
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(TargetContainerSelectionPage));
            this.controlPanel = new System.Windows.Forms.Panel();
            this.allowSelectingOnlySubtreeCheckBox = new System.Windows.Forms.CheckBox();
            this.allowSelectingOnlySubtreeLabel = new System.Windows.Forms.Label();
            this.allowSelectingOnlySubtreeExampleLink = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
            this.allowSelectingOnlySubtreeTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef();
            this.disallowSelectingThisOUCheckBox = new System.Windows.Forms.CheckBox();
            this.disallowSelectingThisOULabel = new System.Windows.Forms.Label();
            this.selectSpecificADContainerCheckBox = new System.Windows.Forms.CheckBox();
            this.selectSpecificADContainerLabel = new System.Windows.Forms.Label();
            this.selectSpecificADContainerExampleLink = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
            this.selectSpecificADContainerTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef();
            this.alwaysUseThisContainerCheckBox = new System.Windows.Forms.CheckBox();
            this.alwaysUseThisContainerLabel = new System.Windows.Forms.Label();
            this.allowSelectingOnlyOUsCheckBox = new System.Windows.Forms.CheckBox();
            this.allowSelectingOnlyOUsLabel = new System.Windows.Forms.Label();
            this.displayObjectsFilterCheckBox = new System.Windows.Forms.CheckBox();
            this.displayObjectsFilterLabel = new System.Windows.Forms.Label();
            this.displayObjectsFilterTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef();
            this.displayObjectsFilterExampleLabel = new System.Windows.Forms.Label();
            this.allowPendingDisplayCheckBox = new System.Windows.Forms.CheckBox();
            this.allowPendingDisplayLabel = new System.Windows.Forms.Label();

            this.components = new System.ComponentModel.Container();

            this.controlPanel.Controls.Add(this.allowSelectingOnlySubtreeCheckBox);
            this.controlPanel.Controls.Add(this.allowSelectingOnlySubtreeLabel);
            this.controlPanel.Controls.Add(this.allowSelectingOnlySubtreeExampleLink);
            this.controlPanel.Controls.Add(this.allowSelectingOnlySubtreeTextBox);
            this.controlPanel.Controls.Add(this.disallowSelectingThisOUCheckBox);
            this.controlPanel.Controls.Add(this.disallowSelectingThisOULabel);
            this.controlPanel.Controls.Add(this.displayObjectsFilterExampleLabel);
            this.controlPanel.Controls.Add(this.displayObjectsFilterTextBox);
            this.controlPanel.Controls.Add(this.displayObjectsFilterLabel);
            this.controlPanel.Controls.Add(this.displayObjectsFilterCheckBox);
            this.controlPanel.Controls.Add(this.allowSelectingOnlyOUsCheckBox);
            this.controlPanel.Controls.Add(this.allowSelectingOnlyOUsLabel);
            this.controlPanel.Controls.Add(this.alwaysUseThisContainerLabel);
            this.controlPanel.Controls.Add(this.alwaysUseThisContainerCheckBox);
            this.controlPanel.Controls.Add(this.selectSpecificADContainerTextBox);
            this.controlPanel.Controls.Add(this.selectSpecificADContainerExampleLink);
            this.controlPanel.Controls.Add(this.selectSpecificADContainerLabel);
            this.controlPanel.Controls.Add(this.selectSpecificADContainerCheckBox);
            this.controlPanel.Controls.Add(this.allowPendingDisplayLabel);
            this.controlPanel.Controls.Add(this.allowPendingDisplayCheckBox);
            this.controlPanel.Location = new System.Drawing.Point(10, 0);
            this.controlPanel.Size = new System.Drawing.Size(585, 469);
			
            
			this.allowSelectingOnlySubtreeCheckBox.AutoSize = true;
            this.allowSelectingOnlySubtreeCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("allowSelectingOnlySubtreeCheckBox.Location")));
            this.allowSelectingOnlySubtreeCheckBox.Name = "allowSelectingOnlySubtreeCheckBox";
            this.allowSelectingOnlySubtreeCheckBox.Size = new System.Drawing.Size(226, 17);
            this.allowSelectingOnlySubtreeCheckBox.TabIndex = 3;
            this.allowSelectingOnlySubtreeCheckBox.Text = resources.GetString("allowSelectingOnlySubtreeCheckBox.Text");
            this.allowSelectingOnlySubtreeCheckBox.UseVisualStyleBackColor = true;
            this.allowSelectingOnlySubtreeCheckBox.Click += new System.EventHandler(this.updateControlsEvent);

            this.allowSelectingOnlySubtreeLabel.AutoSize = true;
            this.allowSelectingOnlySubtreeLabel.Location = ((System.Drawing.Point)(resources.GetObject("allowSelectingOnlySubtreeLabel.Location")));
            this.allowSelectingOnlySubtreeLabel.Name = "allowSelectingOnlySubtreeLabel";
            this.allowSelectingOnlySubtreeLabel.Size = new System.Drawing.Size(44, 13);
            this.allowSelectingOnlySubtreeLabel.TabIndex = 4;
            this.allowSelectingOnlySubtreeLabel.Text = resources.GetString("allowSelectingOnlySubtreeLabel.Text");

            this.allowSelectingOnlySubtreeExampleLink.DialogSize = ((System.Drawing.Size)(resources.GetObject("containerDN.Size")));
            this.allowSelectingOnlySubtreeExampleLink.HtmlResource = resources.GetString("containerDN.Html");
            this.allowSelectingOnlySubtreeExampleLink.Location = ((System.Drawing.Point)(resources.GetObject("allowSelectingOnlySubtreeExampleLink.Location")));
            this.allowSelectingOnlySubtreeExampleLink.Name = "allowSelectingOnlySubtreeExampleLink";
            this.allowSelectingOnlySubtreeExampleLink.Size = ((System.Drawing.Size)(resources.GetObject("allowSelectingOnlySubtreeExampleLink.Size")));
            this.allowSelectingOnlySubtreeExampleLink.TabIndex = 5;

            this.allowSelectingOnlySubtreeTextBox.Location = ((System.Drawing.Point)(resources.GetObject("allowSelectingOnlySubtreeTextBox.Location")));
            this.allowSelectingOnlySubtreeTextBox.Name = "allowSelectingOnlySubtreeTextBox";
            this.allowSelectingOnlySubtreeTextBox.Size = ((System.Drawing.Size)(resources.GetObject("allowSelectingOnlySubtreeTextBox.Size")));
            this.allowSelectingOnlySubtreeTextBox.TabIndex = 6;

            this.disallowSelectingThisOUCheckBox.AutoSize = true;
            this.disallowSelectingThisOUCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("disallowSelectingThisOUCheckBox.Location")));
            this.disallowSelectingThisOUCheckBox.Name = "disallowSelectingThisOUCheckBox";
            this.disallowSelectingThisOUCheckBox.Size = new System.Drawing.Size(226, 17);
            this.disallowSelectingThisOUCheckBox.TabIndex = 7;
            this.disallowSelectingThisOUCheckBox.Text = resources.GetString("disallowSelectingThisOUCheckBox.Text");
            this.disallowSelectingThisOUCheckBox.UseVisualStyleBackColor = true;
            this.disallowSelectingThisOUCheckBox.Click += new System.EventHandler(this.updateControlsEvent);

            this.disallowSelectingThisOULabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.disallowSelectingThisOULabel.Location = ((System.Drawing.Point)(resources.GetObject("disallowSelectingThisOULabel.Location")));
            this.disallowSelectingThisOULabel.Name = "disallowSelectingThisOULabel";
            this.disallowSelectingThisOULabel.Size = new System.Drawing.Size(450, 40);
            this.disallowSelectingThisOULabel.TabIndex = 8;
            this.disallowSelectingThisOULabel.Text = resources.GetString("disallowSelectingThisOULabel.Text");

            this.selectSpecificADContainerCheckBox.AutoSize = true;
            this.selectSpecificADContainerCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("selectSpecificADContainerCheckBox.Location")));
            this.selectSpecificADContainerCheckBox.Name = "selectSpecificADContainerCheckBox";
            this.selectSpecificADContainerCheckBox.Size = new System.Drawing.Size(226, 17);
            this.selectSpecificADContainerCheckBox.TabIndex = 3;
            this.selectSpecificADContainerCheckBox.Text = resources.GetString("selectSpecificADContainerCheckBox.Text");
            this.selectSpecificADContainerCheckBox.UseVisualStyleBackColor = true;
            this.selectSpecificADContainerCheckBox.Click += new System.EventHandler(this.updateControlsEvent);

            this.selectSpecificADContainerLabel.AutoSize = true;
            this.selectSpecificADContainerLabel.Location = ((System.Drawing.Point)(resources.GetObject("selectSpecificADContainerLabel.Location")));
            this.selectSpecificADContainerLabel.Name = "selectSpecificADContainerLabel";
            this.selectSpecificADContainerLabel.Size = ((System.Drawing.Size)(resources.GetObject("selectSpecificADContainerLabel.Size")));
            this.selectSpecificADContainerLabel.TabIndex = 4;
            this.selectSpecificADContainerLabel.Text = resources.GetString("selectSpecificADContainerLabel.Text");

            this.selectSpecificADContainerExampleLink.DialogSize = ((System.Drawing.Size)(resources.GetObject("defaultContainerDN.Size")));
            this.selectSpecificADContainerExampleLink.HtmlResource = resources.GetString("defaultContainerDN.Html");
            this.selectSpecificADContainerExampleLink.Location = ((System.Drawing.Point)(resources.GetObject("selectSpecificADContainerExampleLink.Location")));
            this.selectSpecificADContainerExampleLink.Name = "selectSpecificADContainerExampleLink";
            this.selectSpecificADContainerExampleLink.Size = ((System.Drawing.Size)(resources.GetObject("selectSpecificADContainerExampleLink.Size")));
            this.selectSpecificADContainerExampleLink.TabIndex = 5;

            this.selectSpecificADContainerTextBox.Location = ((System.Drawing.Point)(resources.GetObject("selectSpecificADContainerTextBox.Location")));
            this.selectSpecificADContainerTextBox.Name = "selectSpecificADContainerTextBox";
            this.selectSpecificADContainerTextBox.Size = ((System.Drawing.Size)(resources.GetObject("selectSpecificADContainerTextBox.Size")));
            this.selectSpecificADContainerTextBox.TabIndex = 6;

            this.alwaysUseThisContainerCheckBox.AutoSize = true;
            this.alwaysUseThisContainerCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("alwaysUseThisContainerCheckBox.Location")));
            this.alwaysUseThisContainerCheckBox.Name = "alwaysUseThisContainerCheckBox";
            this.alwaysUseThisContainerCheckBox.Size = new System.Drawing.Size(226, 17);
            this.alwaysUseThisContainerCheckBox.TabIndex = 7;
            this.alwaysUseThisContainerCheckBox.Text = resources.GetString("alwaysUseThisContainerCheckBox.Text");
            this.alwaysUseThisContainerCheckBox.UseVisualStyleBackColor = true;
            this.alwaysUseThisContainerCheckBox.Click += new System.EventHandler(this.updateControlsEvent);

            this.alwaysUseThisContainerLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.alwaysUseThisContainerLabel.Location = ((System.Drawing.Point)(resources.GetObject("alwaysUseThisContainerLabel.Location")));
            this.alwaysUseThisContainerLabel.Name = "alwaysUseThisContainerLabel";
            this.alwaysUseThisContainerLabel.Size = new System.Drawing.Size(450, 42);
            this.alwaysUseThisContainerLabel.TabIndex = 8;
            this.alwaysUseThisContainerLabel.Text = resources.GetString("alwaysUseThisContainerLabel.Text");

            this.allowSelectingOnlyOUsCheckBox.AutoSize = true;
            this.allowSelectingOnlyOUsCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("allowSelectingOnlyOUsCheckBox.Location")));
            this.allowSelectingOnlyOUsCheckBox.Name = "allowSelectingOnlyOUsCheckBox";
            this.allowSelectingOnlyOUsCheckBox.Size = new System.Drawing.Size(226, 17);
            this.allowSelectingOnlyOUsCheckBox.TabIndex = 9;
            this.allowSelectingOnlyOUsCheckBox.Text = resources.GetString("allowSelectingOnlyOUsCheckBox.Text");
            this.allowSelectingOnlyOUsCheckBox.UseVisualStyleBackColor = true;

            this.allowSelectingOnlyOUsLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.allowSelectingOnlyOUsLabel.Location = ((System.Drawing.Point)(resources.GetObject("allowSelectingOnlyOUsLabel.Location")));
            this.allowSelectingOnlyOUsLabel.Name = "allowSelectingOnlyOUsLabel";
            this.allowSelectingOnlyOUsLabel.Size = ((System.Drawing.Size)(resources.GetObject("allowSelectingOnlyOUsLabel.Size")));
            this.allowSelectingOnlyOUsLabel.TabIndex = 10;
            this.allowSelectingOnlyOUsLabel.Text = resources.GetString("allowSelectingOnlyOUsLabel.Text");

            this.displayObjectsFilterCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("displayObjectsFilterCheckBox.Location")));
            this.displayObjectsFilterCheckBox.Name = "displayObjectsFilterCheckBox";
            this.displayObjectsFilterCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("displayObjectsFilterCheckBox.Size")));
            this.displayObjectsFilterCheckBox.TabIndex = 11;
            this.displayObjectsFilterCheckBox.Text = resources.GetString("displayObjectsFilterCheckBox.Text");
            this.displayObjectsFilterCheckBox.UseVisualStyleBackColor = true;
            this.displayObjectsFilterCheckBox.CheckAlign = ContentAlignment.TopLeft;
            this.displayObjectsFilterCheckBox.Click += new System.EventHandler(this.updateControlsEvent);

            this.displayObjectsFilterLabel.AutoSize = true;
            this.displayObjectsFilterLabel.Location = ((System.Drawing.Point)(resources.GetObject("displayObjectsFilterLabel.Location")));
            this.displayObjectsFilterLabel.Name = "displayObjectsFilterLabel";
            this.displayObjectsFilterLabel.Size = new System.Drawing.Size(35, 13);
            this.displayObjectsFilterLabel.TabIndex = 12;
            this.displayObjectsFilterLabel.Text = resources.GetString("displayObjectsFilterLabel.Text");

            this.displayObjectsFilterTextBox.Location = ((System.Drawing.Point)(resources.GetObject("displayObjectsFilterTextBox.Location")));
            this.displayObjectsFilterTextBox.Name = "displayObjectsFilterTextBox";
            this.displayObjectsFilterTextBox.Size = ((System.Drawing.Size)(resources.GetObject("displayObjectsFilterTextBox.Size")));
            this.displayObjectsFilterTextBox.TabIndex = 13;
            
            this.displayObjectsFilterExampleLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.displayObjectsFilterExampleLabel.Location = ((System.Drawing.Point)(resources.GetObject("displayObjectsFilterExampleLabel.Location")));
            this.displayObjectsFilterExampleLabel.Name = "displayObjectsFilterExampleLabel";
            this.displayObjectsFilterExampleLabel.Size = ((System.Drawing.Size)(resources.GetObject("displayObjectsFilterExampleLabel.Size")));
            this.displayObjectsFilterExampleLabel.TabIndex = 14;
            this.displayObjectsFilterExampleLabel.TextAlign = ContentAlignment.TopRight;
            this.displayObjectsFilterExampleLabel.Text = resources.GetString("displayObjectsFilterExampleLabel.Text");

            this.allowPendingDisplayCheckBox.AutoSize = true;
            this.allowPendingDisplayCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("allowPendingDisplayCheckBox.Location")));
            this.allowPendingDisplayCheckBox.Name = "allowPendingDisplayCheckBox";
            this.allowPendingDisplayCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("allowPendingDisplayCheckBox.Size")));
            this.allowPendingDisplayCheckBox.TabIndex = 20;
            this.allowPendingDisplayCheckBox.Text = resources.GetString("allowPendingDisplayCheckBox.Text");
            this.allowPendingDisplayCheckBox.UseVisualStyleBackColor = true;
                
			this.allowPendingDisplayLabel.ForeColor = ColorUtils.FadedWindowTextColor;
			this.allowPendingDisplayLabel.Location = ((System.Drawing.Point)(resources.GetObject("allowPendingDisplayLabel.Location")));
			this.allowPendingDisplayLabel.Name = "allowPendingDisplayLabel";
			this.allowPendingDisplayLabel.AutoSize = false;
			this.allowPendingDisplayLabel.Size = ((System.Drawing.Size)(resources.GetObject("allowPendingDisplayLabel.Size")));
			this.allowPendingDisplayLabel.TabIndex = 21;
			this.allowPendingDisplayLabel.Text = resources.GetString("allowPendingDisplayLabel.Text");
            
            this.ClientSize = new System.Drawing.Size(605, 520);
            this.Controls.Add(this.controlPanel);
            this.Name = "TargetObjectSelectionPage";
            this.Text = resources.GetString("tabTitle");

		    this.Controls.SetChildIndex(this.controlPanel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		/// <summary>
		/// Gives the title, subtitle and validation messages at runtime, as well as the layout
		/// values used by InitializeComponent.
		/// </summary>
		private ComponentResourceManager resources;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel controlPanel;

		private TextBoxWithValueRef displayObjectsFilterTextBox;
		private Label displayObjectsFilterLabel;
		private CheckBox displayObjectsFilterCheckBox;
		private CheckBox allowSelectingOnlyOUsCheckBox;
		private Label allowSelectingOnlyOUsLabel;
		private Label alwaysUseThisContainerLabel;
		private CheckBox alwaysUseThisContainerCheckBox;
		private TextBoxWithValueRef selectSpecificADContainerTextBox;
		private Controls.ViewExamplesLinkButton selectSpecificADContainerExampleLink;
		private Label selectSpecificADContainerLabel;
		private CheckBox selectSpecificADContainerCheckBox;
		private Label disallowSelectingThisOULabel;
		private CheckBox disallowSelectingThisOUCheckBox;
		private TextBoxWithValueRef allowSelectingOnlySubtreeTextBox;
		private Controls.ViewExamplesLinkButton allowSelectingOnlySubtreeExampleLink;
		private Label allowSelectingOnlySubtreeLabel;
		private CheckBox allowSelectingOnlySubtreeCheckBox;
		private Label displayObjectsFilterExampleLabel;
		private Label allowPendingDisplayLabel;
		private CheckBox allowPendingDisplayCheckBox;

	    #endregion

        #region IHomePageActionWizard wizard;
        /// <summary>
        /// Wizard state shared across pages. UpdateData reads and writes it, and UpdateControls
        /// queries its ActionType and sets its buttons.
        /// </summary>
        private IHomePageActionWizard wizard;
        #endregion
    }
}
