/*
 * Gives the account-expiration property editor its own value editor panel, which, just before data
 * binding, checks whether the property's default value sets a time span and, if so, turns on the
 * time part of the date editor. SmartPropertyEditor asks CreateValueEditorPanel for one panel per
 * index, and each panel then runs its own DataBind.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// Represents an editor for managing the account expiration date.
    /// </summary>
    public class AccountExpirePropertyEditor : SmartPropertyEditor
    {
        /// <summary>
        /// Creates a panel with a value editor corresponding to the specified index.
        /// </summary>
        /// <param name="index">The index of the panel to create.</param>
        /// <returns>The created value editor panel.</returns>
        internal override SmartPropertyEditor.ValueEditorPanel CreateValueEditorPanel(int index)
        {
            // Each index gets its own panel tied back to this editor, so the panel can read the
            // editor's PropertyInfo when it binds.
            return new AccountExpireValueEditorPanel(index, this);
        }

        private class AccountExpireValueEditorPanel : SmartPropertyEditor.ValueEditorPanel
        {
            public AccountExpireValueEditorPanel(int index, SmartPropertyEditor parentEditor)
                : base(index, parentEditor)
            { }
            
            public override void DataBind()
            {
                // The time editor flag is set first, so it is already in place when the base
                // binding runs.
                this.SetValueEditorFormatType();
                base.DataBind();
            }
            
            private void SetValueEditorFormatType()
            {
                // Only an AccountExpirationEditor has the time editor switch; any other editor
                // type, or no editor, leaves the panel unchanged.
                AccountExpirationEditor valueEditor = this.ValueEditor as AccountExpirationEditor;
                if (valueEditor == null)
                {
                    return;
                }

                PropertyPatternItemInfo propertyPatternItemInfo = this.ParentEditor.PropertyInfo.PropertyPatternItemInfo;
                // With no pattern item or no default value there is nothing to inspect, and the
                // time editor keeps whatever setting it already had; this method never switches it
                // off.
                if (propertyPatternItemInfo != null
                    && propertyPatternItemInfo.DefaultValueInfo != null)
                {
                    PropertyValueWithValueReferences parsedValue = propertyPatternItemInfo.DefaultValueInfo.ParsedDefaultValue;                    

                    // Scans every value reference in the parsed default value. The first one whose
                    // modifier is a DateValueReferenceModifier with SetTimeSpan set turns the time
                    // editor on and ends the search. References with no modifier or another
                    // modifier type are skipped.
                    foreach (ValueReference valueReference in parsedValue.FindAllValueReferences())
                    {
                        if (valueReference.Modifier != null)
                        {
                            DateValueReferenceModifier dateTimeModification = valueReference.Modifier as DateValueReferenceModifier;
                            if (dateTimeModification != null
                                && dateTimeModification.SetTimeSpan.HasValue == true)
                            {
                                valueEditor.IsTimeEditorVisible = true;
                                return;
                            }
                        }
                    }
                }           
            }
        }
    }

}
