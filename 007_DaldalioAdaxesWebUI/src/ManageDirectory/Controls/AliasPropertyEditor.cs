/*
 * Edits the mailNickname attribute under the display name Alias. For every value row it creates an
 * AliasValueEditorPanel in place of the default panel. When a single object is edited, that panel
 * strips disallowed characters from string values as they are assigned. It also adds a
 * browser-side validator with a callout when the property is editable. The editor adds a "View
 * examples" link with a tooltip under the values. PopulatePropertyValuesCell creates that link,
 * and DataBindChildren shows it only when several objects are edited at once.
 */
using System;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using CustomValidator = Daldalio.Adaxes.Web.UI.Common.Controls.CustomValidator;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
using ManageDirectoryStrings = global::Resources.ManageDirectoryStrings;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	public class AliasPropertyEditor : SmartPropertyEditor
	{
		/// <summary>
		/// Appended to the editor's CSS class list by BuildCssClass, after the base classes.
		/// </summary>
		private const string cssClass = "aliasPropEditor";

        /// <summary>
        /// Null until PopulatePropertyValuesCell builds it. DataBindChildren skips the visibility
        /// update while it is null.
        /// </summary>
        private Panel examplesPanel;

        #region ValueEditorPanel class

        private class AliasValueEditorPanel : ValueEditorPanel
        {
            public AliasValueEditorPanel(int index, SmartPropertyEditor parentEditor)
                : base(index, parentEditor)
            {
            }


            public override object Value
            { 
                get
                {
                    return base.Value;
                }
                set
                {
                    //Do not correct Alias manually for multiple mode.
                    if (ParentEditor.ParentFormView.TargetObjects.Count > 1)
                    {
                        base.Value = value;
                        return;
                    }

                    // Non-string values, including null, are stored unchanged.
                    string s = value as string;
                    if (s == null)
                    {
                        base.Value = value;
                        return;
                    }

                    // Example: "john smith@x" keeps j,o,h,n,s,m,i,t,h,x and drops the space and
                    // '@', giving "johnsmithx".
                    base.Value = RemoveInvalidChars(s);
                }
            }


            /// <summary>
            /// Adds nothing when PropertyInfo is null or not editable. Otherwise it adds the
            /// validator, then a callout extender tied to it that shows the InvalidAlias message
            /// 300 pixels wide. Validation runs through the named client script function.
            /// </summary>
            protected override void AddConstraintValidators()
            {
                if(ParentEditor.PropertyInfo != null && ParentEditor.PropertyInfo.Editable)
                {
                    CustomValidator validator = new CustomValidator();
                    validator.ID = ValueEditor.ID + "CustVal";
                    validator.ErrorMessage = ManageDirectoryStrings.InvalidAlias;
                    InitValidatorCommonProperties(validator);
                    validator.ClientValidationFunction = 
                        "Daldalio.Adaxes.CustomValidator._validateExchangeAlias";
                    Controls.Add(validator);
                    ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
                    InitValidatorExtenderCommonProperties(extender, validator);
                    extender.Width = Unit.Pixel(300);
                    Controls.Add(extender);
                }
            }


            /// <summary>
            /// Keeps ASCII letters and digits, the twenty listed punctuation marks, and characters
            /// U+00A1 to U+00FF, and drops every other character. Among printable ASCII this drops
            /// space and " ( ) , : ; &lt; &gt; @ [ \ ]. The builder's capacity is the input length
            /// because the result is never longer. An empty input returns an empty string.
            /// </summary>
            private static string RemoveInvalidChars(string value)
            {
                System.Text.StringBuilder result = new System.Text.StringBuilder(value.Length);
        
                for (int i = 0; i < value.Length; i++)
                {
                    char c = value[i];
                    if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                    {
                        result.Append(c);
                    }
                    else if (c >= '0' && c <= '9')
                    {
                        result.Append(c);
                    }
                    else
                    {
                        switch (c)
                        {
                            case '!':
                            case '#':
                            case '$':
                            case '%':
                            case '&':
                            case '\'':
                            case '*':
                            case '+':
                            case '-':
                            case '.':
                            case '/':
                            case '=':
                            case '?':
                            case '^':
                            case '_':
                            case '`':
                            case '{':
                            case '|':
                            case '}':
                            case '~':
                                result.Append(c);
                                break;
                            default:
                                // The range starts at U+00A1, so the non-breaking space U+00A0 is
                                // dropped, as is any character above U+00FF.
                                if (c >= '\u00A1' && c <= '\u00FF')
                                {
                                    result.Append(c);
                                }
                                break;
                        }
                    }
                }//for

                return result.ToString();
            }
        }//ValueEditorPanel class

        #endregion ValueEditorPanel class

		protected override void DataBindChildren()
		{
			base.DataBindChildren();

            if (examplesPanel == null)
            {
                return;
            }
            
            // Shown only when more than one target object is edited, which is also when
            // AliasValueEditorPanel leaves values uncorrected.
            examplesPanel.Visible = ParentFormView.TargetObjects.Count > 1;
		}

		protected override void BuildCssClass(System.Text.StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}


        protected override void PopulatePropertyNameCell()
		{
			base.PopulatePropertyNameCell();
			// Set after the base call so the Alias label overrides whatever the base assigned.
			PropertyDisplayName = ManageDirectoryStrings.Alias;
		}


		protected override void PopulatePropertyValuesCell()
		{
			base.PopulatePropertyValuesCell();
            
            // Built after the base has filled the values cell, so the link appears after the value
            // editors inside Container1Panel.
            examplesPanel = new Panel();
            Container1Panel.Controls.Add(examplesPanel);
            examplesPanel.CssClass = ViewExamplesPanelCssClass;

            HyperLink link = new HyperLink();
            // The tooltip below finds its target through this fixed ID.
            link.ID = "ExamplesLink";
            examplesPanel.Controls.Add(link);
            // The script URL does nothing when clicked; the link only serves as the anchor for the
            // 400-pixel tooltip.
            link.NavigateUrl = "javascript:{}";
            link.Text = ManageDirectoryStrings.ViewExamples;
            link.CssClass = "link";

            ToolTip toolTip = new ToolTip();
            examplesPanel.Controls.Add(toolTip);
            toolTip.TargetControlID = link.ID;
            toolTip.Width = Unit.Pixel(400);
            toolTip.Text = ManageDirectoryStrings.AliasPropertyExampleDescription;
            toolTip.CssClass = "toolTip";
		}


		/// <summary>
		/// Always mailNickname; assigning a different attribute throws NotSupportedException.
		/// </summary>
		public override string PropertyName
		{ 
			get 
			{
				return "mailNickname"; 
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Called per value index, so every value row gets the alias-specific panel with its
		/// correction and validator.
		/// </summary>
		internal override ValueEditorPanel CreateValueEditorPanel(int index)
		{
		    return new AliasValueEditorPanel(index, this);
		}


        /// <summary>
        /// Returns an empty string when there are no values. Otherwise it casts the first value to
        /// string, which throws if that value is not a string. GetValues is called a second time
        /// for the result.
        /// </summary>
        public string AliasValue 
        {
            get 
            {
                System.Collections.Generic.IList<object> values = GetValues();
                if (values == null || values.Count == 0)
                {
                    return String.Empty;
                }
                
                return (String)GetValues()[0];
            }
        }
    }
}
