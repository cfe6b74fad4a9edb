using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    /// <summary>
    /// Contains configuration settings for different entities.
    /// Serves as a base class for all data contract classes defining configuration settings.
    /// </summary>
    public abstract class ConfigurationSettingsContainer
    {
        /// <summary>
        /// Unrecognized XML is kept here so that a load followed by a save round-trips content this
        /// version does not model.
        /// </summary>
        private XmlElement[] unknownElements;
        private XmlAttribute[] unknownAttributes;

        /// <summary>
        /// Gets or sets element that cannot be deserialized.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] UnknownElements
        {
            get { return unknownElements; }
            set { unknownElements = value; }
        }

        /// <summary>
        /// Gets or sets attributes that cannot be deserialized.
        /// </summary>
        [XmlAnyAttribute]
        public virtual XmlAttribute[] UnknownAttributes
        {
            get { return unknownAttributes; }
            set { unknownAttributes = value; }
        }

        /// <summary>
        /// Adds the children of current container to the specified collection.
        /// </summary>
        protected virtual void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            
        }

        /// <summary>
        /// Invokes actions required before the serialization of the container.
        /// </summary>
        /// <param name="context">The context for the serialization process.</param>
        internal virtual void BeforeSerialization(IBeforeSerializationContext context)
        {
            foreach (ConfigurationSettingsContainer child in GetChildContainers())
            {
                child.BeforeSerialization(context);
            }
        }

        /// <summary>
        /// Invokes logic that should be executed after deserializing the configuration settings.
        /// </summary>
        /// <param name="context">The context the deserializer deserializes in.</param>
        internal virtual void AfterDeserialization(IAfterDeserializationContext context)
        {
            foreach (ConfigurationSettingsContainer child in GetChildContainers())
            {
                child.AfterDeserialization(context);
            }
        }

        private IList<ConfigurationSettingsContainer> GetChildContainers()
        {
            // The list is rebuilt on each call, so children replaced since the last call are
            // picked up.
            IList<ConfigurationSettingsContainer> result = new List<ConfigurationSettingsContainer>();
            AddChildContainers(result);
            return result;
        }
    }
}
