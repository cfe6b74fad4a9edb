using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
	/// <summary>
	/// A base class for types in the SPMLv2 schema that extends "extensibleType".
	/// </summary>
	[Serializable]
	public class Extensible : IOpenContentContainer, IOpenContentElement
	{
        /// <summary>
        /// Created once and never replaced, so callers may keep the references returned by
        /// OpenContentAttributes and OpenContentElements.
        /// </summary>
        List<OpenContentAttribute> openContentAttributes = new List<OpenContentAttribute>();
        List<IOpenContentElement> openContentElements = new List<IOpenContentElement>();

        #region Properties

        /// <summary>
        /// Read-only property returning a list of extra <see cref="OpenContentAttribute"/> objects added to the 
        /// current object. This property is not XML serialized.
        /// </summary>
        [XmlIgnore]
        public IList<OpenContentAttribute> OpenContentAttributes
        {
            get { return this.openContentAttributes; }
        }

        /// <summary>
        /// Read-only property returning a list of <see cref="IOpenContentElement"/> objects added to the
        /// current object. This property is not XML serialized.
        /// </summary>
        [XmlIgnore]
        public IList<IOpenContentElement> OpenContentElements
        {
            get { return this.openContentElements; }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Use from derived classes to invoke writing an object to an XmlWriter. This prevents the
        /// derived class from having to include attributes that XmlSerializer uses, such as namespaces.
        /// </summary>
        /// <param name="writer"></param>
        public void ToXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            XmlSerializationHelper.SerializeObject(this, writer);
        }
        #endregion

        #region XmlAnyAttribute, XmlAnyElement

        /// <summary>
        /// Represents extra attributes added to the element represented by this object, specified as XmlAttribute objects. 
        /// This property is serialized as <b>any attribute</b> in this object's corresponding XSD type.
        /// </summary>
        /// <seealso cref="OpenContentAttributes"/>
        [XmlAnyAttribute]
        public XmlAttribute[] OpenContentAttributeXmlAttributes
        {
            get
            {
                // Builds fresh XmlAttribute objects on every read. Changing the returned array
                // does not change OpenContentAttributes.
                List<XmlAttribute> extraAttributes = new List<XmlAttribute>(this.OpenContentAttributes.Count);
                XmlDocument xmlDocument = new XmlDocument();
                AddExtraAttributesForSerializing(extraAttributes, xmlDocument);
                return extraAttributes.ToArray();
            }
            set
            {
                // A null or empty array leaves the existing attributes in place. Only a non-empty
                // array replaces them.
                if (value == null || value.Length == 0)
                {
                    return;
                }
                // Cleared before the new attributes are added, so repeated assignment does not
                // pile up duplicates.
                this.OpenContentAttributes.Clear();
                foreach (XmlAttribute xmlAttribute in value)
                {
                    DeserializeExtraAttribute(xmlAttribute);
                }
            }
        }

		/// <summary>
		/// Represents extra <see cref="IOpenContentElement"/> objects added to the element represented by this object. 
		/// This property is serialized as <b>any lax elements</b> in this object's corresponding XSD type.
		/// </summary>
		/// <seealso cref="OpenContentElements"/>
        [XmlAnyElement]
        public XmlElement[] OpenContentElementsXmlElements
        {
            get
            {
                // Each read re-serializes every open content element into a new document, so the
                // cost grows with the number of elements.
                List<XmlElement> extraElements = new List<XmlElement>(this.OpenContentElements.Count);
                XmlDocument xmlDocument = new XmlDocument();
                AddExtraElementsForSerializing(extraElements, xmlDocument);
                return extraElements.ToArray();
            }
            set
            {
                // As with attributes, a null or empty array keeps the current elements rather than
                // clearing them.
                if (value == null || value.Length == 0)
                {
                    return;
                }
                this.OpenContentElements.Clear();
                foreach (XmlElement xmlElement in value)
                {
                    DeserializeExtraElement(xmlElement);
                }
            }
        }
		#endregion

        #region Member methods

        /// <summary>
        /// Creates an instance of <see cref="OpenContentAttribute"/> using the parameters and
        /// adds it to <see cref="OpenContentAttributes"/>.
        /// </summary>
		/// <param name="name">Name of the attribute to be added.</param>
		/// <param name="value">Value of the attribute to be added.</param>
		public void AddOpenContentAttribute(string name, string value)
		{
			// Both name and value must be non-empty. A bare attribute cannot be added this way.
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			ExceptionHelper.ThrowIfNullOrEmpty(value, "value");
			this.openContentAttributes.Add(new OpenContentAttribute(name, value));
		}

		/// <summary>
		/// Determines whether the current object is valid, that is, whether the current object complies with the
		/// constraints in the SPML XSD.
		/// </summary>
		/// <returns><b>true</b> if valid, <b>false</b> otherwise.</returns>
        public virtual bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// With includeInheritors true, any element assignable to T is returned. With false, only
        /// elements whose runtime type is exactly T are returned. Order follows
        /// OpenContentElements, and no match gives an empty list.
        /// </summary>
        public IList<T> GetOpenContentElements<T>(bool includeInheritors) where T : class
        {
            IList<T> result = new List<T>();

            foreach (IOpenContentElement element in this.OpenContentElements)
            {
                if (includeInheritors)
                {
                    if (element as T != null)
                    {
                        result.Add(element as T);
                    }
                }
                else
                {
                    if (element.GetType() == typeof(T))
                    {
                        result.Add((T)element);
                    }
                }
            }

            return result;
        }

		/// <summary>
		/// Replaces all <see cref="OpenContentAttribute"/> and <see cref="IOpenContentElement"/> objects held by
		/// the current object with those provided in the parameters. This is a convenience method that calls
		/// <see cref="List{T}.Clear"/> on the <see cref="OpenContentAttributes"/> and <see cref="OpenContentElements"/>
		/// collections and then <see cref="List{T}.AddRange(IEnumerable{T})"/> for the respective collection with the provided attributes.
		/// </summary>
		/// <param name="attributes">The list of <see cref="OpenContentAttribute"/> objects to use.</param>
		/// <param name="elements">The list of <see cref="IOpenContentElement"/> objects to use.</param>
		public void SetOpenContent(IList<OpenContentAttribute> attributes, IList<IOpenContentElement> elements)
		{
			// Both lists are cleared before AddRange. A null argument makes AddRange throw after
			// the clear, which leaves that list empty.
			this.openContentAttributes.Clear();
			this.openContentAttributes.AddRange(attributes);
			this.openContentElements.Clear();
			this.openContentElements.AddRange(elements);
		}

		#endregion

        #region Protected methods
        protected virtual void DeserializeExtraAttribute(XmlAttribute xmlAttribute)
        {
            if (xmlAttribute == null)
            {
                throw new ArgumentNullException("xmlAttribute");
            }
            // Only Name and Value are kept, so the attribute's namespace URI is not stored
            // separately from the prefixed name.
            OpenContentAttribute openContentAttribute = new OpenContentAttribute(xmlAttribute.Name, xmlAttribute.Value);
            OpenContentAttributes.Add(openContentAttribute);
        }

        protected virtual void AddExtraAttributesForSerializing(IList<XmlAttribute> extraAttributes, XmlDocument xmlDocument)
        {
            if (extraAttributes == null)
            {
                throw new ArgumentNullException("extraAttributes");
            }
            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }
            foreach (OpenContentAttribute attribute in OpenContentAttributes)
            {
                XmlAttribute xmlAttribute = xmlDocument.CreateAttribute(attribute.Name);
                xmlAttribute.Value = attribute.Value;
                extraAttributes.Add(xmlAttribute);
            }
        }

        protected virtual void DeserializeExtraElement(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new ArgumentNullException("xmlElement");
            }
            // ObjectFactory picks the concrete type from the element. The cast throws if the
            // created object does not implement IOpenContentElement.
            using (XmlNodeReader xmlNodeReader = new XmlNodeReader(xmlElement))
            {
                IOpenContentElement element =
                    (IOpenContentElement)ObjectFactory.Instance.Create(xmlNodeReader);
                this.OpenContentElements.Add(element);
            }
        }

        protected virtual void AddExtraElementsForSerializing(IList<XmlElement> extraElements, XmlDocument xmlDocument)
        {
            if (extraElements == null)
            {
                throw new ArgumentNullException("extraElements");
            }
            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }
            // Empties the document first, so a reused document starts without a root.
            xmlDocument.RemoveAll();
            XmlWriter writer = xmlDocument.CreateNavigator().AppendChild();
            // The wrapper root lets several sibling elements be written into one document. Only
            // its child elements are handed out.
            writer.WriteStartElement("root");
            foreach (IOpenContentElement element in OpenContentElements)
            {
                element.ToXml(writer);
            }
            writer.WriteEndElement();
            writer.Flush();
            // The writer must be closed before DocumentElement is read, because writes are only
            // committed to the document on close.
            writer.Close();
            XmlElement newRoot = xmlDocument.DocumentElement;
            if (newRoot != null)
            {
                foreach (object node in newRoot.ChildNodes)
                {
                    // Whitespace, text and comment nodes under the wrapper root are skipped.
                    XmlElement childElement = node as XmlElement;
                    if (childElement != null)
                    {
                        extraElements.Add(childElement);
                }
            }
            }
            // Detaches the children from the document again. The XmlElement objects already in
            // extraElements stay usable.
            xmlDocument.RemoveAll();
        }
		#endregion

        #region Object overrides

		/// <summary>
		/// Indicates whether the current object is equal to <paramref name="obj"/> by value.
		/// </summary>
		/// <param name="obj">
		/// The <see cref="Object"/> to be compared with the current object.
		/// </param>
		/// <returns>
		/// <b>true</b> if <paramref name="obj"/> is equal to the current object by value; <b>false</b> otherwise.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (obj == this)
			{
				return true;
			}
			if (obj == null)
			{
				return false;
			}
			Extensible other = obj as Extensible;
			if (other == null)
			{
				return false;
			}
			// AreEquivalent compares the collections as collections of values, so equality depends
			// on that comparer and not on list identity.
			CollectionEqualityComparer<OpenContentAttribute> attributeComparer = new
				CollectionEqualityComparer<OpenContentAttribute>();
			if (!attributeComparer.AreEquivalent(this.OpenContentAttributes, other.OpenContentAttributes))
			{
				return false;
			}
			CollectionEqualityComparer<IOpenContentElement> elementComparer = new
				CollectionEqualityComparer<IOpenContentElement>();
			if (!elementComparer.AreEquivalent(this.OpenContentElements, other.OpenContentElements))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Serves as a hash function for a particular type, suitable for use in hashing algorithms and data structures
		/// like a hash table.
		/// </summary>
		/// <returns>
		/// An integer that represents the hash code for the current object.
		/// </returns>
		public override int GetHashCode()
		{
			CollectionEqualityComparer<OpenContentAttribute> attributeComparer = new
				CollectionEqualityComparer<OpenContentAttribute>();
			CollectionEqualityComparer<IOpenContentElement> elementComparer = new
				CollectionEqualityComparer<IOpenContentElement>();
			// Uses the same comparer as Equals, so equal objects give equal hashes.
			return attributeComparer.GetHashCode(this.OpenContentAttributes) ^
				elementComparer.GetHashCode(this.OpenContentElements);
		}

		#endregion
	}
}
