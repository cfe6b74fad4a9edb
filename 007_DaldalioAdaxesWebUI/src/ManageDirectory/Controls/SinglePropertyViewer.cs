using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// A viewer of an individual property and its values.
    /// </summary>
    public class SinglePropertyViewer : PropertyViewer
    {
        private KeyValueConfigurationCollection configParameters;

        /// <summary>
        /// Gets or sets the name of the corresponding Adaxes database's property
        /// supported by the directory object for util service.
        /// </summary>
        [DefaultValue("")]
        public string PropertyName
        {
            get
            {
                return ViewStateAccessor.GetValue("PropertyName", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("PropertyName", value);
            }
        }

        /// <summary>
        /// Supplies the control with configuration to render a property of a
        /// specific directory object type according to the configuration settings
        /// of the end user.
        /// </summary>
        /// <param name="parameters">Configuration parameters configured
        /// in the associated declarative Adaxes Explorer element. Can be empty.</param>
        /// <param name="objectTypeElementFacade">The element facade
        /// based on the end user's configuration and containing other configurable
        /// objects of the same object type.  Can be <see langword="null"/>.</param>
        public override void Configure(KeyValueConfigurationCollection parameters, DirectoryObjectTypeElementFacade objectTypeElementFacade)
        {
            // Explicit parameters win; the object-type configuration for reading this property is
            // used only when none were given.
            if (parameters.Count != 0)
            {
                configParameters = parameters;
            }
            else if (objectTypeElementFacade != null)
            {
                var elementConfig = objectTypeElementFacade.GetPropertyConfigElement(
                    DirectoryObjectOperationType.View, PropertyName);
                if (elementConfig != null)
                {
                    configParameters = elementConfig.Parameters;
                }
            }

            base.Configure(parameters, objectTypeElementFacade);
        }

        #region IPropertyViewerImpl implementation
        /// <summary>
        /// Adds the name of the directory object property accessed by this viewer
        /// to the specified collection of mandatory properties.
        /// Those mandatory properties will be read from the database
        /// when data-binding this viewer.
        /// </summary>
        /// <param name="propertyNames">The set of mandatory property names
        /// to get values of. Before this method is called in the lifecycle of this viewer,
        /// the collection may already contain predefined set of mandatory properties.</param>
        /// <exception cref="ArgumentNullException"><paramref name="propertyNames"/> is <c>null</c>.</exception>
        public override void AddRequredPropertyNames(HashSet<string> propertyNames)
        {
            if (propertyNames == null)
            {
                throw new ArgumentNullException("propertyNames");
            }

            // An unset PropertyName adds nothing, so no empty name reaches the property request.
            if (!string.IsNullOrEmpty(PropertyName))
            {
                propertyNames.Add(PropertyName);
            }
        }

        /// <summary>
        /// Data-binds the child controls of this control.
        /// </summary>
        protected override void DataBindChildren()
        {
            // The schema display name is used only when no display name was set explicitly.
            if (String.IsNullOrEmpty(PropertyDisplayName))
            {
                var httpContext = HttpContextImpl.GetCurrent(Context);
                PropertyNameLabel.Text = AdsiSchemaHelper.GetPropertyDisplayName(PropertyName,
                    ParentDetailsView.TargetObject.ObjectType,
                    AdsiSchemaHelper.GetNearestServiceSchema(httpContext));
            }

            PropertyValuesCell.Controls.Clear();

            IList values = GetPropertyValues(PropertyName);

            ValueProcessor processor = ValueProcessorFactory.GetCurrent(Page, true)
                .GetValueProcessor(PropertyName);

            // For example, for optional property, next value will not exist ever
            // But we can't assert is it required, or not. When reading required property,
            // its value will also be null
            if (values == null)
            {
                // If the returned values list is null, there may be two reasons: (1) it is a required property and the
                // user doesn't have sufficient rights to read those values, in which case EntryManipulator
                // would throw an exception, and (2) it is an optional property. We can't derive this informatino
                // outside. So we simply request a viewer with null value in both cases and display whatever viewer it is.
                WebControl viewer = processor.ViewerAdapter.CreateViewer(ParentDetailsView.ValueViewContext, null, configParameters);
                if (viewer != null)
                {
                    var viewerPanel = new Panel();
                    PropertyValuesCell.Controls.Add(viewerPanel);
                    viewerPanel.Controls.Add(viewer);
                }

                return;
            }

            // Each value gets its own panel, so multi-valued properties render one value per line;
            // a null viewer is skipped.
            for (int i = 0; i < values.Count; i++)
            {
                WebControl viewer = processor.ViewerAdapter.CreateViewer(ParentDetailsView.ValueViewContext, values[i], configParameters);
                if (viewer != null)
                {
                    var viewerPanel = new Panel();
                    PropertyValuesCell.Controls.Add(viewerPanel);
                    viewerPanel.Controls.Add(viewer);
                }
            }
        }
        #endregion
    }
}
