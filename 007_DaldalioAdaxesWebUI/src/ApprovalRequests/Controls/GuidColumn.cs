using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.ApprovalRequests.Controls
{
    /// <summary>
    /// Column that renders the GUID of a directory object for the client script. The script fetches
    /// the object through the FetchObjectByGuidsHandler callback and shows its name, icon and link.
    /// </summary>
    public class GuidColumn : GridViewColumn
    {
        #region GridViewColumn

        protected override string ScriptTypeName
        {
            get { return "Daldalio.Adaxes.GuidColumn"; }
        }

        protected override void AddScriptDescriptorParameters(ScriptClassDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.AddScriptDescriptorParameters(descriptor);

            // LinkUrlFormat is required. This throws InvalidOperationException at render time if
            // it is empty, and every other parameter is optional.
            EnsurePropertyIsNotEmpty(this.LinkUrlFormat, "LinkUrlFormat");

            if (!String.IsNullOrEmpty(this.DescriptionLabelCssClass))
            {
                descriptor.InitParams.Add("descriptionLabelCssClass", this.DescriptionLabelCssClass);
            }
            if (!String.IsNullOrEmpty(this.DescriptionProperty))
            {
                // Property names are lowercased before they go to the script.
                descriptor.InitParams.Add("descriptionProperty", this.DescriptionProperty.ToLowerInvariant());
            }
            if (!String.IsNullOrEmpty(this.ObjectTypeIconCssClass))
            {
                descriptor.InitParams.Add("objectTypeIconCssClass", this.ObjectTypeIconCssClass);
            }
            // App-relative "~/" paths are resolved against the grid, because the browser cannot
            // resolve them.
            descriptor.InitParams.Add("linkUrlFormat", ParentGridView.ResolveUrl(this.LinkUrlFormat));
            if (!String.IsNullOrEmpty(this.ObjectNameProperty))
            {
                descriptor.InitParams.Add("objectNameProperty", this.ObjectNameProperty.ToLowerInvariant());
            }
            if (!String.IsNullOrEmpty(this.ObjectTypeIconsDir))
            {
                descriptor.InitParams.Add("objectTypeIconsDir", ParentGridView.ResolveUrl(this.ObjectTypeIconsDir));
            }
            descriptor.InitParams.Add("fetchDataCallbackHandlerKey", "FetchObjectByGuidsHandler");
            if (!String.IsNullOrEmpty(this.UnavailableObjectIcon))
            {
                descriptor.InitParams.Add("unavailableObjectIcon", this.UnavailableObjectIcon);
            }
        }

        public override void PopulateCell(TableCell cell, GridViewRowDataItem dataItem)
        {
            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            // A missing value, or one that is not a byte array, leaves the cell empty with no
            // hidden field, so the script has nothing to resolve there.
            if (!dataItem.Values.ContainsKey(this.ObjectGuidPropertyName))
            {
                return;
            }

            byte[] guid = dataItem.Values[this.ObjectGuidPropertyName] as byte[];
            if (guid == null)
            {
                return;
            }

            // The label is a placeholder shown until the script replaces it with the resolved
            // object.
            Label loadingLabel = new Label();
            loadingLabel.Text = Strings.Loading + "..."; 
            cell.Controls.Add(loadingLabel);

            HiddenField guidField = new HiddenField();
            // The GUID is sent as Base64 in a hidden field that the script reads. For example, 16
            // bytes become a 24-character string.
            guidField.Value = Convert.ToBase64String(guid);
            cell.Controls.Add(guidField);
        }

        protected override IList<string> GetRequiredFieldNames()
        {
            // Only the GUID property is requested; the name and description are fetched separately
            // by the script.
            return new string[] { this.ObjectGuidPropertyName};
        }

        protected override string ExportFieldName
        {
            get
            {
                return null;
            }
        }

        protected override ReadOnlyCollection<string> SortFieldNames
        {
            get
            {
                return EmptySortFieldNames;
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the CSS class of the label that displays object description.
        /// </summary>
        /// <value>A String that represents the CSS class of displayed object description.</value>
        [DefaultValue("")]
        public string DescriptionLabelCssClass
        {
            get { return this.descriptionLabelCssClass; }
            set { this.descriptionLabelCssClass = value; }
        }

        /// <summary>
        /// Gets or sets the name of the LDAP property that stores the value of description that will 
        /// be retrieved and displayed for the object.
        /// </summary>
        /// <value>
        /// A String that represents the name of LDAP property to retrieve the description value replacement from.
        /// </value>
        [DefaultValue("")]
        public string DescriptionProperty
        {
            get { return this.descriptionProperty; }
            set { this.descriptionProperty = value; }
        }

        /// <summary>
        /// Gets or sets the URL that is used to render links from object name.
        /// </summary>
        /// <value>
        /// A String that represents the URL that is used to render links to object properties.
        /// Format specifier of {0} can be included into the string to include the URL-encoded object path.
        /// </value>
        [UrlProperty]
        [DefaultValue("")]
        public string LinkUrlFormat
        {
            get { return this.linkUrlFormat; }
            set { this.linkUrlFormat = value; }
        }

        /// <summary>
        /// Gets or sets the name of the object GUID property whose value will be resolved to the object.
        /// </summary>
        [DefaultValue("")]
        public string ObjectGuidPropertyName
        {
            get { return this.objectGuidPropertyName; }
            set { this.objectGuidPropertyName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the LDAP property that stores the value of object name that will be retrieved and displayed.
        /// </summary>
        /// <value>
        /// A String that represents the name of LDAP property to retrieve the object name value from.
        /// </value>
        [DefaultValue("")]
        public string ObjectNameProperty
        {
            get { return this.objectNameProperty; }
            set { this.objectNameProperty = value; }
        }

        /// <summary>
        /// Gets or sets the CSS class that is assigned to image that specifies object's type.
        /// </summary>
        [DefaultValue("")]
        public string ObjectTypeIconCssClass
        {
            get { return this.objectTypeIconCssClass; }
            set { this.objectTypeIconCssClass = value; }
        }

        /// <summary>
        /// Gets or sets the path to the folder containing icons to be displayed for object types.
        /// </summary>
        [DefaultValue("")]
        public string ObjectTypeIconsDir
        {
            get { return this.objectTypeIconsDir; }
            set { this.objectTypeIconsDir = value; }
        }

        /// <summary>
        /// Gets or sets the file name of the icon that will be displayed for unavailable objects.
        /// </summary>
        /// <value>A String that represents the name of file to be displayed.</value>
        [DefaultValue("")]
        public string UnavailableObjectIcon
        {
            get { return this.unavailableObjectIcon; }
            set { this.unavailableObjectIcon = value; }
        }

        /// <summary>
        /// Throws InvalidOperationException for a null or empty value. The message names the
        /// property and this column type.
        /// </summary>
        private static void EnsurePropertyIsNotEmpty(string propertyValue, string propertyName)
        {
            if (String.IsNullOrEmpty(propertyValue))
            {
                string error = ExceptionHelper.FormatMessage(
                    global::Resources.Strings.ErrorRequiredPropertyEmptyTemplate,
                    propertyName, typeof(GuidColumn).FullName);
                throw new InvalidOperationException(error);
            }
        }

        #region private data

        private string descriptionLabelCssClass;
        private string descriptionProperty;
        private string linkUrlFormat;
        private string objectGuidPropertyName;
        private string objectNameProperty;
        private string objectTypeIconCssClass;
        private string objectTypeIconsDir;
        private string unavailableObjectIcon;

        #endregion
    }
}
