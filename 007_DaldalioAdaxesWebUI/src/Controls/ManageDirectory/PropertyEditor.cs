/*
 * Abstract base for editable rows in a directory object form. Subclasses report the property
 * names, masks and values they handle through dictionaries, and bind from a map of
 * PropertyEditorInfo. The owning form view is found on first use by walking up the control tree,
 * then cached.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ManageDirectory;
using Resources;
using System.Web.UI;
using System.Web;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public abstract class PropertyEditor : PropertyTableRow
    {
        private DirectoryObjectFormView parentFormView;

        public abstract bool ContainsEditableControls { get; }

        /// <summary>
        /// Optional hook; editors with no value masks can leave it empty.
        /// </summary>
        public virtual void AddValueMasks(IDictionary<string, int> masks)
        {
            // Do nothing by default.
        }

        public abstract void AddRequredPropertyNames(IDictionary<string, bool> propertyNames);

        public abstract void AddMasks(IDictionary<string, int> map);

        public abstract void AddValues(IDictionary<string, object[]> map);

        public abstract void DataBind(IDictionary<string, PropertyEditorInfo> data);

        protected DirectoryObjectFormView ParentFormView
        {
            get
            {
                if (this.parentFormView == null)
                {
                    this.parentFormView = this.FindParentFormView();
                }

                return this.parentFormView;
            }
        }

        /// <summary>
        /// Returns the nearest DirectoryObjectFormView ancestor. If there is none, it throws
        /// InvalidOperationException naming this control's ID, so an editor placed outside such a
        /// form fails on first access to ParentFormView.
        /// </summary>
        private DirectoryObjectFormView FindParentFormView()
        {
            for (Control control = this.Parent; control != null; control = control.Parent)
            {
                DirectoryObjectFormView formView = control as DirectoryObjectFormView;

                if (formView != null)
                {
                    return formView;
                }
            }

            string message = ExceptionHelper.FormatMessage(
                Strings.ControlCanNotBeUsedTemplate, this.ID, typeof(DirectoryObjectFormView));

            throw new InvalidOperationException(message);
        }
    }
}
