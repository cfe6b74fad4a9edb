/*
 * Wraps a viewer element whose only edited part is its details view, and keeps all of its state in
 * the DetailsView child settings. Binding or setting defaults forwards the element's DetailsView
 * to the child. Load, Save and IsModified all delegate to the child, and Save creates and wires a
 * new element when none is bound.
 */
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal class WebInterfaceObjectDetailsViewControlSettings : WebInterfaceSettingsImpl
    {
        DirectoryObjectViewerElement configurationObject;

        public WebInterfaceObjectDetailsViewControlSettings(string configurationType)
            : base(configurationType)
        {
            this.DetailsView = new WebInterfaceObjectDetailsViewSettings(configurationType);
        }

        public override object ConfigurationObject 
        {
            get
            {
                return this.configurationObject;
            }
            set
            {
                // Null is rejected here; a non-null value of another type throws
                // InvalidCastException from the cast below.
                if (value == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                         typeof(DirectoryObjectFormViewControlElement));
                    throw new System.ArgumentNullException("value");
                }

                this.configurationObject = (DirectoryObjectViewerElement)value;
                // The child is bound to the element's DetailsView, so the child's reads and writes
                // go into this element.
                this.DetailsView.ConfigurationObject = this.configurationObject.DetailsView;
            }
        }

        public override object DefaultConfigurationObject
        {
            set
            {
                if (value == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                         typeof(DirectoryObjectViewerElement));
                    throw new System.ArgumentNullException("value");
                }

                DirectoryObjectViewerElement _configurationObject = (DirectoryObjectViewerElement)value;
                // The child gets the defaults for the details view, and the base gets the whole
                // element.
                this.DetailsView.DefaultConfigurationObject = _configurationObject.DetailsView;

                base.DefaultConfigurationObject = value;
                
            }
        }

        public override bool IsModified()
        {
            // Only the child's state decides whether anything changed.
            bool isModified =
                this.DetailsView.IsModified();

            return isModified;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.configurationObject);

            this.DetailsView.Load();
        }

        public override void Save()
        {
            // Creates an element and binds only the child to its DetailsView; the new element is
            // not handed to the base.
            if (this.configurationObject == null)
            {
                this.configurationObject = new DirectoryObjectViewerElement();
                this.DetailsView.ConfigurationObject = this.configurationObject.DetailsView;
            }
            this.DetailsView.Save();


        }

        public override void CopyTo(object copy)
        {
        }



        /// <summary>
        /// Set once in the constructor; the same child instance is rebound for every element.
        /// </summary>
        public WebInterfaceObjectDetailsViewSettings DetailsView { get; private set; }
    }
}
