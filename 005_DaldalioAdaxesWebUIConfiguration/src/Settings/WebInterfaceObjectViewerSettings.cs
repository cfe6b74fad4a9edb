/*
 * Wraps a viewer element by delegating to nested details-view settings, which the constructor
 * creates. The setter passes the element's DetailsView child to the nested object, and IsModified,
 * Load and Save forward to it. The setter must run before Load. Save without it creates a new
 * viewer element and wires its DetailsView into the nested settings first.
 */
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Wraps
    /// <see cref="DirectoryObjectViewerElement"/> class.
    /// </summary>
    internal class WebInterfaceObjectViewerSettings : WebInterfaceSettingsImpl
    {
        private WebInterfaceObjectDetailsViewSettings detailsViewSettings;
        private DirectoryObjectViewerElement objectDetailsViewElement;

        public WebInterfaceObjectViewerSettings(string configurationType)
            : base(configurationType)
        {
            // Created upfront, so DetailsView is never null and the setter can forward to it.
            detailsViewSettings = new WebInterfaceObjectDetailsViewSettings(configurationType);
        }

        /// <summary>
        /// Gets web interface settings of the object details view.
        /// </summary>
        public WebInterfaceObjectDetailsViewSettings DetailsView
        {
            get
            {
                return detailsViewSettings;
            }
        }

        public override object ConfigurationObject
        {
            get
            {
                return objectDetailsViewElement;
            }
            set
            {
                objectDetailsViewElement = value as DirectoryObjectViewerElement;
                if (objectDetailsViewElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectViewerElement));
                }
                // The nested settings edits this child directly, so its saved values end up inside
                // the viewer element.
                detailsViewSettings.ConfigurationObject = objectDetailsViewElement.DetailsView;
            }
        }

        public override bool IsModified()
        {
            // Only the details view decides modification; the viewer element has no fields of its
            // own to compare.
            return detailsViewSettings.IsModified();
        }

        /// <summary>
        /// Updates local properties using data of the <see cref="ConfigurationObject"/>.
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(objectDetailsViewElement);
            // ThrowIfConfigElementIsNull runs first, so the setter must have supplied an element
            // before this point.
            detailsViewSettings.Load();
        }

        /// <summary>
        /// Updates the <see cref="ConfigurationObject"/>
        /// using data of the local properties.
        /// </summary>
        public override void Save()
        {
            if (objectDetailsViewElement == null)
            {
                objectDetailsViewElement = new DirectoryObjectViewerElement();
                // Wired in before the nested Save; otherwise the details view would create its own
                // detached element and the new viewer element would stay empty.
                detailsViewSettings.ConfigurationObject = objectDetailsViewElement.DetailsView;
            }
            detailsViewSettings.Save();
        }

        public override void CopyTo(object copy)
        {
        }
    }
}
