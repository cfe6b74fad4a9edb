using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    /// <summary>
    /// Defines the settings of the control .
    /// </summary>
    public class BaseContainerSettings : ConfigurationSettingsContainer
    {
        #region init

        private bool enabled;
        private AdmObjectReference baseContainer;

        /// <summary>
        /// Gets or sets a value indicating whether the control is enabled.<br/>
        /// Note: If the control is disabled, settings are not displayed.
        /// </summary>
        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// define base container.
        /// </summary>
        [XmlIgnore]
        public IAdmObjectReference BaseContainer
        {
            get { return baseContainer; }
            set
            {
                if (value == null)
                {
                    baseContainer = null;
                }
                else
                {
                    // Any IAdmObjectReference is converted into the concrete AdmObjectReference,
                    // so that Serialize and resolution work on one type.
                    baseContainer = AdmObjectReference.ToAdmObjectReference(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets serialized value of <see cref="BaseContainer"/>.
        /// </summary>
        [XmlAttribute("baseContainer")]
        public string BaseContainerSerialized
        {
            get
            {
                return baseContainer?.Serialize();
            }
            set
            {
                // Null passes through as null. An absent attribute therefore leaves the container
                // unset instead of creating an empty reference.
                baseContainer = value == null
                    ? null
                    : new AdmObjectReference(value);
            }
        }


        internal override void AfterDeserialization(IAfterDeserializationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Child containers are handled first. This container's own reference is queued after
            // them.
            base.AfterDeserialization(context);

            // The reference is queued even when it is null; the context receives whatever is
            // currently stored.
            context.AddAdmObjectReferencesToResolve(baseContainer);
        }
        #endregion

    }
}
