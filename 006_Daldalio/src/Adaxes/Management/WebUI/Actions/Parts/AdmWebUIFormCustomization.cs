using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Base;
using System.Linq;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
    /// <summary>
    /// Represents the customization of view
    /// for <see cref="AdmWebUIFormAction">form-based actions</see>.
    /// </summary>
    /// <remarks>
    /// For the overview of the action configuration system, see
    /// <a href="help/using_web_interface/action_config/action_config.htm">this topic</a>.
    /// </remarks>
    public class AdmWebUIFormCustomization
        : AdmWebUIViewCustomization,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIViewCustomization,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIFormCustomization
    {
        // Properties

        /// <inheritdoc cref="IAdmWebUIFormCustomization.PredefinedFields" />
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Base.IAdmWebUIKeyStringItem[] PredefinedFields
        {
            // Getter.
            get { return GetPredefinedFields(); }

            // Setter.
            set { SetPredefinedFields(value); }
        }

        /// <summary>
        /// Provides
        /// the value of <see cref="AdmWebUIFormCustomization.PredefinedFields" />
        /// to be serialized,
        /// instead of the underlying collection.
        /// </summary>
        /// <remarks>
        /// <para>
        /// For serialization and deserialization purposes
        /// only. Not intended for direct use.
        /// </para>
        /// </remarks>
        [XmlArray("predefinedFields", Namespace = "http://daldalio.com/adaxes")]
        [XmlArrayItem("add", Type = typeof(AdmWebUIKeyStringItem))]
        public AdmWebUIKeyStringItem[] PredefinedFieldsInternal
        {
            // Getter.
            get { return this.predefinedFields; }

            // Setter.
            set { this.predefinedFields = value; }
        }

        /// <summary>
        /// A null array comes back as an empty array, so callers never have to check for null.
        /// </summary>
        private Interop.Adsi.Management.WebUI.Base.IAdmWebUIKeyStringItem[] GetPredefinedFields()
        {
            if (this.predefinedFields == null)
            {
                return new Interop.Adsi.Management.WebUI.Base.IAdmWebUIKeyStringItem[0];
            }

            // The array is cast to a new interface array, so changing the result does not change
            // the stored items.
            return this.predefinedFields.Cast<Interop.Adsi.Management.WebUI.Base.IAdmWebUIKeyStringItem>().ToArray();
        }

        private void SetPredefinedFields(Interop.Adsi.Management.WebUI.Base.IAdmWebUIKeyStringItem[] value)
        {
            // Null clears the stored fields, and GetPredefinedFields then returns an empty array.
            if (value == null)
            {
                // A null array makes the serializer leave out the predefinedFields element.
                this.predefinedFields = null;
                return;
            }
            
            // Null entries are dropped; any item that is not an AdmWebUIKeyStringItem makes the
            // cast throw an InvalidCastException, so only that class is stored.
            this.predefinedFields = value
                .Where(item => item != null)
                .Cast<AdmWebUIKeyStringItem>()
                .ToArray();
        }

        // Fields

        private Base.AdmWebUIKeyStringItem[] predefinedFields;
    }
}
