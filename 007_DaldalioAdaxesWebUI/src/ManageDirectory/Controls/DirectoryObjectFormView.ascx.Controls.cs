/*
 * Holds the helper controls nested in DirectoryObjectFormView. Section panels accept only
 * DirectoryObjectSection children. Each invisible property editor keeps one property's serialized
 * info, its string-converted values and a changed flag in three hidden fields. When the flag is
 * "1", GetModifications turns the stored values back into a modification. The userAccountControl
 * editor splits one flags value into separate modifications. The editors panel saves its editors'
 * property names in control state and rebuilds the same editors from those names on the next
 * postback, so their hidden fields can be restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Panel = System.Web.UI.WebControls.Panel;
using HiddenField = Daldalio.Adaxes.Web.UI.Common.Controls.HiddenField;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    partial class DirectoryObjectFormView
    {
        #region Nested Types

        /// <summary>
        /// Provides a panel that can contains only DirectoryObjectSection instances.
        /// </summary>
        private class SectionContainerPanel : Panel
        {
            /// <summary>
            /// Swapping in this collection routes every Add and AddAt on the panel's Controls
            /// through the type check below.
            /// </summary>
            protected override ControlCollection CreateControlCollection()
            {
                return new SectionControlCollection(this);
            }
        }

        /// <summary>
        /// Provides a collection that can contains only DirectoryObjectSection instances.
        /// </summary>
        private class SectionControlCollection : ControlCollection
        {
            public SectionControlCollection(Control owner) : base(owner)
            {
            }

            public override void Add(Control child)
            {
                // A null child also fails the `is` test, so it is rejected with an
                // ArgumentException before it reaches the base collection.
                if (!(child is DirectoryObjectSection))
                {
                    string message = ExceptionHelper.FormatMessage
                        (Strings.ErrorParameterMustBeTypeTemplate, typeof(DirectoryObjectSection).FullName);

                    throw new ArgumentException(message, "child");
                }

                base.Add(child);
            }

            public override void AddAt(int index, Control child)
            {
                // Same check as Add, so inserting at a given position cannot get around the
                // restriction.
                if (!(child is DirectoryObjectSection))
                {
                    string message = ExceptionHelper.FormatMessage
                        (Strings.ErrorParameterMustBeTypeTemplate, typeof(DirectoryObjectSection).FullName);

                    throw new ArgumentException(message, "child");
                }

                base.AddAt(index, child);
            }
        }

        /// <summary>
        /// Provides base implementation for <see cref="IPropertyEditor"/>.
        /// </summary>
        private class InvisiblePropertyEditor : PanelWithoutID, IPropertyEditor
        {
            /// <summary>
            /// The one property this editor manages; it also forms the IDs of the hidden fields.
            /// </summary>
            private string propertyName;
            private PropertyInfo propertyInfo;

            /// <summary>
            /// The values of these fields, not the members, are what carry the editor's data from
            /// one request to the next.
            /// </summary>
            private HiddenField propertyInfoField;
            private HiddenField propertyValueField;
            private HiddenField propertyValueChangedField;

            /// <summary>
            /// Protected so that instances come from Create, which picks the userAccountControl
            /// subclass by name.
            /// </summary>
            protected InvisiblePropertyEditor(string propertyName)
            {
                this.propertyName = propertyName;
            }

            /// <inheritdoc/>
            public IList<string> AffectedPropertyNames
            {
                // Builds a new single-item array on each call.
                get { return new string[] { propertyName }; }
            }

            /// <inheritdoc/>
            public bool CanEditorBeRemoved
            {
                get
                {
                    // Always false, and the setter ignores assignments, so callers can never mark
                    // this editor as removable.
                    return false;
                }
                set
                {
                }
            }


            /// <inheritdoc/>
            public bool ContainsEditableControls
            {
                get
                {
                    EnsureChildControls();

                    // Invisible editors means that property must not be directly editable, so
                    // do not use editor as modification provider. Instead return it's output
                    // if value has been changed
                    return IsPropertyValueChanged;
                }
            }

            /// <inheritdoc/>
            public void DataBind(IDictionary<string, PropertyInfo> data)
            {
                if (data == null)
                {
                    throw new ArgumentNullException("data");
                }
                EnsureChildControls();

                // When the data has no entry for this property, the hidden fields keep whatever
                // they already hold, including values restored from a postback.
                if (!data.ContainsKey(propertyName))
                {
                    return;
                }

                // save property values 
                propertyInfo = data[propertyName];
                // The info is serialized as a whole, while the values go through the schema
                // converter first so the field holds strings.
                propertyInfoField.Value = JavaScriptUtils.Serialize(propertyInfo);
                propertyValueField.Value = SerializeValues(propertyInfo.Values);
                // The changed flag is set here and cleared only by ResetValues, so a property that
                // was modified once stays marked as changed across postbacks.
                if (propertyInfo.IsModified)
                {
                    propertyValueChangedField.Value = "1";
                }
            }

            /// <inheritdoc/>
            public void ResetValues()
            {
                EnsureChildControls();
                // Clearing the changed field makes IsPropertyValueChanged false, so
                // GetModifications returns null until a later DataBind sees a modified property.
                propertyInfoField.Value = null;
                propertyValueField.Value = null;
                propertyValueChangedField.Value = null;
            }


            /// <inheritdoc/>
            public virtual PropertyModification[] GetModifications()
            {
                EnsureChildControls();

                if (!IsPropertyValueChanged)
                {
                    // should not be modified
                    return null;
                }

                // Values are read back from the hidden field rather than from the propertyInfo
                // member, which is only set during DataBind on the current request.
                List<object> values = DeserializeValues(propertyValueField.Value);
                // For example, a stored array holding only null or "" entries comes back as null,
                // so no modification is produced and the property is never cleared this way.
                if (values == null || values.Count == 0)
                {
                    return null;
                }

                // All remaining values go into a single modification for this property.
                return new PropertyModification[] { new PropertyModification(propertyName, values) };
            }

            /// <summary>
            /// For example, a property named "given-Name" produces the IDs "givenNameInfo",
            /// "givenNameValues" and "givenNameValueChanged". Two names that differ only by hyphens
            /// would clash.
            /// </summary>
            protected override void CreateChildControls()
            {
                // ASP.NET controls use ID as field name, so hyphens are removed
                string uniqueId = propertyName.Replace("-", "");

                propertyInfoField = new HiddenField();
                propertyInfoField.ID = uniqueId + "Info";
                Controls.Add(propertyInfoField);

                // we always add old values - to know if value has been changed
                propertyValueField = new HiddenField();
                propertyValueField.ID = uniqueId + "Values";
                Controls.Add(propertyValueField);

                // helps to detect is value has been changed without serializing old values in js
                propertyValueChangedField = new HiddenField();
                propertyValueChangedField.ID = uniqueId + "ValueChanged";
                Controls.Add(propertyValueChangedField);
            }

            protected override void OnInit(EventArgs e)
            {
                base.OnInit(e);
                // Building the hidden fields during Init gives them their IDs before postback data
                // is applied, so their submitted values are restored.
                EnsureChildControls();
            }

            public string PropertyName
            {
                get { return propertyName; }
            }

            private bool IsPropertyValueChanged
            {
                // Only the exact string "1" counts as changed; null or empty means unchanged.
                get { return propertyValueChangedField.Value == "1"; }
            }

            public static InvisiblePropertyEditor Create(string propertyName)
            {
                // The match ignores case, so "UserAccountControl" also gets the specialised
                // editor.
                if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "userAccountControl"))
                {
                    return new UserAccountControlInvisiblePropertyEditor();
                }

                return new InvisiblePropertyEditor(propertyName);
            }

            private PropertyValueConverter GetConverter()
            {
                // The converter is built on each call from the schema of the nearest service for
                // the current request, once per serialize or deserialize pass.
                IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(HttpContextImpl.GetCurrent(Context));
                ServiceSchemaPropertySyntaxDetector schemaDetector = new 
                    ServiceSchemaPropertySyntaxDetector((IServiceDirectorySchema)service.Schema);
                PropertyValueConverter converter = PropertyValueConverter.GetConverter(propertyName, schemaDetector);

                return converter;
            }

            private string SerializeValues(IList<object> values)
            {
                // value types are converted to strings before serialization
                PropertyValueConverter converter = GetConverter();
                List<string> convertedValues = new List<string>(values.Count);
                foreach (object value in values)
                {
                    // Each value becomes a string, so the field holds a JSON array of strings.
                    convertedValues.Add(converter.ConvertToString(value));
                }

                return JavaScriptUtils.Serialize(convertedValues);
            }

            private List<object> DeserializeValues(string str)
            {
                // A null or empty array is treated the same as having no values.
                object[] values = JavaScriptUtils.Deserialize<object[]>(str);
                if (values == null || values.Length == 0)
                {
                    return null;
                }

                List<object> converted = new List<object>(values.Length);

                PropertyValueConverter converter = GetConverter();
                for (int i = 0; i < values.Length; i++)
                {
                    object value = values[i];
                    // `&&` binds tighter than `||`, so an entry is skipped when it is null, or
                    // when it is a string that is empty.
                    if (value == null || value.GetType() == typeof(string) && string.IsNullOrEmpty((string) value))
                    {
                        // skip - they unlikely be returned by directory
                        continue;
                    }

                    // try convert to specific value type, but wrap with try/catch
                    // we'll just copy it to new collection... if not.
                    try
                    {
                        // If conversion throws, the value keeps its deserialized form and is still
                        // added.
                        value = converter.ConvertFromOtherAdsType(value);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    converted.Add(value);
                }


                return converted;
            }
        }

        /// <summary>
        /// Replaces the single userAccountControl value with separate modifications for
        /// userAccountControl, pwdLastSet and adm-CanNotChangePassword, as UserAccountControlHelper
        /// decides.
        /// </summary>
        private class UserAccountControlInvisiblePropertyEditor : InvisiblePropertyEditor
        {
            public UserAccountControlInvisiblePropertyEditor() : base("userAccountControl")
            {
            }


            [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
                Justification = "Reviewed/Legacy")]
            public override PropertyModification[] GetModifications()
            {
                // The base returns null when nothing changed or no values remain; that result, and
                // any array whose length is not one, is passed through unchanged.
                PropertyModification[] modifications = base.GetModifications();
                if (modifications == null || modifications.Length != 1)
                {
                    return modifications;
                }

                PropertyModification modification = modifications[0];
                // Several values cannot be read as one flags value, so they are passed through as
                // they are.
                if (((object[]) modification.Values).Length != 1)
                {
                    return modifications;
                }

                int uacValue;
                try
                {
                    // Unboxing needs a boxed int exactly; a long or a string throws
                    // InvalidCastException, and the base result is returned.
                    uacValue = (int) ((object[]) modification.Values)[0];
                }
                catch (InvalidCastException)
                {
                    // this is not uac
                    return modifications;
                }

                // The helper takes the flags value and the optional mask and gives back the
                // userAccountControl value and mask, plus pwdLastSet and can-not-change-password
                // values when they apply.
                UserAccountControlModifications helper = UserAccountControlHelper.GetModifications
                    ((ADS_USER_FLAG_ENUM) uacValue, (ADS_USER_FLAG_ENUM?) modification.Mask);

                // The capacity of three matches the most modifications added below.
                List<PropertyModification> extraModifications = new List<PropertyModification>(3);

                // - uac
                if (helper.UserAccountControlValueMask != null)
                {
                    // When a mask is present the modification carries it, so only the masked bits
                    // are applied.
                    extraModifications.Add(new PropertyModification("userAccountControl",
                        (int) helper.UserAccountControlValue, (int) helper.UserAccountControlValueMask.Value));
                }
                else
                {
                    extraModifications.Add(new PropertyModification("userAccountControl",
                        (int) helper.UserAccountControlValue));
                }

                // - pwdLastSet
                if (helper.PwdLastSetValue != null)
                {
                    extraModifications.Add(new PropertyModification("pwdLastSet", helper.PwdLastSetValue));
                }

                // - can of change password wrapper property
                if (helper.CannotChangePasswordValue != null)
                {
                    extraModifications.Add(new PropertyModification("adm-CanNotChangePassword",
                        helper.CannotChangePasswordValue.Value));
                }

                // The returned array replaces the original modification instead of adding to it,
                // so userAccountControl appears once.
                return extraModifications.ToArray();
            }
        }

        /// <summary>
        /// Provides support for storing collection of <see cref="IPropertyEditor"/> between postbacks.
        /// </summary>
        private class InvisiblePropertyEditorsPanel : Panel, INamingContainer
        {
            /// <summary>
            /// Filled by LoadControlState and read only by CreateChildControls to rebuild editors
            /// from the previous request.
            /// </summary>
            private string[] loadedPropertyNames;

            protected override ControlCollection CreateControlCollection()
            {
                return new InvisiblePropertyEditorCollection(this);
            }

            /// <inheritdoc/>
            protected override void OnInit(EventArgs e)
            {
                base.OnInit(e);

                // Register our control as requiring the ControlState facility.
                Page.RegisterRequiresControlState(this);
            }

            /// <inheritdoc/>
            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                // By Load at the latest, editors named in control state exist again.
                EnsureChildControls();
            }

            /// <inheritdoc/>
            protected override object SaveControlState()
            {
                List<string> propertyNames = new List<string>(Controls.Count);
                // Only names are saved; each editor's values travel in its own hidden fields.
                foreach (InvisiblePropertyEditor editor in Controls)
                {
                    propertyNames.Add(editor.PropertyName);
                }

                return propertyNames.ToArray();
            }

            /// <inheritdoc/>
            protected override void LoadControlState(object savedState)
            {
                // With no saved state, no editors are recreated.
                if (savedState == null)
                {
                    return;
                }

                loadedPropertyNames = (string[]) savedState;
            }

            /// <inheritdoc/>
            public override ControlCollection Controls
            {
                get
                {
                    // EnsureChildControls builds children only once, so reaching this getter
                    // before LoadControlState has run would build the panel without the saved
                    // editors.
                    EnsureChildControls();
                    return base.Controls;
                }
            }

            protected override void CreateChildControls()
            {
                if (loadedPropertyNames != null)
                {
                    InvisiblePropertyEditor editor;
                    foreach (string propertyName in loadedPropertyNames)
                    {
                        // Create picks the class from the name again, so a userAccountControl
                        // editor comes back as the specialised subclass.
                        editor = InvisiblePropertyEditor.Create(propertyName);
                        Controls.Add(editor);
                    }
                }
            }
        }

        /// <summary>
        /// Provides a collection that can contains only <see cref="IInvisiblePropertyEditorCollection"/> instances.
        /// </summary>
        private class InvisiblePropertyEditorCollection :
            ControlCollection, IInvisiblePropertyEditorCollection
        {
            public InvisiblePropertyEditorCollection(Control owner) : base(owner)
            {
            }

            /// <inheritdoc/>
            public void Add(IPropertyEditor item)
            {
                // The item is cast to Control, so an IPropertyEditor that is not a Control throws
                // InvalidCastException.
                Add((Control)item);
            }

            /// <inheritdoc/>
            public void Remove(IPropertyEditor item)
            {
                Remove((Control) item);
            }

            /// <inheritdoc/>
            public IPropertyEditor CreateEditor(string propertyName)
            {
                // Only creates the editor; the caller must Add it for it to be rendered and
                // remembered in control state.
                return InvisiblePropertyEditor.Create(propertyName);
            }
        }

        #endregion
    }
}
