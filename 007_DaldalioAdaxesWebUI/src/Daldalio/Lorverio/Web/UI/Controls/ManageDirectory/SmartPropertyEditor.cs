/*
 * Builds and drives a property editor that shows one or more value rows for a single directory
 * property, plus an "add" link and a details tooltip describing default-value generation and
 * constraints. DataBind(data) selects this property's PropertyEditorInfo by PropertyName, and
 * DataBindChildren then fills the rows from it on the first request, or on any request when the
 * property is read-only. On an editable postback, OnInit rebuilds the rows from the row indexes
 * stored as JSON in a hidden field, which OnPreRender rewrites on each request. Each row is a
 * ValueEditorPanel with its own input control, remove link and validators, and AddValues/AddMasks
 * gather the rows' results into caller-supplied maps keyed by PropertyName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Lorverio.Interop.Adsi.PropertyPatterns;
using Daldalio.Lorverio.Utils;
using Daldalio.Lorverio.Web.ManageDirectory;
using Daldalio.Lorverio.Web.UI.Core;
using Daldalio.Lorverio.Web.UI.ValueProcessors;
using Daldalio.Lorverio.Web.Utils;
using Daldalio.Lorverio.Web;
using Daldalio.Lorverio.Web.UI.ClientSide;
using System.Web.Script.Serialization;

namespace Daldalio.Lorverio.Web.UI.Controls.ManageDirectory
{
    /// <summary>
    /// Represents an editor for single and multivalued properties
    /// that combines built-in value processors capabilities with
    /// multivalued attributes processing and value pattern matching.
    /// </summary>
    /// <remarks>
    /// <para>The editor represents the property as a property editor
    /// don't wasting vertical space and reusing visual elements if possible.</para>
    /// </remarks>
    public class SmartPropertyEditor : PropertyEditor
    {
        /// <summary>
        /// Represents the value tooltip class.
        /// </summary>
        [ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/ManageDirectory/PropertyToolTipControl.js")]
        [ClientScriptComponentType("Daldalio.Lorverio.PropertyToolTipControl")]
        private class PropertyToolTip : ToolTip
        {
            #region CSS class constants
            /// <summary>
            /// CSS class names placed on the tooltip's sections so that style sheets can target
            /// each part separately.
            /// </summary>
            private const string defaultValueCssClass = "defaultValue";
            private const string hrPanelCssClass = "hr";
            private const string errorPanelCssClass = "error";
            private const string linksPanelCssClass = "links"; 
            /// <summary>
            /// Appended by TruncateString; its length is subtracted from the cut point, so a
            /// truncated result still ends exactly StringMaxLength characters into the overlong
            /// word.
            /// </summary>
            private const string trucatedStringSuffix = "...";
            #endregion

            #region Regular expression constants
            /// <summary>
            /// Matches a value reference such as %name%, %name,12% or %name,12,x%: a name without
            /// commas or percent signs, optionally followed by a number and then by one more
            /// character. Used only to decide whether the Disable link is shown.
            /// </summary>
            private static readonly Regex referenceRegExp = new Regex(@"%[^,%]+(?:(?:,[0-9]+)(?:,.)?)?%", RegexOptions.Multiline | RegexOptions.Compiled);
            /// <summary>
            /// Matches exactly one character (whitespace or '+') per separator, which
            /// TruncateString's offset arithmetic depends on.
            /// </summary>
            private static readonly Regex spacingSeparatorRegExp = new Regex(@"[\s\+]", RegexOptions.Multiline | RegexOptions.Compiled);
            #endregion

            #region Private fields
            /// <summary>
            /// Zero, the field's default, turns truncation off entirely.
            /// </summary>
            private int stringMaxLength;
            private PropertyPatternInfo dataSource;
            /// <summary>
            /// Read only while CreateChildControls runs, so HideLinks has an effect only if it is
            /// called before the tooltip builds its children.
            /// </summary>
            private bool showLinks = true;
            #endregion

            #region Instantiation and destruction
            /// <summary>
            /// Initializes a new instance of the <see cref="PropertyToolTip"/> class.
            /// </summary>
            public PropertyToolTip()
                : base()
            {
                // Clears the base tooltip's HideIfClickOnMe flag; this tooltip carries its own
                // action links inside it.
                HideIfClickOnMe = false;
            }
            #endregion

            #region Properties
            /// <summary>
            /// Gets or sets a data source that provides the tooltip's
            /// data.
            /// </summary>
            public PropertyPatternInfo DataSource
            {
                get
                {
                    return this.dataSource;
                }
                set
                {
                    this.dataSource = value;
                }
            }

            /// <summary>
            /// Gets or sets the maximum length of the displayed string.
            /// </summary>
            /// <remarks>Applied to the default value only.</remarks>
            public int StringMaxLength
            {
                get
                {
                    return this.stringMaxLength;
                }
                set
                {
                    this.stringMaxLength = value;
                }
            }
            #endregion

            #region Public methods
            /// <summary>
            /// Makes the action links invisible.
            /// </summary>
            public void HideLinks()
            {
                showLinks = false;
            }
            #endregion

            #region Overridden methods
            /// <summary>
            /// Creates the tooltip controls
            /// </summary>
            protected override void CreateChildControls()
            {
                // DataSource is dereferenced without a null check, so it must be assigned before
                // the children are built; SmartPropertyEditor assigns it only when there is a
                // default value or at least one constraint to show.
                if (DataSource.DefaultValue != null)
                {
                    // Create default value section
                    Panel defaultValuePanel = new Panel();
                    defaultValuePanel.CssClass = defaultValueCssClass;
                    Controls.Add(defaultValuePanel);

                    Label defaultValuesTitleLabel = new Label();
                    defaultValuesTitleLabel.Text = Resources.Strings.DefaultValuesTitle;
                    defaultValuesTitleLabel.Style[HtmlTextWriterStyle.FontWeight] = "bold";
                    defaultValuePanel.Controls.Add(defaultValuesTitleLabel);
                    defaultValuePanel.Controls.Add(new LiteralControl("<br/>"));

                    Label defaultValueLabel = new Label();
                    defaultValuePanel.Controls.Add(defaultValueLabel);
                    // The literal prefix and the encoded expression label below are separate
                    // controls so that only the expression carries the defaultValue CSS class.
                    defaultValueLabel.Controls.Add(new LiteralControl(Resources.Strings.GeneratingExpression + " "));

                    Label defaultValueExpressionLabel = new Label();
                    defaultValueExpressionLabel.CssClass = defaultValueCssClass;
                    // Truncation runs before HTML encoding, so the length limit counts raw
                    // characters rather than entity-escaped ones.
                    defaultValueExpressionLabel.Text = this.Context.Server.HtmlEncode(this.TruncateString(DataSource.DefaultValue.ToString()));
                    defaultValueLabel.Controls.Add(defaultValueExpressionLabel);

                    // Create Actions links
                    if (this.showLinks)
                    {
                        // The links panel is right-aligned inline and is created only when links
                        // are shown, so a read-only editor gets the default value text with no
                        // actions.
                        Panel actionsPanel = new Panel();
                        actionsPanel.CssClass = linksPanelCssClass;
                        actionsPanel.Style[HtmlTextWriterStyle.TextAlign] = "right";
                        defaultValuePanel.Controls.Add(actionsPanel);

                        string val = DataSource.DefaultValue as string;
                        // The Disable link appears only for a string default that contains at
                        // least one value reference; a non-string default or a plain literal gets
                        // only the Generate link.
                        if (null != val && PropertyToolTip.referenceRegExp.IsMatch(val))
                        {
                            HyperLink disableLink = new HyperLink();
                            // A no-op script URL, so clicking neither navigates nor posts back.
                            disableLink.NavigateUrl = "javascript:{}";
                            disableLink.Text = Resources.Strings.Disable;
                            actionsPanel.Controls.Add(disableLink);
                            actionsPanel.Controls.Add(new LiteralControl("&nbsp;|&nbsp;"));
                        }

                        HyperLink generateLink = new HyperLink();
                        generateLink.NavigateUrl = "javascript:{}";
                        generateLink.Text = Resources.Strings.Generate;
                        actionsPanel.Controls.Add(generateLink);
                    }

                    // Create error section
                    Panel errorPanel = new Panel();
                    // Starts hidden; nothing on the server ever makes it visible.
                    errorPanel.Style[HtmlTextWriterStyle.Display] = "none";
                    errorPanel.CssClass = errorPanelCssClass;
                    defaultValuePanel.Controls.Add(errorPanel);
                }

                // A separator line is added only when both the default value section and the
                // constraints section are rendered.
                if (DataSource.DefaultValue != null
                    && (DataSource.Constraints.Count > 0 || DataSource.Required))
                {
                    // Add horizontal line
                    Panel hrPanel = new Panel();
                    hrPanel.CssClass = hrPanelCssClass;
                    Controls.Add(hrPanel);
                }

                if (DataSource.Constraints.Count > 0 || DataSource.Required)
                {
                    // Create constraints section
                    Panel constraintsPanel = new Panel();
                    Controls.Add(constraintsPanel);

                    Label constraintsTitleLabel = new Label();
                    constraintsTitleLabel.Text = Resources.Strings.ConstraintsTitle;
                    constraintsTitleLabel.Style[HtmlTextWriterStyle.FontWeight] = "bold";
                    constraintsPanel.Controls.Add(constraintsTitleLabel);

                    BulletedList constraintsList = new BulletedList();
                    // A required property gets a "required" bullet ahead of any constraint
                    // descriptions, so the section also appears for a required property that has
                    // no constraints.
                    if (DataSource.Required)
                    {
                        constraintsList.Items.Add(Resources.Strings.PropertyRequired);
                    }

                    foreach (IAdmPropertyPatternConstraint constraint in DataSource.Constraints)
                    {
                        // Each constraint description goes through the same truncation as the
                        // default value, even though the property's remarks mention only the
                        // default value.
                        constraintsList.Items.Add(this.TruncateString(constraint.Description));
                    }

                    constraintsPanel.Controls.Add(constraintsList);
                }
            }
            #endregion

            #region Private class methods
            /// <summary>
            /// Cuts the text inside the first word longer than StringMaxLength, where words are
            /// split on single whitespace or '+' characters. Example with StringMaxLength 4 and "ab
            /// cdefghij": the parts are "ab" and "cdefghij", the second is too long, its start
            /// offset is 2+1=3, the cut point is 3+4=7, and the result is the first 7-3=4
            /// characters "ab c" followed by "...". Text whose words all fit is returned unchanged,
            /// however long the whole string is.
            /// </summary>
            private string TruncateString(string originalString)
            {
                if (this.StringMaxLength == 0)
                {
                    return originalString;
                }

                string[] parts = PropertyToolTip.spacingSeparatorRegExp.Split(originalString);
                int lastValidIndex = -1;
                // Only the first overlong part matters; anything after it is discarded by the cut.
                for (int i = 0; i < parts.Length; i++)
                {
                    if (parts[i].Length > StringMaxLength)
                    {
                        lastValidIndex = i;
                        break;
                    }
                }

                if (lastValidIndex < 0)
                {
                    return originalString;
                }

                int lastValidCharIndex = 0;
                for (int i = 0; i < lastValidIndex; i++)
                {
                    // Adds one for the separator after each earlier part; this is exact only
                    // because each separator match is a single character.
                    lastValidCharIndex += parts[i].Length + 1;
                }

                lastValidCharIndex += this.StringMaxLength;
                return originalString.Substring(0, lastValidCharIndex - trucatedStringSuffix.Length) + trucatedStringSuffix;
            }
            #endregion
        }

        #region Class ValueEditorPanel
        /// <summary>
        /// One value row of the editor, holding the input control, remove link, validators and
        /// callout extenders. Its children are built lazily, and building them reads the parent's
        /// EditorInfo, ValueProcessor and ParentFormView, so the parent must be data bound before
        /// any property of the row is accessed.
        /// </summary>
        internal class ValueEditorPanel : Panel
        {
            #region Private constants
            private const string requiredValidatorSuffix = "_rVal";
            private const string constraintValidatorSuffix = "_cVal";
            private const string calloutExtenderSuffix = "_Ex";
            #endregion

            #region Private fields
            /// <summary>
            /// Row position used for ordering rows, for the input control ID ("InCtrl" plus the
            /// index), and for the indexes list saved in client state.
            /// </summary>
            private readonly int index;
            private readonly SmartPropertyEditor parentEditor;
            private WebControl valueEditor;
            private HyperLink removeLink;
            private RequiredValidator requiredValidator;
            /// <summary>
            /// Set when the input became a drop-down of allowed values; Value and Mask then bypass
            /// the value processor's adapter.
            /// </summary>
            private bool valueRangeControlWasCreated;
            #endregion

            #region Instantiation and destruction
            public ValueEditorPanel(int index, SmartPropertyEditor parentEditor)
            {
                this.index = index;
                this.parentEditor = parentEditor;
            }
            #endregion

            #region Properties
            public int Index
            {
                get
                {
                    return index;
                }
            }

            /// <summary>
            /// Null when no required validator was created, that is for a read-only editor or for a
            /// single-valued property that is not required.
            /// </summary>
            public RequiredValidator RequiredValidator
            {
                get
                {
                    EnsureChildControls();
                    return requiredValidator;
                }
            }

            public HyperLink RemoveLink
            {
                get
                {
                    EnsureChildControls();
                    return removeLink;
                }
            }

            public object Value
            {
                get
                {
                    EnsureChildControls();
                    // A drop-down row returns its selected text, and an empty selection (the
                    // leading blank item) becomes null, so AddValues skips it.
                    if (this.valueRangeControlWasCreated)
                    {
                        string val = ((DropDownList)this.valueEditor).Text;
                        if (!string.IsNullOrEmpty(val))
                        {
                            return val;
                        }
                        return null;
                    }
                    return parentEditor.ValueProcessor.EditorAdapter.GetValue(valueEditor);
                }
                set
                {
                    EnsureChildControls();
                    if (this.valueRangeControlWasCreated)
                    {
                        // Null is turned into the empty string, which selects the blank first item
                        // of the drop-down.
                        string strVal = (null == value) ? string.Empty : value.ToString();

                        DropDownList list = (DropDownList)this.valueEditor;
                        bool exist = false;
                        // The loop does not stop at the first match, so if several items share the
                        // value, the last one ends up selected.
                        for (int i = 0; i < list.Items.Count; i++)
                        {
                            ListItem item = list.Items[i];
                            if (StringComparer.Ordinal.Equals(item.Value, strVal))
                            {
                                list.SelectedIndex = i;
                                exist = true;
                            }
                        }

                        // A value missing from the allowed list is appended as a new item and
                        // selected, so an existing value outside the range is still shown rather
                        // than lost.
                        if (!exist)
                        {
                            ListItem item = new ListItem(strVal, strVal);
                            list.Items.Add(item);
                            list.SelectedIndex = list.Items.Count - 1;
                        }
                    }
                    else
                    {
                        parentEditor.ValueProcessor.EditorAdapter.SetValue(valueEditor, value);
                    }
                }
            }

            /// <summary>
            /// A drop-down row reports 0, so it adds nothing when AddMasks ORs the rows together.
            /// </summary>
            public int Mask
            {
                get
                {
                    this.EnsureChildControls();
                    if (this.valueRangeControlWasCreated)
                    {
                        return 0;
                    }
                    return parentEditor.ValueProcessor.EditorAdapter.GetValueMaskFlags(valueEditor);
                }
            }
            #endregion

            #region Overriden methods
            /// <summary>
            /// Raises the DataBinding event and builds the children without binding them; values
            /// are pushed in later through Value.
            /// </summary>
            public override void DataBind()
            {
                OnDataBinding(EventArgs.Empty);
                EnsureChildControls();
            }

            protected override void CreateChildControls()
            {
                // The input control must come first, because the validators below copy its ID into
                // ControlToValidate and into their own IDs.
                AddInputControl();
                AddRemoveLink();
                AddRequiredValidator();
                AddConstraintValidators();

                AddClearPanel();
            }
            #endregion

            #region Protected methods
            protected virtual DropDownList CreateValueRangeControl(IAdmValueRangeConstraint rangeConstraint)
            {
                DropDownList list = new DropDownList();
                // Leading blank item, so that "no value" can be selected; Value's getter maps it
                // back to null.
                list.Items.Add(string.Empty);
                // The constraint's Values are cast to an object array, and each value's ToString()
                // becomes both the item text and the item value.
                foreach (object value in (object[])rangeConstraint.Values)
                {
                    list.Items.Add(new ListItem(value.ToString(), value.ToString()));
                }
                return list;
            }
            #endregion

            #region Private methods
            private void AddInputControl()
            {
                Panel inputPanel = new Panel();
                inputPanel.CssClass = editorCssClass;
                Controls.Add(inputPanel);

                IAdmValueRangeConstraint rangeConstraint = parentEditor.FindValueRangeConstraint();
                // A drop-down replaces the processor's editor only for a value range constraint
                // that lists allowed values; when the constraint's AreValuesDenied flag is set,
                // the ordinary editor is used.
                if (rangeConstraint != null && !rangeConstraint.AreValuesDenied)
                {
                    valueEditor = CreateValueRangeControl(rangeConstraint);
                    valueRangeControlWasCreated = true;
                }
                else
                {
                    valueEditor = CreateValueProcessorControl();
                }

                // The ID derives from the row index, so rows rebuilt on postback with the same
                // indexes get the same IDs and receive their posted values.
                valueEditor.ID = "InCtrl" + index.ToString(CultureInfo.InvariantCulture);
                // On a read-only editor the input is disabled instead of hidden, so existing
                // values still show.
                valueEditor.Enabled = parentEditor.Editable;
                inputPanel.Controls.Add(valueEditor);
            }

            private WebControl CreateValueProcessorControl()
            {
                // The value processor is looked up anew through the parent on each use, keyed by
                // PropertyName.
                return parentEditor.ValueProcessor.EditorAdapter.CreateEditor(parentEditor.ParentFormView.ValueEditContext);
            }

            private void AddRequiredValidator()
            {
                // Every row of an editable multivalued property gets a required validator, even
                // when the property is not required, so that DataBindChildren can enable it later;
                // single-valued optional properties get none.
                if (!parentEditor.Editable
                    || (!parentEditor.EditorInfo.SchemaInfo.MultiValued && !parentEditor.EditorInfo.Required))
                {
                    return;
                }

                requiredValidator = new RequiredValidator();
                requiredValidator.ID = valueEditor.ID + requiredValidatorSuffix;
                requiredValidator.ErrorMessage = ClientStrings.UnspecifiedValue;
                // Starts enabled only for required properties; DataBindChildren enables it on
                // every row whenever there are two or more rows.
                requiredValidator.Enabled = parentEditor.EditorInfo.Required;
                InitValidatorCommonProperties(requiredValidator);
                Controls.Add(requiredValidator);

                ValidatorCalloutExtender calloutExtender = new ValidatorCalloutExtender();
                InitValidatorExtenderCommonProperties(calloutExtender, requiredValidator);
                calloutExtender.ErrorDescription = Resources.Strings.UnspecifiedValueDescription;
                Controls.Add(calloutExtender);
            }

            private void AddConstraintValidators()
            {
                if (!parentEditor.Editable)
                {
                    return;
                }

                int validatorCount = 0;
                // A MinLength or MaxLength of zero means that bound is absent, so this block runs
                // only when at least one bound is set.
                if (parentEditor.EditorInfo.SchemaInfo.MinLength > 0 || parentEditor.EditorInfo.SchemaInfo.MaxLength > 0)
                {
                    TextBox textBox = this.valueEditor as TextBox;
                    // For a single-line TextBox with no real minimum (MinLength 0 or 1), the
                    // browser's maxlength limit is used instead of a validator; multi-line boxes
                    // and other editors get a ValueLengthValidator.
                    if (parentEditor.EditorInfo.SchemaInfo.MinLength <= 1 && textBox != null && textBox.TextMode == TextBoxMode.SingleLine)
                    {
                        textBox.MaxLength = parentEditor.EditorInfo.SchemaInfo.MaxLength;
                    }
                    else
                    {
                        ValueLengthValidator valueLengthValidator = new ValueLengthValidator();
                        // The running counter keeps validator IDs unique within the row, for
                        // example InCtrl0_cVal0, InCtrl0_cVal1.
                        valueLengthValidator.ID = valueEditor.ID + constraintValidatorSuffix + validatorCount.ToString(CultureInfo.InvariantCulture);
                        valueLengthValidator.MinLength = parentEditor.EditorInfo.SchemaInfo.MinLength;
                        valueLengthValidator.MaxLength = parentEditor.EditorInfo.SchemaInfo.MaxLength;
                        valueLengthValidator.ErrorMessage = Resources.Strings.SchemaConstraintViolation;
                        this.InitValidatorCommonProperties(valueLengthValidator);
                        Controls.Add(valueLengthValidator);

                        ValidatorCalloutExtender calloutExtender = new ValidatorCalloutExtender();
                        InitValidatorExtenderCommonProperties(calloutExtender, valueLengthValidator);
                        calloutExtender.ErrorDescription = GetSchemaValueLengthErrorDescription(parentEditor.EditorInfo.SchemaInfo.MinLength, parentEditor.EditorInfo.SchemaInfo.MaxLength);
                        Controls.Add(calloutExtender);

                        validatorCount++;
                    }
                }

                // One validator and one callout are added per pattern constraint, in the
                // constraints' order, continuing the same counter as the length validator.
                if (parentEditor.EditorInfo.PropertyPatternInfo != null)
                {
                    foreach (IAdmPropertyPatternConstraint constraint in parentEditor.EditorInfo.PropertyPatternInfo.Constraints)
                    {
                        // The validator type is chosen by the factory from the constraint and the
                        // property's ADSI type.
                        BaseConstraintValidator constraintValidator = BaseConstraintValidator.CreateValidator(constraint, parentEditor.EditorInfo.SchemaInfo.AdsType);
                        constraintValidator.ID = valueEditor.ID + constraintValidatorSuffix + validatorCount.ToString(CultureInfo.InvariantCulture);
                        this.InitValidatorCommonProperties(constraintValidator);
                        Controls.Add(constraintValidator);

                        ValidatorCalloutExtender calloutExtender = new ValidatorCalloutExtender();
                        calloutExtender.ErrorDescription = constraintValidator.ErrorDescription;
                        InitValidatorExtenderCommonProperties(calloutExtender, constraintValidator);
                        Controls.Add(calloutExtender);

                        validatorCount++;
                    }
                }
            }

            /// <summary>
            /// Settings shared by all of the row's validators, so they validate this row's input
            /// within the form's validation group.
            /// </summary>
            private void InitValidatorCommonProperties(BaseValidator validator)
            {
                validator.ControlToValidate = this.valueEditor.ID;
                // Validators render no inline text; their messages appear only through the callout
                // extenders attached to them.
                validator.Display = ValidatorDisplay.None;
                validator.ValidationGroup = this.parentEditor.ParentFormView.ValidatorValidationGroup;
                validator.SetFocusOnError = true;
            }

            private static void InitValidatorExtenderCommonProperties(ValidatorCalloutExtender extender, BaseValidator validator)
            {
                // The extender ID is the validator ID plus "_Ex", which stays unique because
                // validator IDs are unique.
                extender.ID = validator.ID + calloutExtenderSuffix;
                extender.TargetControlID = validator.ID;
            }

            private void AddRemoveLink()
            {
                removeLink = new HyperLink();
                removeLink.CssClass = removeLinkCssClass;
                removeLink.NavigateUrl = "javascript:{}";
                removeLink.Text = Resources.Strings.Remove;
                // The remove link is always created, so RemoveLink is never null, but it is
                // visible only when the editor is editable; DataBindChildren also hides it when
                // there is a single row.
                removeLink.Visible = parentEditor.Editable;
                Controls.Add(removeLink);
            }

            private void AddClearPanel()
            {
                Panel clearPanel = new Panel();
                // A clearing block that ends any left floats inside the row.
                clearPanel.Style["clear"] = "left";
                Controls.Add(clearPanel);
            }
            #endregion

            #region Private static methods
            /// <summary>
            /// Zero means the bound is absent. Example: min 0 and max 64 gives the "not greater
            /// than 64" text, min 2 and max 0 gives "not less than 2", and min 2 and max 64 uses
            /// the template that takes both bounds.
            /// </summary>
            private static string GetSchemaValueLengthErrorDescription(int minLength, int maxLength)
            {
                if (minLength == 0)
                {
                    return string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Strings.ValueLengthMustNotGreaterThanTemplate, maxLength);
                }

                if (maxLength == 0)
                {
                    return string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Strings.ValueLengthMustNotLessThanTemplate, minLength);
                }

                return string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Strings.ValueLengthMustNotLessGreaterThenTemplate, minLength, maxLength);
            }
            #endregion
        }
        #endregion

        #region Private constants
        /// <summary>
        /// CSS classes for the editor's containers; editorCssClass and removeLinkCssClass are also
        /// used by the nested row class.
        /// </summary>
        private const string smartEditorCssClass = "sEdit";
        private const string container1CssClass = "c1";
        private const string container2CssClass = "c2";
        private const string editorPanelCssClass = "ePanel";
        private const string editorCssClass = "editor";
        private const string removeLinkCssClass = "remove";
        private const string propertyPatternsPanelCssClass = "ppPanel";
        private const string addLinkPanelCssClass = "addPanel";
        #endregion

        #region Private static fields
        /// <summary>
        /// Same shape as the tooltip's reference pattern, with capture groups; used to keep a
        /// default value that contains references out of the input on first load.
        /// </summary>
        private static Regex valueReferenceRegex = new Regex(@"%([^,%]+)(?:(?:,([0-9]+))(?:,(.))?)?%");
        #endregion

        #region Private constant fields
        /// <summary>
        /// Shared serializer for the client state JSON, used by both LoadClientState and
        /// SaveClientState.
        /// </summary>
        private static readonly JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
        #endregion

        #region Private controls
        private HyperLink addLink;
        private Panel addLinkPanel;
        private Panel container1Panel;
        private Panel container2Panel;
        private Panel propertyPatternsPanel;
        private Label propertyPatternsSeparatorLabel;
        private System.Web.UI.WebControls.Image propertyPatternsIcon;
        private PropertyToolTip propertyPatternsToolTip;
        /// <summary>
        /// Carries the row indexes between requests; it must exist before OnInit reads its posted
        /// value.
        /// </summary>
        private HiddenField clientStateHiddenField;
        #endregion

        #region Private fields
        /// <summary>
        /// Set only by DataBind(data); Editable, ContainsEditableControls, DataBindChildren and the
        /// rows all dereference it.
        /// </summary>
        private PropertyEditorInfo editorInfo;
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets a value that indicates whether the property should be displayed as a
        /// single value property, actually.
        /// </summary>
        [DefaultValue(false)]
        public bool ForcePropertyBeSingleValue
        {
            get
            {
                // Kept in view state; it affects only whether the Add link is shown, not how many
                // rows are populated from existing values.
                return this.ViewStateAccessor.GetValue("ForcePropertyBeSingleValue", false);
            }
            set
            {
                this.ViewStateAccessor.SetValue("ForcePropertyBeSingleValue", value);
            }
        }

        /// <summary>
        /// Gets or sets a property name that the editor is bounded to.
        /// </summary>
        /// <value>Is empty by default.</value>
        /// <remarks>Must be specified as lower case.</remarks>
        public virtual string PropertyName
        {
            get
            {
                // Used as the key into every map passed to DataBind, AddValues, AddMasks and
                // AddRequredPropertyNames, and for the value processor lookup.
                return this.ViewStateAccessor.GetValue("PropertyName", string.Empty);
            }
            set
            {
                this.ViewStateAccessor.SetValue("PropertyName", value);
            }
        }
        #endregion

        #region Properties
        public PropertyEditorInfo EditorInfo
        {
            get
            {
                return this.editorInfo;
            }
        }

        /// <summary>
        /// Returns true if editor can contain editable controls and needs 
        /// smart editing features (like dynamic creating of controls).
        /// </summary>
        public override bool ContainsEditableControls
        {
            get
            {
                return this.EditorInfo.Editable;
            }
        }
        #endregion

        #region Protected properties
        protected virtual bool Editable
        {
            get
            {
                return EditorInfo.Editable;
            }
        }

        protected virtual ICollection<object> Values
        {
            get
            {
                List<object> list = new List<object>();
                // Rows are read in container order, which CreateAndAddItemInternal keeps sorted by
                // index; rows whose value is null are skipped.
                foreach (ValueEditorPanel panel in container2Panel.Controls)
                {
                    object val = panel.Value;
                    if (val != null)
                    {
                        list.Add(val);
                    }
                }

                // Returns null rather than an empty collection when no row has a value, so
                // AddValues stores a null array for the property.
                if (list.Count > 0)
                {
                    return list.AsReadOnly();
                }
                return null;
            }
        }
        #endregion

        #region Private properties
        private ValueProcessor ValueProcessor
        {
            get
            {
                // The factory is obtained for the current page on each access, and the processor
                // is chosen by PropertyName.
                ValueProcessorFactory factory = ValueProcessorFactory.GetCurrent(Page, true);
                return factory.GetValueProcessor(this.PropertyName);
            }
        }
        #endregion

        #region Public methods
        public override void AddRequredPropertyNames(IDictionary<string, bool> propertyNames)
        {
            if (propertyNames == null)
            {
                throw new ArgumentNullException("propertyNames");
            }

            // An existing entry, together with its flag, is left unchanged; a new entry is added
            // with false.
            if (!propertyNames.ContainsKey(this.PropertyName))
            {
                propertyNames.Add(this.PropertyName, false);
            }
        }

        public override void AddMasks(IDictionary<string, int> map)
        {
            if (map == null)
            {
                throw new ArgumentNullException("map");
            }

            // ORs the mask flags of all rows. Example: rows reporting 1 and 4 give 5; drop-down
            // rows report 0. If the result is 0, the map is not touched, so an existing entry for
            // the property survives.
            int mask = 0;
            foreach (ValueEditorPanel panel in this.container2Panel.Controls)
            {
                mask |= panel.Mask;
            }

            if (mask != 0)
            {
                map[this.PropertyName] = mask;
            }
        }

        public override void AddValues(IDictionary<string, object[]> map)
        {
            if (map == null)
            {
                throw new ArgumentNullException("map");
            }

            ICollection<object> values = this.Values;
            object[] array;
            if (values == null)
            {
                array = null;
            }
            else
            {
                array = new object[values.Count];
                values.CopyTo(array, 0);
            }

            // Always writes the entry, overwriting any earlier one, even when the value is null.
            map[this.PropertyName] = array;
        }

        public override void DataBind(IDictionary<string, PropertyEditorInfo> data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The caller must have fetched this property; a missing key is reported as an error
            // rather than leaving EditorInfo null.
            if (!data.ContainsKey(this.PropertyName))
            {
                string exceptionMessage = ExceptionHelper.FormatMessage(Strings.ErrorInfoPropertyNotFetchedTemplate, this.PropertyName);
                throw new InvalidOperationException(exceptionMessage);
            }

            this.editorInfo = data[this.PropertyName];

            // Runs the parameterless DataBind below, whose null check is satisfied now that
            // editorInfo is set.
            this.DataBind();
        }

        public override void DataBind()
        {
            // Guards callers that call DataBind() directly without first supplying the data
            // dictionary.
            if (this.EditorInfo == null)
            {
                throw new HttpException(ExceptionHelper.FormatMessage(Strings.ErrorPropertyMustNotBeNullTemplate, "EditorInfo"));
            }
            base.DataBind();
        }
        #endregion

        #region Overridden methods
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Appends the editor's class to any class already set. CssClass is reassigned, so the
            // page's own class is kept alongside sEdit.
            if (string.IsNullOrEmpty(this.CssClass))
            {
                this.CssClass = smartEditorCssClass;
            }
            else
            {
                this.CssClass = this.CssClass + " " + smartEditorCssClass;
            }
            base.AddAttributesToRender(writer);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Only postbacks rebuild rows from client state; on a first request the rows come from
            // PopulateItemsFromDataSource during data binding.
            if (this.Page.IsPostBack)
            {
                // The hidden field is assigned only in PopulatePropertyValuesCell, so the child
                // controls must exist before its UniqueID is read. Rows are rebuilt this early so
                // their input IDs exist when posted data is loaded.
                this.EnsureChildControls();
                this.LoadClientState(this.Context.Request.Form[this.clientStateHiddenField.UniqueID]);
            }
        }
        
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs after any row changes made during the request, so the saved indexes match the
            // rows that will be rendered.
            this.clientStateHiddenField.Value = this.SaveClientState();
        }

        protected override void PopulatePropertyValuesCell()
        {
            // Fill the property value cell w/ inner HTML
            this.clientStateHiddenField = new HiddenField();
            // A fixed ID, so the field's UniqueID is the same on each request and LoadClientState
            // can find the posted value.
            this.clientStateHiddenField.ID = "ClientState";
            PropertyValuesCell.Controls.Add(this.clientStateHiddenField);

            // The value containers are added before the property patterns panel, which fixes their
            // order in the cell.
            this.CreateContainer1Panel();
            this.CreatePropertyPatternsPanel();
        }

        protected override void DataBindChildren()
        {
            // Supplies a display name from the schema only when none was set explicitly, adding a
            // trailing colon.
            if (string.IsNullOrEmpty(PropertyDisplayName))
            {
                PropertyDisplayName = AdsiSchemaHelper.GetPropertyDisplayName(PropertyName, ParentFormView.TargetObjectContext.Snapshot.Class) + ":";
            }

            if (EditorInfo.Required)
            {
                PropertyNameLabel.Style[HtmlTextWriterStyle.FontWeight] = "bold";
            }

            // On an editable postback the rows were already rebuilt from client state and receive
            // the posted values, so repopulating them here would discard the user's input.
            if (!Page.IsPostBack || !Editable)
            {
                PopulateItemsFromDataSource();
            }

            // With two or more rows, every existing required validator is enabled, so each row
            // must be filled even for an optional property; a blank row is expected to be removed
            // instead.
            if (container2Panel.Controls.Count > 1)
            {
                foreach (ValueEditorPanel itemPanel in container2Panel.Controls)
                {
                    if (itemPanel.RequiredValidator != null)
                    {
                        itemPanel.RequiredValidator.Enabled = true;
                    }
                }
            }
            else if (container2Panel.Controls.Count == 1)
            {
                // With exactly one row, its remove link and the separator before the details icon
                // are hidden.
                ValueEditorPanel panel = (ValueEditorPanel)container2Panel.Controls[0];
                panel.RemoveLink.Style[HtmlTextWriterStyle.Display] = "none";
                propertyPatternsSeparatorLabel.Style[HtmlTextWriterStyle.Display] = "none";
            }

            // The Add link is offered only for a multivalued, editable property that is not forced
            // to single value.
            if (EditorInfo.SchemaInfo.MultiValued && Editable && !ForcePropertyBeSingleValue)
            {
                addLinkPanel.Visible = true;
            }
            else
            {
                addLinkPanel.Visible = false;
            }

            this.propertyPatternsIcon.Width = ParentFormView.PropertyPatternsIconWidth;
            this.propertyPatternsIcon.Height = ParentFormView.PropertyPatternsIconHeight;
            this.propertyPatternsIcon.ImageUrl = ParentFormView.PropertyPatternsIconUrl;

            this.propertyPatternsToolTip.CssClass = ParentFormView.PropertyPatternsToolTipCssClass;
            this.propertyPatternsToolTip.Width = ParentFormView.PropertyPatternsToolTipWidth;
            // Zero from the form view turns tooltip truncation off.
            this.propertyPatternsToolTip.StringMaxLength = ParentFormView.PropertyPatternsToolTipStringMaxLength;

            // The details panel is hidden when there is no pattern info or when the pattern has
            // neither a default value nor any constraint; only then is the tooltip's DataSource
            // left unset.
            if (null == EditorInfo.PropertyPatternInfo
                || !(null != EditorInfo.PropertyPatternInfo.DefaultValue || EditorInfo.PropertyPatternInfo.Constraints.Count > 0))
            {
                // Hide "Details" link if there is nothing to display
                propertyPatternsPanel.Visible = false;
            }
            else
            {
                propertyPatternsPanel.Visible = true;
                propertyPatternsToolTip.DataSource = EditorInfo.PropertyPatternInfo;

                // A read-only editor keeps the tooltip but without its Disable and Generate links.
                if (!Editable)
                {
                    // Hide auto-generation links
                    propertyPatternsToolTip.HideLinks();
                }
            }

            // Called after the rows and the tooltip are configured, so binding the children sees
            // the final settings.
            base.DataBindChildren();
        }
        #endregion

        #region Internal methods
        internal virtual ValueEditorPanel CreateValueEditorPanel(int index)
        {
            // Internal virtual factory method through which CreateAndAddItemInternal creates every
            // row.
            return new ValueEditorPanel(index, this);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// container1 holds container2 (the rows) followed by the Add link panel, so newly added
        /// rows render above the link.
        /// </summary>
        private void CreateContainer1Panel()
        {
            this.container1Panel = new Panel();
            this.container1Panel.CssClass = container1CssClass;
            this.PropertyValuesCell.Controls.Add(this.container1Panel);

            this.CreateContainer2Panel();
            this.CreateAddLinkPanel();
        }

        private void CreateContainer2Panel()
        {
            this.container2Panel = new Panel();
            this.container2Panel.CssClass = container2CssClass;
            this.container1Panel.Controls.Add(this.container2Panel);
        }

        private void CreateAddLinkPanel()
        {
            this.addLinkPanel = new Panel();
            this.addLinkPanel.CssClass = addLinkPanelCssClass;
            this.container1Panel.Controls.Add(this.addLinkPanel);

            this.addLink = new HyperLink();
            this.addLink.Text = Resources.Strings.Add;
            this.addLink.NavigateUrl = "javascript:{}";
            this.addLinkPanel.Controls.Add(this.addLink);
        }

        private void CreatePropertyPatternsPanel()
        {
            this.propertyPatternsPanel = new Panel();
            this.propertyPatternsPanel.CssClass = propertyPatternsPanelCssClass;
            this.PropertyValuesCell.Controls.Add(this.propertyPatternsPanel);

            this.propertyPatternsSeparatorLabel = new Label();
            this.propertyPatternsSeparatorLabel.Text = "|";
            this.propertyPatternsPanel.Controls.Add(this.propertyPatternsSeparatorLabel);

            HyperLink propertyPatternsLink = new HyperLink();
            propertyPatternsLink.ID = "PPLink";
            propertyPatternsLink.NavigateUrl = "javascript:{}";
            this.propertyPatternsPanel.Controls.Add(propertyPatternsLink);

            this.propertyPatternsIcon = new System.Web.UI.WebControls.Image();
            this.propertyPatternsIcon.AlternateText = Resources.Strings.ValueGeneratingConstraints;
            propertyPatternsLink.Controls.Add(this.propertyPatternsIcon);

            this.propertyPatternsToolTip = new PropertyToolTip();
            // The tooltip attaches to the details link by that link's ID.
            this.propertyPatternsToolTip.TargetControlID = propertyPatternsLink.ID;
            this.propertyPatternsPanel.Controls.Add(this.propertyPatternsToolTip);
        }

        private void PopulateItemsFromDataSource()
        {
            EnsureChildControls();
            // Starts from an empty row list, so repeated data binding does not duplicate rows.
            if (container2Panel.Controls.Count > 0)
            {
                container2Panel.Controls.Clear();
            }

            // A property with no values still gets one empty row at index 0, so there is always
            // something to edit.
            if (EditorInfo.Values.Count == 0)
            {
                ValueEditorPanel itemPanel = CreateAndAddItemInternal(0);

                // A default value is applied only when the form view asks for generation on load
                // and a default value exists.
                if (ParentFormView.GenerateValuesOnLoad && null != EditorInfo.PropertyPatternInfo && null != EditorInfo.PropertyPatternInfo.DefaultValue)
                {
                    if (EditorInfo.PropertyPatternInfo.DefaultValue.GetType() == typeof(string))
                    {
                        // A template that contains value references is not put into the editor as is.
                        string defaultValue = (string)EditorInfo.PropertyPatternInfo.DefaultValue;
                        // A string template containing a value reference is left out so that the
                        // raw template does not end up in the input; a plain string default is
                        // applied as is.
                        if (!valueReferenceRegex.IsMatch(defaultValue))
                        {
                            itemPanel.Value = defaultValue;
                        }
                    }
                    else
                    {
                        // A default of any other type is assigned directly; a drop-down row shows
                        // it through ToString().
                        itemPanel.Value = EditorInfo.PropertyPatternInfo.DefaultValue;
                    }
                }
            }
            else
            {
                // One row per existing value, indexed 0, 1, 2 and so on in the order of
                // EditorInfo.Values.
                int index = 0;
                foreach (object o in EditorInfo.Values)
                {
                    ValueEditorPanel itemPanel = CreateAndAddItemInternal(index);
                    itemPanel.Value = o;
                    index++;
                }
            }
        }

        /// <summary>
        /// Inserts the new row before the first row with a larger index, keeping rows sorted.
        /// Example: with rows 0 and 2, a new row 1 is inserted at position 1; a duplicate index
        /// goes after the rows that already have it.
        /// </summary>
        private ValueEditorPanel CreateAndAddItemInternal(int index)
        {
            this.EnsureChildControls();
            ValueEditorPanel item = CreateValueEditorPanel(index);
            item.CssClass = editorPanelCssClass;
            
            int itemIndex = 0;
            for (; itemIndex < this.container2Panel.Controls.Count; itemIndex++)
            {
                ValueEditorPanel panel = (ValueEditorPanel)this.container2Panel.Controls[itemIndex];
                if (panel.Index > index)
                {
                    break;
                }
            }

            this.container2Panel.Controls.AddAt(itemIndex, item);

            return item;
        }

        private void LoadClientState(string str)
        {
            try
            {
                // Rebuilds one row per saved index. If the JSON has no "indexes" key, no rows are
                // created.
                Dictionary<string, object> structure = SmartPropertyEditor.jsSerializer.Deserialize<Dictionary<string, object>>(str);
                object objIndexes;
                if (structure.TryGetValue("indexes", out objIndexes))
                {
                    ArrayList indexes = (ArrayList)objIndexes;
                    // Each entry is unboxed to int; a non-integer entry raises
                    // InvalidCastException, which is handled below.
                    foreach (int index in indexes)
                    {
                        this.CreateAndAddItemInternal(index);
                    }
                }
            }
            // Errors while handling the state: fall back to a single value editor.
            catch (ArgumentException) { this.CreateAndAddItemInternal(0); }
            catch (InvalidCastException) { this.CreateAndAddItemInternal(0); }
            catch (InvalidOperationException) { this.CreateAndAddItemInternal(0); }
        }

        private string SaveClientState()
        {
            // Only "indexes" is read back by LoadClientState; the other entries go into the JSON
            // without being read on the server.
            Dictionary<string, object> structure = new Dictionary<string, object>();
            structure.Add("propertyName", this.PropertyName);
            structure.Add("required", this.EditorInfo.Required);

            if (null != this.EditorInfo.PropertyPatternInfo && null != this.EditorInfo.PropertyPatternInfo.DefaultValue)
            {
                structure.Add("defaultValue", this.EditorInfo.PropertyPatternInfo.DefaultValue);
            }

            // The flag is present when any value range constraint exists, including one whose
            // AreValuesDenied flag is set, which AddInputControl handles differently.
            if (null != this.FindValueRangeConstraint())
            {
                structure.Add("rangeConstraintExist", true);
            }

            // Indexes are saved in container order, which is ascending because of
            // CreateAndAddItemInternal.
            List<int> indexes = new List<int>(container2Panel.Controls.Count);
            foreach (ValueEditorPanel panel in container2Panel.Controls)
            {
                indexes.Add(panel.Index);
            }
            structure.Add("indexes", indexes);

            return jsSerializer.Serialize(structure);
        }

        /// <summary>
        /// Returns the first value range constraint in the pattern's constraint order, or null when
        /// there is no pattern info or no such constraint.
        /// </summary>
        private IAdmValueRangeConstraint FindValueRangeConstraint()
        {
            if (null == this.EditorInfo.PropertyPatternInfo)
            {
                return null;
            }

            foreach (IAdmPropertyPatternConstraint constraint in this.EditorInfo.PropertyPatternInfo.Constraints)
            {
                if (constraint.Type == ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE)
                {
                    return (IAdmValueRangeConstraint)constraint;
                }
            }

            return null;
        }
        #endregion
    }
}
