using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Spml;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Adaxes.Adsi.Spml
{
    /// <summary>
    /// Represents a SPML schema object class.
    /// </summary>
    [Serializable]
    internal class AdmSpmlSchemaObjectClass : IAdmSpmlSchemaObjectClass, ISerializable
    {
        /// <summary>
        /// Keys for the custom serialization; GetObjectData and the serialization constructor must
        /// use the same strings.
        /// </summary>
        private const string nameKey = "Name";
        private const string descriptionKey = "Description";
        private const string isContainerKey = "IsContainer";
        private const string attributesKey = "Attributes";
        private const string capabilitiesKey = "Capabilities";

        private string name;
        private string description;
        private bool isContainer;

        /// <summary>
        /// Keyed by attribute name with the default comparer, so lookups are case-sensitive.
        /// </summary>
        private Dictionary<string, SchemaAttributeInfo> attributes =
            new Dictionary<string, SchemaAttributeInfo>();
        
        /// <summary>
        /// Keyed by capability code, so each code is held at most once.
        /// </summary>
        private Dictionary<
                ADM_SPMLCAPABILITYCODE_ENUM, 
                AdmSpmlCapability> capabilities = 
            new Dictionary<ADM_SPMLCAPABILITYCODE_ENUM, AdmSpmlCapability>();


        /// <summary>
        /// Initializes a new instance of the <see cref="AdmSpmlSchemaObjectClass"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="isContainer">
        /// <c>true</c> if the object class is a container.
        /// </param>
        /// <param name="supportedCapabilities">The supported capabilities.</param>
        public AdmSpmlSchemaObjectClass(
            string name, 
            string description, 
            bool isContainer,
            List<Capability> supportedCapabilities)
        {
            this.name = name;
            this.description = description;
            this.isContainer = isContainer;
            
            // A null list leaves the class with no capabilities, and IsCapabilitySupported then
            // returns false for every code.
            if (supportedCapabilities != null)
            {
                foreach (Capability capability in supportedCapabilities)
                {
                    AdmSpmlCapability admCapability = new AdmSpmlCapability(capability);
                    // Dictionary.Add throws ArgumentException if two capabilities map to the same
                    // code, for example two custom ones.
                    capabilities.Add(admCapability.Code, admCapability);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmSpmlSchemaObjectClass"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        protected AdmSpmlSchemaObjectClass(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Reads must use the keys written in GetObjectData; a missing key makes
            // SerializationInfo throw.
            name = info.GetString(nameKey);
            description = info.GetString(descriptionKey);
            isContainer = info.GetBoolean(isContainerKey);
            
            SchemaAttributeInfo[] attributeValues =
                (SchemaAttributeInfo[])info.GetValue(
                    attributesKey, 
                    typeof(SchemaAttributeInfo[]));

            // The arrays are filled before the dictionaries are rebuilt. Keys come from each
            // item's Name and Code, so the key values themselves are not stored.
            foreach (SchemaAttributeInfo attributeInfo in attributeValues)
            {
                attributes.Add(attributeInfo.Attribute.Name, attributeInfo);
            }

            AdmSpmlCapability[] capabilityValues =
                (AdmSpmlCapability[])info.GetValue(
                    capabilitiesKey,
                    typeof(AdmSpmlCapability[]));

            // Re-adding by code throws if the stream holds duplicate codes.
            foreach (AdmSpmlCapability capability in capabilityValues)
            {
                capabilities.Add(capability.Code, capability);
            }
        }


        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// Gets a value indicating whether the object class is a container.
        /// </summary>
        public bool IsContainer
        {
            get { return isContainer; }
        }


        /// <summary>
        /// Gets the attribute collection.
        /// </summary>
        public IADsCollection Attributes
        {
            get
            {
                // A new collection is built on each call, so callers get a snapshot that later
                // AddAttribute calls do not change.
                AdsCollection collection = new AdsCollection(attributes.Count);

                foreach (SchemaAttributeInfo attributeInfo in attributes.Values)
                {
                    collection.Add(
                        attributeInfo.Attribute.Name, 
                        attributeInfo.Attribute);
                }

                return collection;
            }
        }

        /// <summary>
        /// Gets the supported capabilities collection.
        /// </summary>
        public IADsCollection SupportedCapabilities
        {
            get 
            {
                AdsCollection collection = new AdsCollection(capabilities.Count);

                foreach (var capability in capabilities.Values)
                {
                    // Capabilities are keyed by URI here, but by code inside this class.
                    collection.Add(capability.Uri, capability);
                }

                return collection;
            }
        }


        /// <summary>
        /// Returns a value indicating whether the specified attribute 
        /// is required for this object class.
        /// </summary>
        /// <param name="attributeNameArg">Attribute name.</param>
        /// <returns>True if the attribute is required.</returns>
        public bool IsAttributeRequired(string attributeNameArg)
        {
            // An unknown name returns false rather than throwing, the same answer as an optional
            // attribute.
            if (!attributes.ContainsKey(attributeNameArg))
            {
                // Not a valid attribute name anyway.
                return false;
            }

            return attributes[attributeNameArg].Required;
        }

        /// <summary>
        /// Returns a value indicating whether this SPML capability 
        /// is supported by the object class.
        /// </summary>
        /// <param name="capabilityCodeArg">The SPML capability type code.</param>
        /// <returns>True if the specified capability is supported.</returns>
        public bool IsCapabilitySupported(ADM_SPMLCAPABILITYCODE_ENUM capabilityCodeArg)
        {
            return capabilities.ContainsKey(capabilityCodeArg);
        }


        // ---------------- Serialization support ---------------------

        /// <summary>
        /// Gets object data for serialization.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        /// <exception cref="ArgumentNullException">
        /// <c>info</c> is <c>null</c>.
        /// </exception>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue(nameKey, name);
            info.AddValue(descriptionKey, description);
            info.AddValue(isContainerKey, isContainer);

            // Dictionaries are written as plain arrays; the serialization constructor rebuilds the
            // keys from the array items.
            SchemaAttributeInfo[] attributeValues = new SchemaAttributeInfo[attributes.Count];
            attributes.Values.CopyTo(attributeValues, 0);
            info.AddValue(attributesKey, attributeValues);

            AdmSpmlCapability[] capabilityValues = new AdmSpmlCapability[capabilities.Count];
            capabilities.Values.CopyTo(capabilityValues, 0);
            info.AddValue(capabilitiesKey, capabilityValues);
        }

        // ------------------- Internal logic ------------------------
        #region Internal logic

        internal void AddAttribute(IAdmSpmlSchemaAttribute attribute, bool required)
        {
            if (attribute == null)
            {
                throw new ArgumentNullException("attribute");
            }

            // A repeated name replaces the earlier entry and its Required flag, so the last call
            // wins.
            if (attributes.ContainsKey(attribute.Name))
            {
                attributes.Remove(attribute.Name);
            }

            attributes.Add(attribute.Name, new SchemaAttributeInfo(attribute, required));
        }

        #endregion


        /// <summary>
        ///  Stores schema attribute info.
        /// </summary>
        [Serializable]
        private class SchemaAttributeInfo
        {
            /// <summary>
            /// Public fields are serialized with the object class, so the attribute object must
            /// itself be serializable.
            /// </summary>
            public IAdmSpmlSchemaAttribute Attribute;
            public bool Required;
            
            public SchemaAttributeInfo(IAdmSpmlSchemaAttribute attribute, bool required)
            {
                Attribute = attribute;
                Required = required;
            }
        }
    }
}
