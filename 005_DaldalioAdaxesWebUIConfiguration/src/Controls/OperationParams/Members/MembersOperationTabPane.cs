// The members operation pane of the operations customization dialog (operation addMembers), written after
// MemberOfOperationTabPane (addToGroup) over the members criteria view and its object types.
namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.OperationParams.Members
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	using Daldalio.Adaxes.Web.Configuration;
	using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
	using Daldalio.Adaxes.Web.Search;
	using Daldalio.Adaxes.Web.UI.Configuration.Controls.Base;
	using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Dialogs.CriteriaDialog;
	using Daldalio.Adaxes.Web.UI.Configuration.Settings;
	using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
	using Daldalio.Adaxes.WinForms.Common.MVP;
	using Resources = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeOperations.Resources.Strings;

	/// <summary>
	/// Represents a tab for editing the parameters of 'addMembers' operation.
	/// </summary>
	internal class MembersOperationTabPane : BaseOperationTabPane
	{
		/// <summary>
		/// Ordinal and case-insensitive, so "AddToGroup" also matches and the current culture has
		/// no effect.
		/// </summary>
		private const StringComparison cmp = StringComparison.OrdinalIgnoreCase;

		private Presenter presenter;
		private IContainer components;
		private MembersCriteriaView criteriaView;
		private GroupBox groupBox;
		private Panel containerPanel;
		private CheckBox enableCheck;

		private Label paneTextLabel;

		private Panel paneTextPanel;

		/// <summary>
		/// Initializes a new instance of the <see cref="MembersOperationTabPane"/> class.
		/// </summary>
		public MembersOperationTabPane()
		{
			this.InitializeComponent();
			// InitializeComponent never creates the container, so without this line components
			// would stay null. ShowError and Dispose both rely on it.
			if(this.components == null)
				this.components = new Container();
		}

		/// <summary>
		/// Checks internal data validity.
		/// </summary>
		/// <returns>
		/// <c>true</c> if internal data is valid; otherwise <c>false</c>.
		/// </returns>
		public override bool IsValid()
		{
			// A disabled pane, or one that has not been loaded yet, always counts as valid,
			// because GetError returns null in both cases.
			return this.GetError() == null;
		}

		/// <summary>
		/// Shows error message.
		/// </summary>
		public override void ShowError()
		{
			// Only one message is shown at a time. Criteria errors come first, and the pane-level
			// error appears only once the criteria view is valid.
			if(!this.criteriaView.IsValid())
			{
				this.criteriaView.ShowError();
				return;
			}

			var error = GetError();
			if(error == null)
				return;

			Daldalio.Adaxes.WinForms.Common.Utils.BalloonHelper.ShowBalloon(this.enableCheck, this.components,
											error.ErrorLevel, error.Title, error.Text);
		}

		/// <summary>
		/// Determines whether this pane can edit the parameters of the specified operation.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the operation is 'addMembers'; otherwise <c>false</c>.
		/// </returns>
		public override bool CanEdit(WebInterfaceOperationSettings operation)
		{
			if(operation == null)
				return false;

			// The literal comes first so that a null Name returns false instead of throwing.
			return "addMembers".Equals(operation.Name, cmp);
		}

		/// <summary>
		/// Gets data from controls and sets them in <paramref name="operation"/> settings object.
		/// </summary>
		/// <remarks>
		/// This method is called by <see cref="ucOperationParams"/> only if this instance was
		/// replaced correctly to display settings of the customized operation, i.e.
		/// this.<see cref="CanEdit">CanEdit</see>(operation) returns <c>true</c>.
		/// </remarks>
		public override void GetDataFromControl(WebInterfaceOperationSettings operation)
		{
			// The presenter is created only in SetData. Calling this method first throws
			// NullReferenceException.
			var model = this.presenter.Model;

			// Build from empty flags; only ticked boxes add bits.
			var objectTypes = (SearchObjectTypes)0;

			Set(ref objectTypes, SearchObjectTypes.UsersEnabled, model.UsersEnabledChecked);
			Set(ref objectTypes, SearchObjectTypes.UsersDisabled, model.UsersDisabledChecked);
			Set(ref objectTypes, SearchObjectTypes.Groups, model.GroupsChecked);
			Set(ref objectTypes, SearchObjectTypes.Contacts, model.ContactsChecked);
			Set(ref objectTypes, SearchObjectTypes.Computers, model.ComputersChecked);

			string ldapFilter = model.LdapFilter;

			// The cast throws InvalidCastException if Parameters is of any other settings type.
			var membersOperationParamsSettings = ((WebInterfaceMembersOperationParametersSettings)operation.Parameters);
			WebInterfaceMembersParametersSettings membersParams = membersOperationParamsSettings.Parameters;

			membersParams.ObjectType = objectTypes;
			membersParams.LdapFilter = ldapFilter;
			// Reset before OR-ing so that options unchecked since the last save are dropped. Both
			// options checked give PredefinedQuery|CustomFilter.
			membersParams.FilterSelection = 0;

			if (model.ShowSelected)
				membersParams.FilterSelection |= MemberFilterSelection.Selected;
			if (model.ShowLdapFilter)
				membersParams.FilterSelection |= MemberFilterSelection.Ldap;

			// The filter settings are saved even while the operation is disabled, so they survive
			// switching it off and on.
			membersParams.Enabled = this.enableCheck.Checked;
		}

		/// <summary>
		/// Sets data for controls from settings object.
		/// </summary>
		/// <remarks>
		/// This method is called by <see cref="ucOperationParams"/> only if this instance was
		/// replaced correctly to display settings of the customized operation, i.e.
		/// this.<see cref="CanEdit">CanEdit</see>(operation) returns <c>true</c>.
		/// </remarks>
		public override void SetData(WebInterfaceOperationSettings operation)
		{
			if(operation == null)
				return;

			if(operation.Parameters == null)
				return;

			// With no backing element, a fresh member-of parameters element is attached to the
			// operation and wrapped in new settings, so Translate below has parameters to read.
			// The cast throws if the operation element is of another type.
			if(operation.Parameters.ConfigurationObject == null)
			{
				var element = (DirectoryGridViewOperationElement)operation.ConfigurationObject;

				element.Parameters = new DirectoryObjectMembersOperationParametersElement();

				operation.Parameters = new WebInterfaceMembersOperationParametersSettings(operation.ConfigurationType);
				operation.Parameters.ConfigurationObject = element.Parameters;
				operation.Parameters.Load();
			}

			var model = Translate(operation);

			this.presenter = new Presenter(model, operation.ConfigurationType);
			// Subscribed after Translate has filled the model, so loading the model raises no
			// change notifications.
			model.PropertyChanged += OnChanged;
			// The presenter must exist before Init, which receives it.
			this.criteriaView.Init(this.presenter);

			WebInterfaceMembersOperationParametersSettings operationParams = ((WebInterfaceMembersOperationParametersSettings)operation.Parameters);
			this.enableCheck.Checked = operationParams.Parameters.Enabled;
			// CheckedChanged fires only when the value actually changes, so the panel state is set
			// here as well.
			this.containerPanel.Enabled = this.enableCheck.Checked;
		}

		private IErrorInfo GetError()
		{
			// A disabled operation reports no errors, so the settings under the panel go
			// unchecked.
			if(!this.enableCheck.Checked)
				return null;

			if(this.presenter == null)
				return null;
			
			var error = this.presenter.GetError();
			if(error != null)
				return error;

			// At least one of the predefined query or the custom filter must be chosen.
			if(this.presenter.Model.ShowLdapFilter || this.presenter.Model.ShowSelected)
				return null;

			var defaultError = ErrorInfo.CreateError(
			    "",
			    Resources.FilterNotSpecifiedErrorTitle,
			    Resources.MembersFilterNotSpecifiedErrorText);

			return defaultError;
		}

		private static ViewModel Translate(WebInterfaceOperationSettings operation)
		{
			var operationParams = ((WebInterfaceMembersOperationParametersSettings) operation.Parameters);

			WebInterfaceMembersParametersSettings membersParams = operationParams.Parameters;

			var model = new ViewModel
				{
					LdapFilter = membersParams.LdapFilter,
					UsersEnabledChecked = membersParams.ObjectType.Has(SearchObjectTypes.UsersEnabled),
					UsersDisabledChecked = membersParams.ObjectType.Has(SearchObjectTypes.UsersDisabled),
					GroupsChecked = membersParams.ObjectType.Has(SearchObjectTypes.Groups),
					ContactsChecked = membersParams.ObjectType.Has(SearchObjectTypes.Contacts),
					ComputersChecked = membersParams.ObjectType.Has(SearchObjectTypes.Computers),
					ShowSelected = membersParams.FilterSelection.Has(MemberFilterSelection.Selected),
					ShowLdapFilter = membersParams.FilterSelection.Has(MemberFilterSelection.Ldap)
					
				};
			return model;
		}

		/// <summary>
		/// Sets or clears one flag.
		/// </summary>
		private static void Set(ref SearchObjectTypes options, SearchObjectTypes option, bool needSet)
		{
			if (needSet)
				options |= option;
			else
				options &= ~option;
		}

		private void enableCheck_CheckedChanged(object sender, EventArgs e)
		{
			this.containerPanel.Enabled = this.enableCheck.Checked;
			// Switching the operation on or off counts as an edit.
			OnChanged(this, EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.criteriaView = new MembersCriteriaView();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.enableCheck = new System.Windows.Forms.CheckBox();
			this.containerPanel = new System.Windows.Forms.Panel();
			this.paneTextLabel = new System.Windows.Forms.Label();
			this.paneTextPanel = new System.Windows.Forms.Panel();
			this.groupBox.SuspendLayout();
			this.containerPanel.SuspendLayout();
			this.paneTextPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// criteriaView
			// 
			this.criteriaView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.criteriaView.Name = "criteriaView";
			// 
			// groupBox
			// 
			this.groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox.Controls.Add(this.enableCheck);
			this.groupBox.Controls.Add(this.containerPanel);
			this.groupBox.Name = "groupBox";
			this.groupBox.TabStop = false;
			// 
			// enableCheck
			// 
			this.enableCheck.AutoSize = true;
			this.enableCheck.Location = new System.Drawing.Point(8, 0);
			this.enableCheck.Text = this.Text;
			this.enableCheck.Name = "enableCheck";
			this.enableCheck.UseVisualStyleBackColor = true;
			this.enableCheck.CheckedChanged += new System.EventHandler(this.enableCheck_CheckedChanged);
			// 
			// containerPanel
			// 
			this.containerPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.containerPanel.SetBounds(6, 22, 420, 300);
			this.containerPanel.Controls.Add(this.criteriaView);
			this.containerPanel.Name = "containerPanel";
			// 
			// paneTextLabel
			// 
			this.paneTextLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.paneTextLabel.Name = "paneTextLabel";
			// 
			// paneTextPanel
			// 
			this.paneTextPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.paneTextPanel.Height = 24;
			this.paneTextPanel.Controls.Add(this.paneTextLabel);
			this.paneTextPanel.Name = "paneTextPanel";
			// 
			// MembersOperationTabPane
			// 
			this.Size = new System.Drawing.Size(440, 360);
			this.Controls.Add(this.groupBox);
			this.Controls.Add(this.paneTextPanel);
			this.Name = "MembersOperationTabPane";
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.containerPanel.ResumeLayout(false);
			this.paneTextPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
