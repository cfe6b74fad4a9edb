/*
 * Builds a composite editor for an Office 365 account that renders as a div holding a four-row
 * table (tenant, location, licenses, sign-in status) and a panel with Save and Cancel buttons.
 * Callers configure it only through the explicit IO365PropertiesEditor properties, which forward
 * each setting to the child control or row that owns it. The location editor builds its drop-down
 * and tooltip during PreRender from the value-range constraint of the property pattern it was
 * given, and falls back to a plain text box. The licenses editor adds no child controls itself and
 * passes its settings to client script through its script descriptor. The sign-in status editor is
 * a pair of radio buttons in one group.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Linq;
using System.Text.RegularExpressions;
using Resources;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.O365;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using DropDownList = Daldalio.Adaxes.Web.UI.Common.Controls.DropDownList;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using RadioButton = Daldalio.Adaxes.Web.UI.Common.Controls.RadioButton;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.O365
{
	/// <summary>
	/// Property editor for Office 365 account objects,
	/// which groups all Office 365 properties in a single editor.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.O365PropertiesEditor")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/O365PropertiesEditor.js")]
	public class O365PropertiesEditor : ScriptControlBase, IO365PropertiesEditor, INamingContainer
	{
		private const string DefaultCssClass = "o365PropEditor";
		private const string PropertyEditorTableCssClass = "o365PropEditor-tbl";
		private const string PropertyEditorRowCssClass = "o365PropEditor-propRow";
		private const string TenantIconLabelCssClass = "o365PropEditor-tenantIconLbl";
		private const string LicensesEditorCssClass = "o365PropEditor-licensesCtrl";
		private const string SignInStatusEditorCssClass = "o365PropEditor-signInEditor";
		private const string LocationEditorCssClass = "o365PropEditor-locationEditor";
		private const string ButtonPanelCssClass = "o365PropEditor-btnPnl";
		private const string SaveButtonCssClass = "o365PropEditor-saveBtn";
		private const string CancelButtonCssClass = "o365PropEditor-cancelBtn";

		private CustomPropertyViewTableRow tenantViewRow;
		private CustomPropertyViewTableRow locationEditRow;
		private CustomPropertyViewTableRow licensesEditRow;
		private CustomPropertyViewTableRow signInStatusEditRow;

		private IconLink tenantIconLabel;
		private LocationEditor locationEditor;
		private O365LicensesEditor licensesEditor;
		private SignInStatusEditor signInStatusEditor;
		private Panel buttonPanel;
		private ClientButton saveButton;

		/// <summary>Initializes a new instance of the <see cref="O365PropertiesEditor"/> class.</summary>
		public O365PropertiesEditor() : base()
		{
			EnabledClientState = true;
		}

		#region IO365PropertiesEditor properties

		/// <summary>
		/// Every interface accessor calls EnsureChildControls first because the child fields are
		/// only assigned in CreateChildControls. Without that call, setting a property before the
		/// control tree is built would dereference a null field.
		/// </summary>
		bool IO365PropertiesEditor.ShowButtonPanel
		{
			// Hiding the panel hides both Save and Cancel, while ShowSaveButton below hides only
			// Save.
			get { EnsureChildControls(); return buttonPanel.Visible; }
			set { EnsureChildControls(); buttonPanel.Visible = value; }
		}

		bool IO365PropertiesEditor.ShowSaveButton
		{
			get { EnsureChildControls(); return saveButton.Visible; }
			set { EnsureChildControls(); saveButton.Visible = value; }
		}

		string IO365PropertiesEditor.TenantDisplayName
		{
			// The tenant name is shown as the text of the icon link in the tenant row. That row is
			// view-only and has no editor.
			get { EnsureChildControls(); return tenantIconLabel.Text; }
			set { EnsureChildControls(); tenantIconLabel.Text = value; }
		}

		bool IO365PropertiesEditor.TenantVisible
		{
			// Toggles the whole table row, label cell included, not just the value control.
			get { EnsureChildControls(); return tenantViewRow.Visible; }
			set { EnsureChildControls(); tenantViewRow.Visible = value; }
		}

		bool IO365PropertiesEditor.LocationVisible
		{
			get { EnsureChildControls(); return locationEditRow.Visible; }
			set { EnsureChildControls(); locationEditRow.Visible = value; }
		}

		bool IO365PropertiesEditor.LicensesVisible
		{
			get { EnsureChildControls(); return licensesEditRow.Visible; }
			set { EnsureChildControls(); licensesEditRow.Visible = value; }
		}

		bool IO365PropertiesEditor.SignInStatusVisible
		{
			get { EnsureChildControls(); return signInStatusEditRow.Visible; }
			set { EnsureChildControls(); signInStatusEditRow.Visible = value; }
		}

		bool IO365PropertiesEditor.DisplayOnlySpecificLicenses
		{
			// Stored in the licenses editor's view state and sent to client script, so the value
			// survives postbacks.
			get { EnsureChildControls(); return licensesEditor.DisplayOnlySpecificLicenses; }
			set { EnsureChildControls(); licensesEditor.DisplayOnlySpecificLicenses = value; }
		}

		string[] IO365PropertiesEditor.VisibleLicenses
		{
			get { EnsureChildControls(); return licensesEditor.VisibleLicenses; }
			set { EnsureChildControls(); licensesEditor.VisibleLicenses = value; }
		}

		bool IO365PropertiesEditor.LocationEnabled
		{
			get { EnsureChildControls(); return locationEditor.Enabled; }
			set { EnsureChildControls(); locationEditor.Enabled = value; }
		}

		bool IO365PropertiesEditor.LicensesEnabled
		{
			get { EnsureChildControls(); return licensesEditor.Enabled; }
			set { EnsureChildControls(); licensesEditor.Enabled = value; }
		}

		bool IO365PropertiesEditor.SignInStatusEnabled
		{
			get { EnsureChildControls(); return signInStatusEditor.Enabled; }
			set { EnsureChildControls(); signInStatusEditor.Enabled = value; }
		}

		PropertyPatternItemInfo IO365PropertiesEditor.LocationPropertyPattern
		{
			// Only stored here. The location editor reads the pattern's value-range constraint in
			// its PreRender, so the pattern must be set before PreRender on every request that
			// should show the list.
			get { EnsureChildControls(); return locationEditor.PropertyPattern; }
			set { EnsureChildControls(); locationEditor.PropertyPattern = value; }
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Gets a value corresponding to a HTML element that will be rendered for the control.
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
		/// </summary>
		protected override void CreateChildControls()
		{
			var propertyEditorTable = new Table();
			this.Controls.Add(propertyEditorTable);
			propertyEditorTable.CssClass = PropertyEditorTableCssClass;

			// Rows are added in a fixed order: tenant, location, licenses, sign-in status. The
			// caption of each row comes from a resource string passed to the row constructor.
			tenantViewRow = new CustomPropertyViewTableRow(ManageDirectoryStrings.Tenant);
			propertyEditorTable.Rows.Add(tenantViewRow);
			tenantViewRow.CssClass = PropertyEditorRowCssClass;

			tenantIconLabel = new IconLink();
			tenantViewRow.PropertyValueCell.Controls.Add(tenantIconLabel);
			tenantIconLabel.CssClass = TenantIconLabelCssClass;
			tenantIconLabel.IconUrl = CommonImages.BuildImageUrl("o365tenant.png");

			locationEditRow = new CustomPropertyViewTableRow(ManageDirectoryStrings.Location);
			propertyEditorTable.Rows.Add(locationEditRow);
			locationEditRow.CssClass = PropertyEditorRowCssClass;

			locationEditor = new LocationEditor();
			locationEditRow.PropertyValueCell.Controls.Add(locationEditor);
			locationEditor.CssClass = LocationEditorCssClass;

			licensesEditRow = new CustomPropertyViewTableRow(ManageDirectoryStrings.Licenses);
			propertyEditorTable.Rows.Add(licensesEditRow);
			licensesEditRow.CssClass = PropertyEditorRowCssClass;

			licensesEditor = new O365LicensesEditor();
			licensesEditRow.PropertyValueCell.Controls.Add(licensesEditor);
			licensesEditor.CssClass = LicensesEditorCssClass;

			signInStatusEditRow = new CustomPropertyViewTableRow(ManageDirectoryStrings.SignInStatus);
			propertyEditorTable.Rows.Add(signInStatusEditRow);
			signInStatusEditRow.CssClass = PropertyEditorRowCssClass;

			signInStatusEditor = new SignInStatusEditor();
			signInStatusEditRow.PropertyValueCell.Controls.Add(signInStatusEditor);
			signInStatusEditor.CssClass = SignInStatusEditorCssClass;

			buttonPanel = new Panel();
			this.Controls.Add(buttonPanel);
			buttonPanel.CssClass = ButtonPanelCssClass;

			// Save is kept in a field so ShowSaveButton can toggle it. Cancel is local and can
			// only be hidden together with the whole panel.
			saveButton = new ClientButton();
			buttonPanel.Controls.Add(saveButton);
			saveButton.Text = Strings.Save;
			// Both buttons share the generic button class, and each has its own class that tells
			// it apart.
			saveButton.CssClass = "button " + SaveButtonCssClass;

			var cancelButton = new ClientButton();
			buttonPanel.Controls.Add(cancelButton);
			cancelButton.Text = Strings.Cancel;
			cancelButton.CssClass = "button " + CancelButtonCssClass;

			// The base implementation runs after every child exists.
			base.CreateChildControls();
		}

		/// <summary>
		/// Builds the CSS classes.
		/// </summary>
		/// <param name="cssClassBuilder">The CSS class builder.</param>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			// The default class is appended before the base classes. SignInStatusEditor uses the
			// opposite order.
			if(cssClassBuilder == null) { throw new ArgumentNullException("cssClassBuilder"); }
			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
			base.BuildCssClass(cssClassBuilder);
		}

		#endregion

		#region IClientVisible members

		/// <summary>
		/// Gets or sets a value indicating whether the control displays client side.
		/// </summary>
		public bool ClientVisible
		{
			get
			{
				// Reads only the inline display style, so the result is false only when display is
				// exactly "none". A stylesheet rule that hides the control is not seen here.
				return Style[HtmlTextWriterStyle.Display] != "none";
			}
			set
			{
				if(value)
				{
					// Removing the entry, instead of writing a display value, lets stylesheet
					// rules decide again. Unlike Visible, the control is still rendered and is
					// only hidden in the browser.
					Style.Remove(HtmlTextWriterStyle.Display);
				}
				else
				{
					Style[HtmlTextWriterStyle.Display] = "none";
				}
			}
		}

		#endregion

		#region Embedded classes

		/// <summary>
		/// Drop-down list based editor for the location
		/// </summary>
		private class LocationEditor : Panel, INamingContainer
		{
			private const int ToolTipWidth = 320;
			/// <summary>
			/// A word is truncated only when it is longer than this many characters. Shorter words
			/// never trigger truncation, however long the whole text is.
			/// </summary>
			private const int ToolTipMaxStringLength = 50;
			private const string TrucatedStringSuffix = "...";
			private const string LocationListCssClass = "o365PropEditor-locationList";
			private const string LocationTextBoxCssClass = "o365PropEditor-locationTbox";
			private const string LocationToolTipCssClass = "o365PropEditor-locationToolTip";
			private const string LocationToolTipTitleCssClass = "o365PropEditor-locationToolTipTitle";
			/// <summary>
			/// Splits on any single whitespace or '+' character. Multiline has no effect here
			/// because the pattern has no ^ or $ anchors.
			/// </summary>
			private static readonly Regex SpacingSeparatorRegExp = new Regex(@"[\s\+]",
				RegexOptions.Multiline | RegexOptions.Compiled);

			private DropDownList locationList;
			private TextBox locationTextBox;
			private Panel toolTipPanel;
			private ToolTip toolTip;

			/// <summary>
			/// A plain field, not view state, so it is lost between requests and must be assigned
			/// again on each one.
			/// </summary>
			private PropertyPatternItemInfo propertyPattern;

			#region Overrides

			/// <summary>
			/// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
			/// </summary>
			protected override void CreateChildControls()
			{
				locationList = new DropDownList();
				this.Controls.Add(locationList);
				locationList.CssClass = LocationListCssClass;

				toolTipPanel = new Panel();
				this.Controls.Add(toolTipPanel);
				// Stays hidden unless PreRender finds a usable value-range constraint.
				toolTipPanel.Visible = false;
				toolTipPanel.CssClass = LocationToolTipCssClass;

				var tagLink = new HyperLink();
				// The fixed ID lets TargetControlID point at the link. Because LocationEditor is a
				// naming container, the ID stays unique for each editor instance.
				tagLink.ID = "PPLink";
				// The javascript:{} URL makes a click on the link do nothing, so the link only
				// serves as the tooltip's target.
				tagLink.NavigateUrl = "javascript:{}";
				toolTipPanel.Controls.Add(tagLink);

				var tagIcon = new SpriteIcon();
				tagLink.Controls.Add(tagIcon);
				tagIcon.IconIndex = 0;

				toolTip = new ToolTip();
				toolTipPanel.Controls.Add(toolTip);
				toolTip.TargetControlID = tagLink.ID;
				toolTip.Width = ToolTipWidth;

				// The free-text fallback, shown only when the drop-down ends up with no items.
				locationTextBox = new TextBox();
				this.Controls.Add(locationTextBox);
				locationTextBox.CssClass = LocationTextBoxCssClass + " textBox";
			}
			protected override void OnPreRender(EventArgs e)
			{
				// PreRender can run before anything has forced the children to be created, so they
				// are built here first.
				EnsureChildControls();
				if(propertyPattern != null)
				{
					ValueRangeConstraintInfo valueRange = GetValueRangeConstraint(propertyPattern);
					// No list and no tooltip are built when there is no value-range constraint or
					// when its AreValuesDenied flag is set. In both cases the text box is shown.
					if(valueRange != null && !valueRange.AreValuesDenied)
					{
						// If the list already has items, for example from an earlier PreRender or
						// restored state, no values are added and no empty entry is inserted. Note
						// that the foreach is the only statement governed by the brace-less if.
						bool itemsLoaded = locationList.Items.Count > 0;
						if(!itemsLoaded)
						foreach(object valueobj in valueRange.Values)
						{
							string value = valueobj.ToString();
							// The display text is looked up in the Countries resources with the
							// raw value as the key. When no entry exists, the value itself is
							// shown, while the item value always stays the raw value.
							string displayName = Countries.ResourceManager.GetString(value);
							if(string.IsNullOrEmpty(displayName))
							{
								displayName = value;
							}
							locationList.Items.Add(new ListItem(displayName, value));
						}
						// A blank first entry is added only on a fresh load that produced at least
						// one value, so the user can choose no location.
						if(!itemsLoaded && locationList.Items.Count > 0)
						{
							// empty value
							locationList.Items.Insert(0, string.Empty);
						}
						// The tooltip's controls are created anew on each PreRender. The title
						// label goes first, followed by the content panel.
						toolTipPanel.Visible = true;
						{
							var toolTipContent = new Panel();
							{ // Title
								var label = new Label();
								toolTip.Controls.Add(label);
								label.CssClass = LocationToolTipTitleCssClass;
								// The title joins every display name of the pattern with ", ". For
								// example, names A and B give "A, B".
								label.Text = string.Join(", ",
									propertyPattern.PropertyPatternDisplayNames.ToArray()
									);
							}
							toolTip.Controls.Add(toolTipContent);
							{ // Body
								var label = new Label();
								label.Text = Strings.ConstraintsTitle;
								label.Style[HtmlTextWriterStyle.FontWeight] = "bold";
								toolTipContent.Controls.Add(label);

								var tooltipDescriptionList = new BulletedList();
								tooltipDescriptionList.Items.Add(
									TruncateString(valueRange.Description)
									);
								toolTipContent.Controls.Add(tooltipDescriptionList);
							}
						}
					}
				}
				// Exactly one input is shown: the drop-down if it holds any items, whatever their
				// source, otherwise the text box.
				if(locationList.Items.Count > 0)
				{
					locationTextBox.Visible = false;
				}
				else
				{
					locationList.Visible = false;
				}
				base.OnPreRender(e);
			}

			#endregion

			#region Properties



			/// <summary>
			/// Gets or sets the property patttern.
			/// </summary>
			/// <value>The property pattern.</value>
			public PropertyPatternItemInfo PropertyPattern
			{
				get { return this.propertyPattern; }
				set { this.propertyPattern = value; }
			}

			#endregion

			#region Utility methods

			/// <summary>
			/// Gets the value range constraint.
			/// </summary>
			/// <param name="pattern">The pattern.</param>
			/// <returns>The value range constraint for the pattern.
			/// Null if the pattern doesn't contain one or is null itself.</returns>
			private static ValueRangeConstraintInfo GetValueRangeConstraint(PropertyPatternItemInfo pattern)
			{
				// Returns the first constraint whose type is value range and casts it to
				// ValueRangeConstraintInfo. Both a null pattern and a pattern with no such
				// constraint give null.
				if(pattern == null) { return null; }
				foreach(var constraint in pattern.Constraints)
				{
					if(constraint.ConstraintType == ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE)
					{
						return (ValueRangeConstraintInfo)constraint;
					}
				}
				return null;
			}

			/// <summary>
			/// Truncates string to a specified length
			/// </summary>
			/// <returns>Truncated string.</returns>
			private string TruncateString(string originalString)
			{
				// Every separator match is exactly one character, and consecutive separators
				// produce empty entries. So summing each word's length plus one gives an exact
				// character offset into the original string.
				var splittedString=SpacingSeparatorRegExp.Split(originalString);
				int stopIndex = -1;
				for(int i = 0; i < splittedString.Length; i++)
				{
					if(splittedString[i].Length > ToolTipMaxStringLength)
					{
						stopIndex=i;
						break;
					}
				}
				// No word exceeds the limit, so the text is returned unchanged.
				if(stopIndex < 0)
				{
					return originalString;
				}
				// The offset counts the words before the long one plus one separator each, then
				// allows the limit's worth of the long word. For "abc def" followed by a
				// 60-character word: 4 + 4 = 8, plus 50 gives 58.
				int truncatedLength = 0;
				for(int i = 0; i < stopIndex; i++)
				{
					truncatedLength += splittedString[i].Length + 1;
				}
				truncatedLength += ToolTipMaxStringLength;
				// Continuing the example, the first 55 characters are kept and "..." is appended,
				// giving 58 characters. The long word keeps 47 characters, and all text after it
				// is dropped.
				return originalString.Substring(0, truncatedLength - TrucatedStringSuffix.Length) + TrucatedStringSuffix;
			}
			#endregion

		}

		/// <summary>
		/// Basic editor for the sign-in status
		/// </summary>
		private class SignInStatusEditor : Panel, INamingContainer
		{
			private const string DefaultCssClass = "signInStatusEdtor";
			private const string RadioButtonPanelCssClass = "signInStatusEdtor-rbPnl";
			private const string AllowedRadioButtonCssClass = "signInStatusEdtor-allowedRB";
			private const string BlockedRadioButtonCssClass = "signInStatusEdtor-blockedRB";
			private const string DescriptionLabelCssClass = "signInStatusEdtor-descrLbl";
			private RadioButton allowedRadioButton;
			private RadioButton blockedRadioButton;

			#region Overrides

			/// <summary>
			/// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
			/// </summary>
			protected override void CreateChildControls()
			{
				// Unlike the outer editor, the base runs before the radio buttons are added.
				base.CreateChildControls();

				allowedRadioButton = new RadioButton();
				allowedRadioButton.ID = "AllowedRB";
				// AddRadioButton overwrites CssClass with "radioBtn", so the specific class must
				// be appended after the call or it would be lost.
				AddRadioButton(allowedRadioButton, ManageDirectoryStrings.Allowed, ManageDirectoryStrings.O365AllowedSignInDescription);
				allowedRadioButton.CssClass += " " + AllowedRadioButtonCssClass;

				blockedRadioButton = new RadioButton();
				blockedRadioButton.ID = "BlockedRB";
				AddRadioButton(blockedRadioButton, ManageDirectoryStrings.Blocked, ManageDirectoryStrings.O365BlockedSignInDescription);
				blockedRadioButton.CssClass += " " + BlockedRadioButtonCssClass;

			}

			/// <summary>
			/// Builds the CSS classes.
			/// </summary>
			/// <param name="cssClassBuilder">The CSS class builder.</param>
			protected override void BuildCssClass(StringBuilder cssClassBuilder)
			{
				if(cssClassBuilder == null) { throw new ArgumentNullException("cssClassBuilder"); }
				base.BuildCssClass(cssClassBuilder);
				// Appends the default class after the classes added by the base.
				HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
			}
			/// <summary>
			/// Gets or sets a value indicating whether the server control is enabled.
			/// </summary>
			/// <returns>true if the server control is enabled; otherwise, false. The default is true.
			/// </returns>
			public override bool Enabled
			{
				get
				{
					return base.Enabled;
				}
				set
				{
					// The setter pushes the value down to both radio buttons, while the getter
					// reports only the panel's own flag.
					EnsureChildControls();
					base.Enabled = value;
					allowedRadioButton.Enabled = value;
					blockedRadioButton.Enabled = value;
				}
			}
			#endregion

			#region Utility methods

			private void AddRadioButton(RadioButton radioButton, string title, string description)
			{
				var radioButtonPanel = new Panel();
				this.Controls.Add(radioButtonPanel);
				radioButtonPanel.Controls.Add(radioButton);
				radioButtonPanel.CssClass = RadioButtonPanelCssClass;

				// Naming the group after this editor's UniqueID makes the two buttons exclusive of
				// each other but independent of the buttons in any other editor on the page.
				radioButton.GroupName = this.UniqueID;
				radioButton.Text = title;
				radioButton.CssClass = "radioBtn";

				// A description label, prefixed with "- ", is added only for a non-empty
				// description.
				if(!string.IsNullOrEmpty(description))
				{
					var descriptionLabel = new Label();
					radioButtonPanel.Controls.Add(descriptionLabel);
					descriptionLabel.Text = "- " + description;
					descriptionLabel.CssClass = DescriptionLabelCssClass;
				}
			}
			#endregion

		}

		/// <summary>
		/// Custom multi-valued editor for licenses
		/// </summary>
		[ClientScriptComponentType("Daldalio.Adaxes.O365LicensesEditor")]
		private class O365LicensesEditor : ScriptControlBase
		{
			#region Overrides

			/// <summary>
			/// Renders as an empty div. The editor creates no child controls, and its settings
			/// reach the client through BuildScriptDescriptor.
			/// </summary>
			protected override HtmlTextWriterTag TagKey
			{
				get
				{
					return HtmlTextWriterTag.Div;
				}
			}

			/// <summary>
			/// Gets a value indicating whether this control supports custom scripts executed on parent page.
			/// </summary>
			protected override bool IsClientSideInjectionEnabled
			{
				get { return true; }
			}

			protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
			{
				if(descriptor == null) { throw new ArgumentNullException("descriptor"); }
				base.BuildScriptDescriptor(descriptor);
				// These three property names are what the client component receives. Renaming one
				// on only one side would leave that setting unread.
				descriptor.AddProperty("enabled", IsEnabled);
				descriptor.AddProperty("visibleLicenses", VisibleLicenses);
				descriptor.AddProperty("displayOnlySpecificLicenses", DisplayOnlySpecificLicenses);
			}
			#endregion

			#region Properties

			/// <summary>
			/// Gets or sets a value determining whether to display only the specific licenses
			/// </summary>
			/// <value>
			/// If <c>true</c> specific licenses plus AD assigned licenses are rendered,
			/// otherwise all licenses plus AD assigned licenses rendered.
			/// </value>
			public bool DisplayOnlySpecificLicenses
			{
				// Stored in view state under its own key, defaulting to false when never set, so
				// it persists across postbacks.
				get { return ViewStateAccessor.GetValue<bool>("displayOnlySpecificLicenses", false); }
				set { ViewStateAccessor.SetValue<bool>("displayOnlySpecificLicenses", value); }
			}


			/// <summary>
			/// Gets or sets the visible licenses.
			/// </summary>
			/// <value>The editor's visible licenses options.</value>
			public string[] VisibleLicenses
			{
				// Kept as an array in view state, so the list survives postbacks and is sent to
				// client script on each render.
				get { return ViewStateAccessor.GetArrayValue<string>("visibleLicenses"); }
				set { ViewStateAccessor.SetArrayValue<string>("visibleLicenses", value); }
			}

			#endregion

		}
		#endregion
	}
}
