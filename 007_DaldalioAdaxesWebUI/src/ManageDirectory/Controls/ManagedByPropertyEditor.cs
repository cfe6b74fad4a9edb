namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Web.UI;
	using global::Resources;
	using Daldalio.Adaxes.Interop.Adsi.Schema;
	using Daldalio.Adaxes.Web.ManageDirectory;
	using Daldalio.Adaxes.Web.UI.Common.Controls;
	using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange;
	using Daldalio.Adaxes.Web.Utils;

	/// <summary>
	/// Edits the "managedBy" property.
	/// </summary>
	public class ManagedByPropertyEditor : SmartPropertyEditor
	{
		/// <summary>
		/// Both names are reported as affected, so the manager and the flag are loaded together and
		/// the flag can be bound next to the manager.
		/// </summary>
		private static readonly string[] affectedPropertyNames =
		{
			"managedBy",
			"adm-ManagerCanUpdateMembershipViaNativeTools"
		};

		private Daldalio.Adaxes.Web.ManageDirectory.PropertyInfo managerCanUpdateMembershipPropertyInfo;

		public override string PropertyName
		{
			get
			{
				return "managedBy";
			}
			set
			{
				// This editor is fixed to the "managedBy" property, so assigning PropertyName
				// always throws.
				throw new NotSupportedException();
			}
		}

		protected override string ClientSideTypeName
		{
			get
			{
				return "Daldalio.Adaxes.ManagedByPropertyEditor";
			}
		}

		protected override IList<string> AffectedPropertyNames
		{
			get
			{
				return affectedPropertyNames;
			}
		}

		protected override void DataBind(IDictionary<string, Daldalio.Adaxes.Web.ManageDirectory.PropertyInfo> data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// The flag is present only when it was retrieved. When it is missing, the field keeps
			// its previous value and every later branch treats null as "no checkbox".
			if (data.ContainsKey("adm-ManagerCanUpdateMembershipViaNativeTools"))
			{
				managerCanUpdateMembershipPropertyInfo = data["adm-ManagerCanUpdateMembershipViaNativeTools"];
			}

			// The flag's info is captured before base binding runs, because binding calls
			// SetValueFromDataSource and the panel DataBind, and both read that field.
			base.DataBind(data);
		}

		protected override PropertyModification[] GetModifications()
		{
			List<PropertyModification> mods = new List<PropertyModification>();
			mods.AddRange(base.GetModifications());

			// Manage the second property, if the property was retrieved.
			if (managerCanUpdateMembershipPropertyInfo != null)
			{
				// We can only supports concurrently editing of the the manager and canUpdateMembership property if there
				// is only one manager, so this is why the editing of those properties is linked.
				ControlCollection editorPanels = GetValueEditorPanels();
				// The flag is written only when there is exactly one manager panel. With zero
				// panels or with several, only the base modifications are returned.
				if (editorPanels.Count == 1)
				{
					ManagedByValueEditorPanel editorPanel = (ManagedByValueEditorPanel)editorPanels[0];

					// If the checkbox is editable or the value has be changed by the user, then save the value to the server.
					if (managerCanUpdateMembershipPropertyInfo.Editable || editorPanel.OriginalCanUpdateMembership != editorPanel.CanUpdateMembership)
					{
						PropertyModification modification = new PropertyModification("adm-ManagerCanUpdateMembershipViaNativeTools", editorPanel.CanUpdateMembership);
						mods.Add(modification);
					}
				}
			}

			return mods.ToArray();
		}

		internal override ValueEditorPanel CreateValueEditorPanel(int index)
		{
			return new ManagedByValueEditorPanel(index, this);
		}

		internal override void SetValueFromDataSource(ValueEditorPanel valueEditorPanel, object value)
		{
			base.SetValueFromDataSource(valueEditorPanel, value);

			if (managerCanUpdateMembershipPropertyInfo != null)
			{
				bool? managerCanUpdateMemberShip = null;
				// With no stored values the result stays null unless a default applies.
				if (managerCanUpdateMembershipPropertyInfo.Values.Count > 0)
				{
					managerCanUpdateMemberShip = (bool)managerCanUpdateMembershipPropertyInfo.Values[0];
				}

				// A pattern default, when one exists, overrides the stored value.
				if (managerCanUpdateMembershipPropertyInfo.PropertyPatternItemInfo != null &&
					managerCanUpdateMembershipPropertyInfo.PropertyPatternItemInfo.DefaultValueInfo != null)
				{
					managerCanUpdateMemberShip =
						(bool)managerCanUpdateMembershipPropertyInfo.PropertyPatternItemInfo.DefaultValueInfo.DefaultValue;
				}

				// When neither a stored value nor a default exists, the checkbox keeps whatever
				// state it already had.
				if (managerCanUpdateMemberShip.HasValue)
				{
					ManagedByValueEditorPanel editorPanel = (ManagedByValueEditorPanel)valueEditorPanel;
					editorPanel.CanUpdateMembership = managerCanUpdateMemberShip.Value;
				}
			}
		}

		private class ManagedByValueEditorPanel : ValueEditorPanel
		{
			/// <summary>
			/// Css class for a 'can update membership' check box.
			/// </summary>
			private const string canUpdateMembershipCheckBoxCssClass = "managedByEditor-canUpdateMShipCBox";

			/// <summary>
			/// Css class for an access denied validator.
			/// </summary>
			private const string accessDeniedValidatorCssClass = "managedByEditor-accessDeniedValidator";

			/// <summary>
			/// Check box indicating if the manager can update membership of the Exchange distribution list via native tools.
			/// </summary>
			private CheckBox canUpdateMembershipCheckBox;

			public ManagedByValueEditorPanel(int index, SmartPropertyEditor parentEditor) : base(index, parentEditor)
			{
			}

			/// <summary>
			/// Called by the ASP.NET page framework to notify server controls that use composition-based 
			/// implementation to create any child controls they contain in preparation 
			/// for posting back or rendering.
			/// </summary>
			protected override void CreateChildControls()
			{
				base.CreateChildControls();

				canUpdateMembershipCheckBox = new CheckBox();
				canUpdateMembershipCheckBox.ID = "CanUpMShipCBox";
				Controls.Add(canUpdateMembershipCheckBox);
				canUpdateMembershipCheckBox.CssClass = "checkbox " + canUpdateMembershipCheckBoxCssClass;
				canUpdateMembershipCheckBox.Text = Strings.ManagerCanUpdateMembershipViaNativeTools;
			}

			/// <summary>
			/// Performs data binding.
			/// </summary>
			public override void DataBind()
			{
				base.DataBind();

				ManagedByPropertyEditor editor = (ManagedByPropertyEditor)ParentEditor;
				// The checkbox is hidden when the flag was not retrieved.
				if (editor.managerCanUpdateMembershipPropertyInfo == null)
				{
					canUpdateMembershipCheckBox.Visible = false;
				}
				else
				{
					// For a read-only flag, a validator is added that rejects any change to the
					// checkbox, together with a callout that describes the right the user is
					// missing.
					if (!editor.managerCanUpdateMembershipPropertyInfo.Editable)
					{
						AccessDeniedValidator accessDeniedValidator = new AccessDeniedValidator(this);
						accessDeniedValidator.ID = "ADVal";
						Controls.Add(accessDeniedValidator);

						accessDeniedValidator.ControlToValidate = canUpdateMembershipCheckBox.ID;
						// Display is None because the message is shown by the callout extender
						// instead.
						accessDeniedValidator.Display = System.Web.UI.WebControls.ValidatorDisplay.None;
						// The validator joins the form's validation group so that it blocks the
						// same submit as the other editors.
						accessDeniedValidator.ValidationGroup = ParentEditor.ParentFormView.ValidatorValidationGroup;
						accessDeniedValidator.SetFocusOnError = true;
						accessDeniedValidator.ErrorMessage = Strings.AccessDenied;
						accessDeniedValidator.CssClass = accessDeniedValidatorCssClass;

						ValidatorCalloutExtender valEx = new ValidatorCalloutExtender();
						valEx.ID = "ADValEx";
						Controls.Add(valEx);
						valEx.TargetControlID = accessDeniedValidator.ID;
						valEx.ErrorDescription = string.Format(
							CultureInfo.CurrentCulture,
							Strings.GrantRevokeRightMembershipDescriptionTemplate,
							AdsiSchemaHelper.GetPropertyDisplayName(
								"adm-ManagerCanUpdateMembershipViaNativeTools",
								(string)null,
								(IAdmServiceSchema)null)
							);

						valEx.Width = new System.Web.UI.WebControls.Unit(300, System.Web.UI.WebControls.UnitType.Pixel);
					}
				}
			}

			/// <summary>
			/// Gets or sets a value indicating whether a managed by can update membership.
			/// </summary>
			/// <value>
			/// <c>true</c> if a managed by can update membership; otherwise, <c>false</c>.
			/// </value>
			public bool CanUpdateMembership
			{
				get
				{
					EnsureChildControls();
					return canUpdateMembershipCheckBox.Checked;
				}
				set
				{
					EnsureChildControls();
					canUpdateMembershipCheckBox.Checked = value;
				}
			}

			/// <summary>
			/// Gets the original managed by value.
			/// </summary>
			/// <value>The original managed by value.</value>
			public string OriginalManagedByValue
			{
				get
				{
					// Returns null when the object had no manager originally. That null is
					// compared case-insensitively against the current value during validation.
					if (ParentEditor.PropertyInfo.OriginalValues.Count == 0)
					{
						return null;
					}
					return (string)ParentEditor.PropertyInfo.OriginalValues[0];
				}
			}

			/// <summary>
			/// Gets the original can update membership.
			/// </summary>
			/// <value>The original can update membership.</value>
			public bool OriginalCanUpdateMembership
			{
				get
				{
					ManagedByPropertyEditor editor = (ManagedByPropertyEditor)ParentEditor;

					// A missing property or an empty original value reads as false. With no stored
					// value, toggling the box on therefore counts as a change.
					if (editor.managerCanUpdateMembershipPropertyInfo == null)
					{
						return false;
					}

					if (editor.managerCanUpdateMembershipPropertyInfo.OriginalValues.Count == 0)
					{
						return false;
					}
					return (bool)editor.managerCanUpdateMembershipPropertyInfo.OriginalValues[0];
				}
			}

			/// <summary>
			/// Custom validator for managed by, restricts changing the 'can update membership' property.
			/// </summary>
			private class AccessDeniedValidator : BaseValidator
			{
				/// <summary>
				/// The managed by value editor panel.
				/// </summary>
				private ManagedByValueEditorPanel valueEditorPanel;

				/// <summary>
				/// Initializes a new instance of the <see cref="AccessDeniedValidator"/> class.
				/// </summary>
				/// <param name="valueEditorPanel">The value editor panel.</param>
				public AccessDeniedValidator(ManagedByValueEditorPanel valueEditorPanel)
				{
					this.valueEditorPanel = valueEditorPanel;
				}

				/// <summary>
				/// Determines whether the value of the associated input control is valid.
				/// </summary>
				/// <returns>
				/// true if the control value is valid; otherwise, false.
				/// </returns>
				protected override bool EvaluateIsValid()
				{
					// Any change to the checkbox fails validation. This validator exists only when
					// the flag is not editable.
					if (valueEditorPanel.CanUpdateMembership != valueEditorPanel.OriginalCanUpdateMembership)
					{
						return false;
					}

					string value = (string)valueEditorPanel.Value;
					// Allow saving if the manager doesn't change and the manager can update membership or manager is changed and the
					// manager can't update membership.
					return StringComparer.OrdinalIgnoreCase.Equals(value, valueEditorPanel.OriginalManagedByValue) ||
						!valueEditorPanel.CanUpdateMembership;
				}

				/// <summary>
				/// Gets the client validation function name.
				/// </summary>
				protected override string ClientScriptValidationFunction
				{
					get
					{
						return "Daldalio.Adaxes.ManagedByPropertyEditor._accessDeniedValidatorValidate";
					}
				}

				/// <summary>
				/// Adds the client script parameters.
				/// </summary>
				/// <param name="initParameters">The init parameters.</param>
				protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
				{
					if (initParameters == null)
					{
						throw new ArgumentNullException("initParameters");
					}

					base.AddClientScriptParameters(initParameters);

					// The client validator receives the same original values so that it can repeat
					// this check in the browser.
					initParameters.Add("OriginalManagedByValue", valueEditorPanel.OriginalManagedByValue);
					initParameters.Add("OriginalManagerCanUpdateMembershipValue", valueEditorPanel.OriginalCanUpdateMembership);
				}
			}
		}
	}
}
