/*
 * Holds the web interface configuration for one directory object type: the type name plus four
 * views for showing details and for creating, modifying and renaming objects. Callers get the
 * views read-only through interfaces, while the XML serializer reads and replaces them through the
 * Internal properties. Each view is also reported as a child container, so code that collects
 * children through AddChildContainers sees all four.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebUI.Sections;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
    public class AdmWebUIObjectTypeConfiguration : AdmWebUIConfigurationSettingsContainer, IAdmWebUIObjectTypeConfiguration
    {
        private string objectType;
        /// <summary>
        /// Each view starts as an empty instance, and the Internal setters swap null for a new one,
        /// so none of the four is ever null.
        /// </summary>
        private AdmWebUIDirectoryObjectView detailsView = new AdmWebUIDirectoryObjectView();
        private AdmWebUIDirectoryObjectView createView = new AdmWebUIDirectoryObjectView();
        private AdmWebUIDirectoryObjectView modifyView = new AdmWebUIDirectoryObjectView();
        private AdmWebUIDirectoryObjectView renameView = new AdmWebUIDirectoryObjectView();


        /// <summary>
        /// Stored as the objectType attribute; the value is neither checked nor normalized.
        /// </summary>
        [XmlAttribute("objectType")]
        public string ObjectType
        {
            get { return this.objectType; }
            set { this.objectType = value; }
        }

        [XmlIgnore()]
        public IAdmWebUIDirectoryObjectView DetailsView
        {
            get { return this.detailsView; }
        }

        [XmlIgnore()]
        public IAdmWebUIDirectoryObjectView CreateView
        {
            get { return this.createView; }
        }

        [XmlIgnore()]
        public IAdmWebUIDirectoryObjectView ModifyView
        {
            get { return this.modifyView; }
        }

        [XmlIgnore()]
        public IAdmWebUIDirectoryObjectView RenameView
        {
            get { return this.renameView; }
        }


        #region AdmWebUIConfigurationSettingsContainer Overrides

        /// <summary>
        /// Appends the base class's children first, then the four views in the order details,
        /// create, modify, rename. Throws when the list is null.
        /// </summary>
        protected override void AddChildContainers(System.Collections.Generic.IList<AdmWebUIConfigurationSettingsContainer> children)
        {
            if (children == null)
                throw new ArgumentNullException("children");

            base.AddChildContainers(children);

            children.Add(detailsView);
            children.Add(createView);
            children.Add(modifyView);
            children.Add(renameView);
        }
        #endregion

        #region XML Serialization

        /// <summary>
        /// Used only for serialization. Replacing a view here changes which object the interface
        /// getter and AddChildContainers return afterwards.
        /// </summary>
        [XmlElement("detailsView", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIDirectoryObjectView DetailsViewInternal
        {
            get { return detailsView; }
            set { detailsView = (value != null) ? value : new AdmWebUIDirectoryObjectView(); }
        }

        [XmlElement("createView", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIDirectoryObjectView CreateViewInternal
        {
            get { return createView; }
            set { createView = (value != null) ? value : new AdmWebUIDirectoryObjectView(); }
        }

        [XmlElement("modifyView", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIDirectoryObjectView ModifyViewInternal
        {
            get { return modifyView; }
            set { modifyView = (value != null) ? value : new AdmWebUIDirectoryObjectView(); }
        }

        [XmlElement("renameView", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIDirectoryObjectView RenameViewInternal
        {
            get { return renameView; }
            set { renameView = (value != null) ? value : new AdmWebUIDirectoryObjectView(); }
        }

        #endregion
    }
}
