using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Utils;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.PropertyPatterns
{
#region PropertyPatternConstraints

    /// <summary>
    /// COM-visible class that represents a list of property pattern 
    /// constraints.
    /// </summary>
    /// <seealso cref="Daldalio.Adaxes.Interop.Adsi.PropertyPatterns.IAdmPropertyPatternConstraints">IAdmPropertyPatternConstraints Interface</seealso>
    [ComVisible(true)]
    [Guid("375DDCC9-14EA-4398-B489-13A0A091DDAD")]
    [XmlSchemaProvider("GetSchema")]
    [XmlRoot(ElementName = "constraints", Namespace = XmlSerializationHelper.AdaxesNamespace)]
    public sealed class PropertyPatternConstraints
        : AdmMarshalByRefObject
        , IConstraintCollection
        , IAdmPropertyPatternConstraints
        , IEnumerable
        , IXmlSerializable
        , IDirectorySerializable
    {
        /// <summary>
        /// Keyed by category, so the list holds at most one constraint per category, and a second
        /// constraint of the same category is refused.
        /// </summary>
        private Dictionary<ADM_PROPERTYCONSTRAINTCATEGORY_ENUM, IConstraint> innerDictionary;
        private IAdmPropertyPatternItem parentItem;

        /// <summary>
        /// Initializes a new instance of the PropertyPatternConstraints class.
        /// </summary>
        public PropertyPatternConstraints()
        {
            innerDictionary = new Dictionary<ADM_PROPERTYCONSTRAINTCATEGORY_ENUM, IConstraint>();
        }

        private const string xsdType = "PropertyPatternConstraints";
        private const string elementConstraint = "constraint";

        private const string currentVersion = "1.0";

        /// <summary>
        /// ADSI HRESULTs passed to DirectoryComException so COM clients receive the usual error
        /// codes.
        /// </summary>
        private const int adsErrorBadParameter = unchecked((int)0x80005008);
        private const int adsErrorUnknownObject = unchecked((int)0x80005004);

        #region IAdmPropertyPatternConstraints Members

        /// <summary>
        /// Gets the number of constraints in the list.
        /// </summary>
        public int Count
        {
            get
            {
                EnsureInitialized();
                return innerDictionary.Count;
            }
        }

        /// <summary>
        /// Adds a constraint to the list.
        /// </summary>
        /// <param name="admConstraint">A property pattern constraint to add.</param>
        /// <seealso cref="Remove(ADM_PROPERTYCONSTRAINTCATEGORY_ENUM)">Remove Method</seealso>
        public void Add(IAdmPropertyPatternConstraint admConstraint)
        {
            EnsureInitialized();
            if (admConstraint == null)
            {
                throw new ArgumentNullException("admConstraint");
            }
            // The category is checked before the interface cast, so a duplicate category is
            // reported even for a foreign implementation.
            if (innerDictionary.ContainsKey(admConstraint.Category))
            {
                throw new DirectoryComException(PropertyPatternsStrings.ErrorListContainsCategoryConstraint, adsErrorBadParameter);
            }
            IConstraint constraintImpl = EnsureConstraintImplementInterface(admConstraint);
            // Accepts only constraints made by this list's Create method, since Create is what
            // binds a constraint to this list through Init.
            if (constraintImpl.ParentCollection != this)
            {
                throw new DirectoryComException(PropertyPatternsStrings.ErrorConstraintCannotAddedCreated, adsErrorBadParameter);
            }
            innerDictionary.Add(admConstraint.Category, constraintImpl);
        }

        /// <summary>
        /// Clears the list of property pattern constraints.
        /// </summary>
        /// <seealso cref="Remove(ADM_PROPERTYCONSTRAINTCATEGORY_ENUM)">Remove Method</seealso>
        public void Clear()
        {
            EnsureInitialized();
            innerDictionary.Clear();
        }

        /// <summary>
        /// Creates a new property pattern constraint.
        /// </summary>
        /// <param name="typeArg">A value from the 
        /// <see cref="ADM_PROPERTYCONSTRAINTTYPE_ENUM">
        /// ADM_PROPERTYCONSTRAINTTYPE_ENUM Enumeration</see>
        /// which determines the type of the created constraint.</param>
        /// <returns></returns>
        /// <seealso cref="Add(IAdmPropertyPatternConstraint)">Add Method</seealso>
        public IAdmPropertyPatternConstraint Create(ADM_PROPERTYCONSTRAINTTYPE_ENUM typeArg)
        {
            EnsureInitialized();
            IConstraint newItem;
            // Each enum value maps to one concrete class; any other value throws with the
            // bad-parameter code before an instance is created.
            switch (typeArg)
            {
            case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_REGEXP:
                newItem = new RegexpConstraint();
                break;
            case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH:
                newItem = new ValueLengthConstraint();
                break;
            case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE:
                newItem = new ValueRangeConstraint();
                break;
            case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_STRINGVALUE:
                newItem = new StringValueConstraint();
                break;
            default:
                throw new DirectoryComException(ExceptionHelper.FormatMessage(Strings.ErrorInvalidEnumValueTemplate, typeArg, typeof(ADM_PROPERTYCONSTRAINTTYPE_ENUM)), adsErrorBadParameter);
            }
            // Binding the new constraint to this list is what later lets Add accept it; Create
            // alone does not add it.
            newItem.Init(this);
            return newItem;
        }

        /// <summary>
        /// Gets a property pattern constraint by its category.
        /// </summary>
        /// <param name="category">A property pattern constraint category. 
        /// Can be one the following:
        /// <list type="bullet">
        /// <item><description>ADM_PCC_MANDATORY.</description></item>
        /// <item><description>ADM_PCC_MANDATORYFALLBACK.</description></item>
        /// <item><description>ADM_PCC_OPTIONAL.</description></item>
        /// </list>
        /// </param>
        /// <returns>A property pattern constraint with the specified category.</returns>
        public IAdmPropertyPatternConstraint GetConstraint(ADM_PROPERTYCONSTRAINTCATEGORY_ENUM category)
        {
            EnsureInitialized();
            IConstraint constraint;
            if (!innerDictionary.TryGetValue(category, out constraint))
            {
                // A missing category raises the unknown-object code rather than returning null.
                throw new DirectoryComException(PropertyPatternsStrings.ErrorNoConstraintWithCategory, adsErrorUnknownObject);
            }
            return constraint;
        }

        /// <summary>
        /// Removes a property pattern constraint.
        /// </summary>
        /// <param name="category">The category of property pattern constraint to remove. 
        /// Can be one the following:
        /// <list type="bullet">
        /// <item><description>ADM_PCC_MANDATORY.</description></item>
        /// <item><description>ADM_PCC_MANDATORYFALLBACK.</description></item>
        /// <item><description>ADM_PCC_OPTIONAL.</description></item>
        /// </list></param>
        public void Remove(ADM_PROPERTYCONSTRAINTCATEGORY_ENUM category)
        {
            EnsureInitialized();
            // Removing a category that is absent has no effect and does not throw.
            innerDictionary.Remove(category);
        }

        #endregion IAdmPropertyPatternConstraints Members

        #region IConstraintCollection Members

        /// <summary>
        /// See <see cref="IConstraintCollection.ParentItem"/> for details.
        /// </summary>
        public IAdmPropertyPatternItem ParentItem
        {
            get
            {
                EnsureInitialized();
                return parentItem;
            }
        }

        /// <summary>
        /// See <see cref="IConstraintCollection.Init(IAdmPropertyPatternItem)"/> for details.
        /// </summary>
        /// <param name="parentItemArg">A parent property pattern item.</param>
        public void Init(IAdmPropertyPatternItem parentItemArg)
        {
            // Like the constraint, the list can be bound to a parent item only once, and only to a
            // non-null one.
            if (parentItemArg == null)
            {
                throw new ArgumentNullException("parentItemArg");
            }
            if (parentItem != null)
            {
                throw new InvalidOperationException(Strings.ErrorObjectInitialized);
            }
            parentItem = parentItemArg;
        }

        #endregion IConstraintCollection Members

        #region IXmlSerializable Members

        /// <summary>
        /// See <see cref="IXmlSerializable.GetSchema"/> for details.
        /// </summary>
        public XmlSchema GetSchema()
        {
            // Must return null.
            return null;
        }

        /// <summary>
        /// See <see cref="IXmlSerializable.ReadXml"/> for details.
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            // Two cases can occur:
            // 1) We were called to read the top-level element, e.g.: <constraints/>. In this case the reader position is on the <constraints> start tag. We should just proceed until the EOF.
            // 2) We were called to read a property pattern item element, e.g.: <constraints><!-- constraints go here --></constraints>. In this case the reader position is on the <constraints> start tag. We should stop after reading the </constraints> end tag.
            // The case (1) is determined by the reader.IsEmptyElement boolean - if this is true then we're processing the case (1).

            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // An empty element holds no constraints; returning here also avoids reading past a
            // self-closing tag.
            if (reader.IsEmptyElement)
            {
                return;
            }

            // The end tag is matched by the qualified name of the start tag, so nested elements
            // with other names do not end the loop early.
            string nameToCheck = reader.Name;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == nameToCheck)
                {
                    break;
                }

                // Only constraint elements in the product namespace are read; other nodes are
                // skipped.
                if (reader.LocalName == elementConstraint &&
                    string.Equals(reader.NamespaceURI, XmlSerializationHelper.AdaxesNamespace, StringComparison.Ordinal) &&
                    reader.NodeType == XmlNodeType.Element)
                {
                    // The CLR type comes from the stored attribute, which makes the constructor of
                    // that type run for each element.
                    Type typeToDeserialize = XmlSerializationHelper.ReadClrTypeAttribute(reader);
                    IConstraint constraint;
                    try
                    {
                        constraint = (IConstraint)Activator.CreateInstance(typeToDeserialize);
                        // Init must come before ReadXml because members of a constraint call
                        // EnsureInitialized.
                        constraint.Init(this);
                        ((IXmlSerializable)constraint).ReadXml(reader);
                    }
                    catch (Exception e)
                    {
                        // The failure to load just one constraint should not prevent the whole property list from loading.
                        Logger.Log(LogMessagesService.ErrorDeserializeConstraint, new object[] { typeToDeserialize.FullName, e.Message }, new LogMessageOptions { Exception = e });

                        // A constraint that fails to load is logged and dropped, and the remaining
                        // constraints still load.
                        continue;
                    }

                    // On duplicate categories the first one read wins, which keeps the
                    // one-per-category rule.
                    if (!innerDictionary.ContainsKey(constraint.Category))
                    {
                        innerDictionary.Add(constraint.Category, constraint);
                    }
                }
            }
        }

        /// <summary>
        /// See <see cref="IXmlSerializable.WriteXml"/> for details.
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            EnsureInitialized();

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            XmlSerializationHelper.WriteXsiTypeAttribute(writer, new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace));
            XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);

            foreach (var pair in innerDictionary)
            {
                // Each constraint gets its own element with a CLR type attribute; ReadXml uses
                // that attribute to choose the class to create.
                writer.WriteStartElement(elementConstraint, XmlSerializationHelper.AdaxesNamespace);
                XmlSerializationHelper.WriteClrTypeAttribute(writer, pair.Value.GetType());
                ((IXmlSerializable)pair.Value).WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        #endregion IXmlSerializable Members

        #region Schema

        /// <summary>
        /// Gets the XML schema of the property pattern constraints list.
        /// </summary>
        /// <param name="schemas">A collection of schemas that this method will add constraint schemas to. May be empty when the method is called.</param>
        /// <returns>The unique name ("type name") of the schema produced by the method. Appears in XSD documents generated by the WCF service as a value of the type attribute of an element where this schema is used.</returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }
            // Adds the shared core schema, which is expected to define the type named by xsdType.
            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace);
        }

        #endregion Schema

        #region IDirectorySerializable Members

        /// <summary>
        /// Serializes constraint data into the given directory object.
        /// </summary>
        /// <param name="targetObjectArg">The target directory object.</param>
        public void Serialize(IAdmTop targetObjectArg)
        {
            // Neither the target nor the list initialization is checked by Serialize itself;
            // WriteXml, run during serialization, performs the initialization check.
            if (targetObjectArg == null)
            {
                throw new ArgumentNullException("targetObjectArg");
            }
            byte[] serializedObject = XmlSerializationHelper.SerializeObject(this);
            // Stored as the serialized XML bytes in the constraints attribute, which ReadXml reads
            // back.
            targetObjectArg.Put(AdmPropertyList.Names.ADM_PropertyConstraints, serializedObject);
        }

        #endregion IDirectorySerializable Members

        #region IEnumerable Members

        /// <summary>
        /// See <see cref="IEnumerable.GetEnumerator"/> for details.
        /// </summary>
        /// <returns>A <see cref="MarshalByRefEnumerator"/> object which exposes the <see cref="IEnumerator"/> interface.</returns>
        public IEnumerator GetEnumerator()
        {
            EnsureInitialized();
            // Takes a snapshot so that changes to the list during enumeration do not break the
            // enumerator handed to COM clients.
            var list = new IConstraint[innerDictionary.Values.Count];
            innerDictionary.Values.CopyTo(list, 0);
            // This copying routine is to make a copy of the list of constraints before processing. This is to avoid possible race conditions where COM script clients might modify the constraints list while it being enumerated.
            return new MarshalByRefEnumerator<IConstraint>(list.ToList().GetEnumerator());
        }

        #endregion IEnumerable Members

        #region Helpers

        private void EnsureInitialized()
        {
            if (parentItem == null)
            {
                throw new InvalidOperationException(Strings.ErrorObjectNotInitialized);
            }
        }

        private static IConstraint EnsureConstraintImplementInterface(IAdmPropertyPatternConstraint admConstraint)
        {
            IConstraint constraintImpl = admConstraint as IConstraint;
            if (constraintImpl == null)
            {
                throw new DirectoryComException(
                    ExceptionHelper.FormatMessage(Strings.ErrorObjectNotImplementInterfaceTemplate, typeof(IConstraint).FullName), adsErrorBadParameter);
            }
            return constraintImpl;
        }

        #endregion Helpers
    }
#endregion PropertyPatternConstraints
}
