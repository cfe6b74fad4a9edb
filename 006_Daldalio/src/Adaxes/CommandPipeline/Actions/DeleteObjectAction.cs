using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using DirectorySerializableAttribute = Daldalio.Adaxes.Directory.Serialization.DirectorySerializableAttribute;
using DirectorySerializableMemberAttribute = Daldalio.Adaxes.Directory.Serialization.DirectorySerializableMemberAttribute;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Deletes an object in Active Directory.
    /// </summary>
    [DirectorySerializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class DeleteObjectAction : ActionBase, IAdmDeleteObjectAction, IPropertyValueRetrievableAction
    {
        /// <summary>
        /// This is false by default, so a new action removes only the object itself. Reading XML
        /// with no attribute sets it to true, which is a different default.
        /// </summary>
        private bool deleteSubtree;
        private const string attrDeleteSubtree = "deleteSubtree";
        private const string tagLastKnownPropertyList = "lastKnownPropertyList";
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName("DeleteObjectAction", XmlSerializationHelper.AdaxesNamespace);
        private const string xsdType = "DeleteObjectAction";
        private const string currentVersion = "1.0";
        /// <summary>
        /// This stays null until ExecuteAction succeeds or the list is read back from XML, and the
        /// null state is what decides whether WriteXml emits the element.
        /// </summary>
        private AdmSerializablePropertyList lastKnownPropertyList;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteObjectAction"/> class.
        /// </summary>
        public DeleteObjectAction()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteObjectAction"/> class.
        /// </summary>
        /// <param name="clientContext">Operation context.</param>
        /// <param name="pipelined">Whether this action will be a part of the pipeline.</param>
        public DeleteObjectAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Specifies whether the object's subtree should be deleted in addition to the object.
        /// </summary>
        [DirectorySerializableMember("adm-DeleteSubtree")]
        public bool DeleteSubtree
        {
            get { return deleteSubtree; }
            set { deleteSubtree = value; }
        }

        /// <summary>
        /// Tests whether the object represents a logical operation of the specified type.
        /// </summary>
        /// <param name="targetObjectArg">Target object to test against.</param>
        /// <param name="typeArg">Logical operation type to test.</param>
        /// <returns>Whether the operation represented by this object is of the specified type,
        /// <c>true</c> if is of the same type, <c>false</c> otherwise.</returns>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // "delete" always matches, whatever the subtree setting. The subtree flag only picks
            // which of the two narrower types also matches, so the list here must track
            // BuildOperationTypes.
            if (string.Compare("delete", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            if (this.DeleteSubtree)
            {
                return string.Compare("delete subtree", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
            }
            else
            {
                return string.Compare("delete leaf", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
            }
        }

        /// <summary>
        /// Writes attributes of this action into the specified XML writer.
        /// Invokes <see cref="WriteXmlSubElements"/> to write the contained elements.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer is null)
            {
                throw new ArgumentNullException(nameof(writer));
            }
            // The attribute is written before base.WriteXml, so it lands on the start element
            // while attributes can still be written. After the base class writes child content it
            // is too late.
            XmlSerializationHelper.WriteBoolAttribute(writer, attrDeleteSubtree, null, this.DeleteSubtree);
            base.WriteXml(writer);
            // The element is left out when there is no snapshot yet, so an action that has not run
            // serializes without it.
            if (this.lastKnownPropertyList != null)
            {
                writer.WriteStartElement(tagLastKnownPropertyList, XmlSerializationHelper.AdaxesNamespace);
                this.lastKnownPropertyList.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Returns the <see cref="XmlSchema"/> that describes the <see cref="DeleteObjectAction"/> type.
        /// </summary>
        /// <param name="schemas">Schema set to add the returned schema to.</param>
        /// <returns>XML qualified name for this type.</returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return DeleteObjectAction.xsdTypeQualifiedName;
        }

        /// <summary>
        /// Reads attributes of the XML element, that represents the serialized form of this object.
        /// Override to read attributes of derived types.
        /// </summary>
        /// <param name="reader">XML reader, positioned on the start element of the serialized form of this object.</param>
        /// <param name="state">State of XML read operation returned by <see cref="ReadXmlPrepare"/> method.</param>
        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);

            // When the attribute is missing the value is true, so older or hand-written XML
            // without it deletes the whole subtree.
            this.DeleteSubtree = XmlSerializationHelper.ReadBoolAttribute(reader, attrDeleteSubtree, null, true);
        }

        /// <summary>
        /// Tries to read a sub-element of the serialized form of this object.
        /// Override to process sub-elements of derived types.
        /// </summary>
        /// <param name="reader">XML reader, positioned on a sub-element of the serialized form of this object.</param>
        /// <param name="state">State of XML read operation returned by <see cref="ReadXmlPrepare"/> method.</param>
        /// <returns><c>true</c> if the sub-element was processed, <c>false</c> otherwise.</returns>
        protected override bool ReadXmlSubElement(XmlReader reader, object state)
        {
            // The base class gets the first chance at each sub-element, and only unclaimed
            // elements are checked against the property list tag.
            if (base.ReadXmlSubElement(reader, state))
            {
                return true;
            }

            if (reader.IsStartElement(tagLastKnownPropertyList, XmlSerializationHelper.AdaxesNamespace))
            {
                // The list is read into a fresh instance and assigned afterwards, so an exception
                // from ReadXml leaves any earlier list in place.
                AdmSerializablePropertyList serializablePropertyList = new AdmSerializablePropertyList();
                serializablePropertyList.ReadXml(reader);
                this.lastKnownPropertyList = serializablePropertyList;
                return true;
            }

            return false;
        }

        #region IPropertyValueRetrievableAction Members

        IPropertyValueRetriever IPropertyValueRetrievableAction.CreateRetriever(IAdmObject targetObject, CreatePropertyValueRetrieverOptions options)
        {
            return CreateRetriever(targetObject, options);
        }

        internal virtual IPropertyValueRetriever CreateRetriever(IAdmObject targetObject, CreatePropertyValueRetrieverOptions options)
        {
            // A retriever is always returned, even before execution. It then reads from an empty
            // list instead of failing on null.
            AdmSerializablePropertyList list = this.lastKnownPropertyList ?? new AdmSerializablePropertyList();
            return new AdmPropertyListValueRetriever(list);
        }

        #endregion

        #region ActionProcess

        /// <summary>
        /// XML qualified name of the XSD type associated with the derived type.
        /// </summary>
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return DeleteObjectAction.xsdTypeQualifiedName; }
        }

        /// <summary>
        /// Current version of the type supported by the implementation.
        /// </summary>
        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        internal AdmSerializablePropertyList LastKnownPropertyList
        {
            get { return this.lastKnownPropertyList; }
        }

        /// <summary>
        /// Builds operation type(s) used when processing this action against a given target object.
        /// </summary>
        /// <param name="targetObject">Object to process.</param>
        /// <param name="operationTypes">List to add operation types to.</param>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="operationTypes"/> is <c>null</c>.
        /// </exception>
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            // Rules keyed on "delete" see both kinds of deletion, and exactly one of "delete
            // subtree" or "delete leaf" narrows it.
            operationTypes.Add("delete");

            if (this.DeleteSubtree)
            {
                operationTypes.Add("delete subtree");
            }
            else
            {
                operationTypes.Add("delete leaf");
            }
        }

        /// <summary>
        /// Performs the main operation.
        /// </summary>
        /// <param name="targetObject">Source object that represents the object to process.</param>
        /// <returns>Operation result to be stored or published, if any.</returns>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            CheckTargetObject(targetObject, true);

            // Properties have to be captured before DeleteObject runs, because afterwards the
            // object can no longer be read. A failed fetch yields an empty list, not an exception.
            AdmSerializablePropertyList lastKnownPropertyList = FetchAllProperties((IAdmObject)targetObject);

            ADM_DELETEOBJECTFLAGS_ENUM flag = DeleteSubtree ? ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE : ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_LEAF;
            ((IADsDeleteOps)targetObject).DeleteObject(flag);

            // The snapshot is kept only after the delete succeeds. If DeleteObject throws, the
            // earlier value of the field stays as it was.
            this.lastKnownPropertyList = lastKnownPropertyList;
            return null;
        }

        /// <summary>
        /// Fetches all properties of <paramref name="targetObject"/> from AD.
        /// </summary>
        /// <param name="targetObject">The target object to fetch all properties of.</param>
        /// <returns>A list of the fetched properties.</returns>
        private static AdmSerializablePropertyList FetchAllProperties(IAdmObject targetObject)
        {
            AdmSerializablePropertyList list = new AdmSerializablePropertyList();
            try
            {
                // Fetching only the named attributes loads the values that are later copied into
                // the snapshot. If the name list cannot be built, "*" asks for all attributes.
                string[] attributeNames = GetAttributeNamesToFetch(targetObject);
                ((IADs)targetObject).GetInfoEx(attributeNames, 0);
                ((IAdmPropertyList)targetObject).CopyTo(list);
            }
            catch (COMException)
            {
                // Getting all properties could be a lucky shot and doesn't need to succeed.
                // Just ignore if an error occurs. The caller will know that the information isn't available.
            }

            return list;
        }

        private static string[] GetAttributeNamesToFetch(IAdmObject targetObject)
        {
            try
            {
                IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(targetObject.ObjectInfo.Path.Server);
                List<string> requiredAttributes =  new List<string>(ServiceDirectorySchemaProvider.Schema
                    .GetQueries(serverInfo.ForestName)
                    .CollectAttributes(((IADs)targetObject).Class, QueryAttributeOptions.GetRequiredAttributes));


                // Custom and calculated attributes are added on top of the required ones from the
                // schema, because they must still be available once the object is gone. Duplicate
                // names are not removed.
                requiredAttributes.AddRange(AttributeNames.AdaxesCustomAttributes);
                requiredAttributes.AddRange(AttributeNames.AdaxesCalculatedRequiredAfterDeletion);

                return requiredAttributes.ToArray();
            }
            catch (COMException)
            {
                // A schema lookup failure falls back to every attribute, so the snapshot is still
                // attempted.
                return new List<string> { "*" }.ToArray();
            }
        }

        /// <inheritdoc />
        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            // Every deletion uses the same header, whether it removes the whole subtree or the
            // object only.
            string actionHeader = string.Format(
                System.Globalization.CultureInfo.CurrentCulture, ActionNameTemplates.DeleteObjectPresentSpecificCapitalized,
                context.GetTargetObjectDisplayName());
            context.ResultBuilder.SetPrimaryItem(actionHeader);
        }

        #endregion ActionProcess
    }
}
