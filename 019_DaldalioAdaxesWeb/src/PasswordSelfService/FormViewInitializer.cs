/*
 * Base for classes that may add one editable property field for a user to a self-service form
 * view. A subclass names the property, says whether it is required, and may add its own filter.
 * TryAddField combines these with the user's current values and modify permissions to add the
 * field, skip it, or throw RequiredPropertyNotAllowedModifyException. Adding binds the form view
 * to the user, creates an always-visible untitled properties section, and puts one editor for the
 * property into it.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.PasswordSelfService
{
    internal abstract class FormViewInitializer
    {
        private IAdmTop userAdmObject;
        private IAdmPasswordSelfServiceEnrollmentParameters enrollmentParameters;
        private IDirectoryObjectFormView formView;

        /// <summary>
        /// Returning null or empty from GetFieldPropertyName means no field is offered.
        /// </summary>
        protected abstract string GetFieldPropertyName();
        protected abstract bool DoesFieldHaveToBeRequired();

        protected FormViewInitializer(IAdmTop userAdmObject, IAdmPasswordSelfServiceEnrollmentParameters enrollmentParameters, IDirectoryObjectFormView formView)
        {
            this.userAdmObject = userAdmObject;
            this.enrollmentParameters = enrollmentParameters;
            this.formView = formView;
        }

        protected IAdmTop UserAdmObject
        {
            get { return this.userAdmObject; }
        }

        protected IAdmPasswordSelfServiceEnrollmentParameters EnrollmentParameters
        {
            get { return this.enrollmentParameters; }
        }

        protected IDirectoryObjectFormView FormView
        {
            get { return this.formView; }
        }

        /// <summary>
        /// Checks run in a fixed order: property name, the AddIfOnlyPropertyIsEmpty option, the
        /// subclass filter, modify permission, then the AddIfOnlyFieldIsRequired option. Because
        /// permission comes before the required-only option, a required field the user may not
        /// modify throws even under AddIfOnlyFieldIsRequired. An optional field in the same case is
        /// simply skipped.
        /// </summary>
        public bool TryAddField(TryAddFieldOptions options)
        {
            string fieldPropertyName = GetFieldPropertyName();

            if (string.IsNullOrEmpty(fieldPropertyName))
            {
                return false;
            }

            // The current value is read up front because the exception thrown below also reports
            // whether the user already has a value.
            bool doesCurrentUserContainProperty = DoesCurrentUserContainProperty(fieldPropertyName);

            // Example: with AddIfOnlyPropertyIsEmpty and a user whose property already has a
            // value, nothing is added and false is returned.
            if ((options & TryAddFieldOptions.AddIfOnlyPropertyIsEmpty) != 0)
            {
                if (doesCurrentUserContainProperty)
                {
                    return false;
                }
            }

            if (!DoesFieldHaveToBeAdded(fieldPropertyName))
            {
                return false;
            }

            bool isFieldRequired = DoesFieldHaveToBeRequired();

            if (!IsCurrentUserPropertyAllowedToModify(fieldPropertyName))
            {
                if (isFieldRequired)
                {
                    throw new RequiredPropertyNotAllowedModifyException(doesCurrentUserContainProperty);
                }

                return false;
            }

            if ((options & TryAddFieldOptions.AddIfOnlyFieldIsRequired) != 0 && !isFieldRequired)
            {
                return false;
            }

            AddField(isFieldRequired, fieldPropertyName);

            return true;
        }

        protected virtual bool DoesFieldHaveToBeAdded(string fieldPropertyName)
        {
            return true;
        }

        private bool IsCurrentUserPropertyAllowedToModify(string propertyName)
        {
            // PropertiesAllowedToModify is cast to a string array and searched case-insensitively
            // for the property name.
            IAdmAllowedOperationsInfo info = (IAdmAllowedOperationsInfo)this.userAdmObject;
            string[] availablePropertiesToModify = (string[])info.PropertiesAllowedToModify;
            return Array.FindIndex(availablePropertiesToModify, str => StringComparer.OrdinalIgnoreCase.Equals(str, propertyName)) >= 0;
        }

        /// <summary>
        /// Returns true when the property has at least one value. A property-not-found COM error
        /// counts as empty, and other COM errors are rethrown.
        /// </summary>
        private bool DoesCurrentUserContainProperty(string propertyName)
        {
            try
            {
                var propValues = (object[])this.userAdmObject.GetEx(propertyName);
                if (propValues == null || propValues.Length == 0)
                {
                    return false;
                }
            }
            catch (COMException e)
            {
                if (e.ErrorCode != unchecked((int)0x8000500D)) // E_ADS_PROPERTY_NOT_FOUND
                {
                    throw;
                }

                return false;
            }

            return true;
        }

        private void AddField(bool isFieldRequired, string fieldPropertyName)
        {
            // The form is bound to the user before FetchProperties loads the field's current value
            // onto that target.
            this.formView.TargetObject = new BoundDirectoryObjectInfo(this.userAdmObject);

            var emailAddressesSection =
                (IDirectoryObjectFormViewPropertiesSection)
                this.formView.AlwaysVisibleSections.CreateSection(DirectoryObjectSectionType.FormViewPropertiesSection);

            this.formView.TargetObject.FetchProperties(new string[] { fieldPropertyName });
            emailAddressesSection.Title = null;
            this.formView.AlwaysVisibleSections.Add(emailAddressesSection);

            var emailAddressesEditor =
                emailAddressesSection.Editors.CreateEditor(fieldPropertyName, true);

            emailAddressesSection.Editors.Add(emailAddressesEditor);

            var smartEmailAddressesEditor = emailAddressesEditor as ISmartPropertyEditor;
            // Required is set only on editors that implement ISmartPropertyEditor. Other editors
            // are added without the flag.
            if (isFieldRequired && smartEmailAddressesEditor != null)
            {
                smartEmailAddressesEditor.Required = true;
            }
        }
    }
}
