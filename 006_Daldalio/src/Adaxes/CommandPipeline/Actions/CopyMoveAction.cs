namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.AccessControl;
    using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
    using Daldalio.Adaxes.Directory.Serialization;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Models;
    using Daldalio.Adaxes.Models.DisplayData;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Utils.ValueReferences;

    /// <summary>
    /// Represents an action to copy or move a directory object.
    /// Extends the <see cref="ActionBase"/> class.
    /// </summary>
    [DirectorySerializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class CopyMoveAction : ActionBase, Daldalio.Adaxes.Interop.Adsi.IAdmCopyMoveAction, Daldalio.Adaxes.Interop.Adsi.IAdmCopyMoveAction2, IPropertyValueRetrievableAction
    {
        /// <summary>
        /// Represents the XML namespace of the action.
        /// </summary>
        private const string xmlNamespace = "http://vendor.example/adaxes";

        /// <summary>
        /// Represents the qualified XML S Category C Type Name.
        /// </summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName("CopyMoveAction", xmlNamespace);

        /// <summary>
        /// Represents the current version for action serialization.
        /// </summary>
        private const string currentVersion = "2.0";

        /// <summary>
        /// Represents the Move attribute name.
        /// </summary>
        private const string attrMove = "move";

        /// <summary>
        /// Represents the ContainerGuid attribute name.
        /// </summary>
        private const string attrContainerGuid = "containerGuid";

        /// <summary>
        /// Represents the NewName tag name.
        /// </summary>
        private const string tagNewName = "newName";

        /// <summary>
        /// Represents the TargetContainerDnTemplate tag name.
        /// </summary>
        private const string tagContainerDnTemplate = "containerDnTemplate";

        /// <summary>
        /// Represents the action of XML tag name.
        /// </summary>
        private const string xsdType = "CopyMoveAction";

        /// <summary>
        /// Represents the Win32 error code returned when the object does not exist.
        /// </summary>
        private const int errorDsNoSuchObject = 8240;

        /// <summary>
        /// Stores a reference to the target container.
        /// </summary>
        private IADsContainer targetContainer;

        /// <summary>
        /// Holds a container GUID to bind target container later.
        /// </summary>
        private Guid containerGuid = Guid.Empty;

        /// <summary>
        /// Holds a target container DN template.
        /// </summary>
        private string targetContainerDnTemplate;

        /// <summary>
        /// Holds a new name for the target object.
        /// </summary>
        /// <remarks>
        /// Can be null or empty.
        /// </remarks>
        private string newName;

        /// <summary>
        /// Defines whether the object should be moved or copied.
        /// </summary>
        private bool move;

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyMoveAction"/> class.
        /// </summary>
        public CopyMoveAction()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyMoveAction"/> class.
        /// </summary>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined"><c>true</c> if the action is pipelined.</param>
        public CopyMoveAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        public void PingIAdmCopyMoveAction2()
        {
            return;
        }

        /// <summary>
        /// Gets the GUID of the <see cref="TargetContainer"/> object.
        /// </summary>
        /// <value><see cref="Guid.Empty"/> if the <see cref="TargetContainer"/>
        /// is <see langword="null"/>.
        /// Otherwise, the value of the <see cref="IAdmObject.ObjectInfo"/> property
        /// of the <see cref="TargetContainer"/> object converted to
        /// <see cref="IAdmObject"/>.</value>
        [DirectorySerializableMember("adm-ContainerGuid")]
        public Guid ContainerGuid
        {
            get
            {
                // A stored GUID wins over the bound container, so reading the GUID never forces a
                // bind that could fail on a deleted container.
                if (this.containerGuid != Guid.Empty)
                {
                    return this.containerGuid;
                }

                // Binding the container here is lazy: when only a GUID is held, the getter binds
                // it first. The GUID read always goes through a non-pipelined view, so the same
                // value comes back whatever the pipelined state is.
                return this.TargetContainer == null ? Guid.Empty : ((IAdmObject)AdsiHelper.GetPipelined<IADsContainer>(this.TargetContainer, false)).ObjectInfo.ObjectGuid;
            }

            set
            {
                // The setter clears the container before storing the GUID, because the
                // TargetContainer setter resets the GUID to empty. Swapping the two lines would
                // lose the new GUID.
                this.TargetContainer = null;
                this.containerGuid = value;
            }
        }

        /// <summary>
        /// Gets or sets the target container to copy the object to.
        /// </summary>
        /// <value>
        /// The target container to copy the object to;
        /// or <see langword="null"/> if the target contsainer is not specified.
        /// </value>
        public IADsContainer TargetContainer
        {
            get
            {
                // The container is bound from the GUID only once and then cached. If the object no
                // longer exists, the bind throws a COMException that RenameAction and
                // GetTargetContainerName catch by its Win32 code.
                if (this.targetContainer == null && this.containerGuid != Guid.Empty)
                {
                    this.targetContainer = (IADsContainer)AdmObjectBinder.BindToObject(this.containerGuid, this.ClientContext, this.Pipelined, null);
                }

                return AdsiHelper.GetPipelined<IADsContainer>(this.targetContainer, this.Pipelined);
            }

            set
            {
                // Setting the container drops any GUID. A non-null container also empties the DN
                // template, so only one target source stays active. A null container leaves the
                // template as it was.
                this.targetContainer = AdsiHelper.GetPipelined<IADsContainer>(value, this.Pipelined);
                this.containerGuid = Guid.Empty;
                if (this.targetContainer != null)
                {
                    this.targetContainerDnTemplate = string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets a new name for the target object.
        /// </summary>
        /// <value>
        /// A new name for the target object;
        /// or <see langword="null"/> if the new name is not specified.
        /// </value>
        [DirectorySerializableMember("adm-NewName")]
        public string NewName
        {
            get
            {
                return this.newName;
            }

            set
            {
                this.newName = value;
            }
        }

        /// <summary>
        /// Gets or sets whether object should be moved or copied.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the object should be moved;
        /// or <see langword="false"/> if the object should be copied.
        /// </value>
        [DirectorySerializableMember("adm-Move")]
        public bool Move
        {
            get
            {
                return this.move;
            }

            set
            {
                this.move = value;
            }
        }

        /// <summary>
        /// Gets or sets target container DN template.
        /// </summary>
        /// <value>
        /// The target container DN template;
        /// or <see langword="null"/> if the target container DN template is not specified.
        /// </value>
        [DirectorySerializableMember("adm-ContainerDNTemplate")]
        public string TargetContainerDnTemplate
        {
            get
            {
                return this.targetContainerDnTemplate;
            }

            set
            {
                this.targetContainerDnTemplate = value;
                // Only a non-empty template clears the container and GUID. Assigning null or
                // empty, as ReadXmlPrepare does, keeps whatever container source is already set.
                if (!string.IsNullOrEmpty(this.targetContainerDnTemplate))
                {
                    this.targetContainer = null;
                    this.containerGuid = Guid.Empty;
                }
            }
        }


        /// <summary>
        /// Returns whether the action is of the specific type.
        /// </summary>
        /// <remarks>
        /// The method checks the specified value against the operation types
        /// of the action and returns the result.
        /// <para>
        /// <b>The following operation types are used:</b>
        /// <br/> Value &lt;CopyMove&gt; - belongs to any copy or move operation.  
        /// <br/> Value &lt;Rename&gt; - belongs to rename.  
        /// <br/> Value &lt;Move&gt; - belongs to move.  
        /// <br/> Value &lt;Copy&gt; - belongs to copy.  
        /// </para>
        /// </remarks>
        /// <returns><see langword="true"/> if the <paramref name="typeArg"/> is in
        /// the list of operation types built by the action;
        /// <see langword="false"/> otherwise.</returns>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // The general "copy move" type matches every configuration. After it, exactly one of
            // rename, move or copy applies, in the same order as BuildOperationTypes, so the two
            // methods agree.
            if (string.Compare("copy move", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            // Rename is checked first because a rename is also a move; testing Move first would
            // report it as "move".
            if (this.RenameAction)
            {
                return string.Compare("rename", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
            }
            else if (this.Move)
            {
                return string.Compare(attrMove, typeArg, StringComparison.OrdinalIgnoreCase) == 0;
            }
            else
            {
                return string.Compare("copy", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
            }
        }

        /// <summary>
        /// Writes the element's content (not including its tag) to
        /// the specified <see cref="XmlWriter"/> buffer.
        /// </summary>
        /// <param name="writer">The XML writer to write to.</param>
        /// <exception cref="ArgumentNullException">The
        /// the <paramref name="writer"/> parameter is <see langword="null"/>.
        /// </exception>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // The container GUID is written as an attribute even when it is empty.
            // ReadXmlAttributes reads it back through the ContainerGuid setter.
            XmlSerializationHelper.WriteBoolAttribute(writer, attrMove, null, this.Move);
            // Reading ContainerGuid here may bind the container to get its GUID when only a
            // container object is set, so serializing can touch the directory.
            XmlSerializationHelper.WriteGuidAttribute(writer, attrContainerGuid, null, this.ContainerGuid);

            base.WriteXml(writer);

            // A name made only of whitespace counts as empty and is not written. The rule is the
            // same one ExecuteAction uses for validation.
            if (!this.IsNewNameNullOrEmpty)
            {
                writer.WriteElementString(tagNewName, xmlNamespace, this.NewName);
            }

            if (!string.IsNullOrEmpty(this.TargetContainerDnTemplate))
            {
                writer.WriteElementString(tagContainerDnTemplate, xmlNamespace, this.TargetContainerDnTemplate);
            }
        }

        /// <summary>
        /// This method is called by infrastructure for the action's XSD-schema
        /// construction and assimilation.
        /// The core schema is added to <paramref name="schemas"/>.
        /// </summary>
        /// <param name="schemas">Where schemas are assimilated</param>
        /// <returns>Qualified name of action's XSD-object</returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return xsdTypeQualifiedName;
        }
        
        /// <summary>
        /// Initializes action state, if any necessary, before called object specific
        /// <see langword="ReadXmlAttributes"/> method.
        /// </summary>
        /// <param name="state"> Where to save state if necessary.</param>
        protected override void ReadXmlPrepare (out object state)
        {
            base.ReadXmlPrepare(out state);
            // The template is reset before attributes and elements are read, so a reused instance
            // cannot keep an old template when the XML has no containerDnTemplate element. An
            // empty value does not clear the GUID read later.
            this.TargetContainerDnTemplate = string.Empty;
        }

        /// <summary>
        /// Called by <see cref="ActionBase.ReadXML"/> method before trying
        /// read any child elements.
        /// Is intended to be overridden in derived classes to read action
        /// specific attribute(s).
        /// </summary>
        /// <param name="reader">Where read from.</param>
        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);

            // Both attributes are required on read, yet the GUID attribute is always written, even
            // as an empty GUID.
            this.Move = XmlSerializationHelper.ReadBoolAttribute(reader, attrMove, null, true);

            // The GUID goes through the property, which drops any previously bound container
            // object.
            this.ContainerGuid = XmlSerializationHelper.ReadGuidAttribute(
                reader, attrContainerGuid, null, true);
        }

        /// <summary>
        /// Called by <see cref="ActionBase.ReadXML"/> method to let derived classes
        /// to read ASO specific element(s), when <see cref="ActionBase"/>
        /// has already finished reading its elements.
        /// </summary>
        /// <param name="reader">Where read from.</param>
        protected override bool ReadXmlSubElement(XmlReader reader, object state)
        {
            if (base.ReadXmlSubElement(reader, state))
            {
                return true;
            }

            if (reader.IsStartElement(tagNewName, xmlNamespace))
            {
                this.NewName = reader.ReadString();
                return true;
            }
            else if (reader.IsStartElement(tagContainerDnTemplate, xmlNamespace))
            {
                // The template element comes after the GUID attribute, so a non-empty template
                // read here clears the GUID set from the attributes. The template takes
                // precedence.
                this.TargetContainerDnTemplate = reader.ReadString();
                return true;
            }
            else
            {
                return false;
            }
        }

        IPropertyValueRetriever IPropertyValueRetrievableAction.CreateRetriever(IAdmObject targetObject, CreatePropertyValueRetrieverOptions options)
        {
            return this.CreateRetriever(targetObject, options);
        }

        internal virtual IPropertyValueRetriever CreateRetriever(IAdmObject targetObject, CreatePropertyValueRetrieverOptions options)
        {
            CustomPropertyValueRetriever retriever = new CustomPropertyValueRetriever();
            // Only a non-empty name is exposed as the custom "name" value. The Rdn parse keeps
            // just the value part, for example "CN=Smith" gives "Smith".
            if (!string.IsNullOrEmpty(this.newName))
            {
                Rdn newNameRDN = new Rdn(this.newName);
                retriever.AddCustomValue("name", newNameRDN.Value);
            }

            return retriever;
        }

        /// <summary>
        /// When overrridden in a derived class, initializes a new instance of
        /// the list of operations types <paramref name="operationTypes"/> and
        /// populates with available operation types.
        /// </summary>
        /// <param name="operationTypes">List of operation types, which will be
        /// built.</param>
        /// <exception cref="ArgumentNullException">The list of operation
        /// types is a null reference(Nothing in Visual Basic).</exception>
        /// <remarks>
        /// Each action must describe oneself by one or more operation types.
        /// The list of operation types should include at least one type
        /// which unambigously identifies all actions of the specific action class.
        /// The implementation of this method must satisfy to the following:
        /// <br/>For the action of this class:
        /// <br/>IsOperationOfType(type) &lt;==&gt; operationTypes.Contains(type).
        /// <br/><br/>
        /// For instance, a value of &quot;Modify&quot; in list of
        /// operation types indicates that the action is perform any kind of
        /// modifications.
        /// This specifies more common type for any kind of Modify actions.
        /// Also derived actions may add more concrete operation types into this
        /// list, for instance &quot;Modify attributes&quot; and
        /// &quot;Password operation&quot;, which specifies that they are
        /// the set operations of attributes and a password operation
        /// that are perfroming within the action.
        /// </remarks>
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            operationTypes.Add("copy move");

            if (this.RenameAction)
            {
                operationTypes.Add("rename");
            }
            else if (this.Move)
            {
                operationTypes.Add(attrMove);
            }
            else
            {
                operationTypes.Add("copy");
            }
        }

        /// <summary>
        /// When overridden in derived class, performs operation described
        /// by the action.
        /// </summary>
        /// <remarks>
        /// Invoked by <see cref="ActionBase.ExecuteCore"/>.
        /// <para>
        /// When the object is moved, the moved object is returned;
        /// when the object is copied, the copy is returned.
        /// </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="targetObject"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// copy/move action is not correctly configured.
        /// </exception>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            this.CheckTargetObject(targetObject, true);

            // At least one of these must be set: a template, a container, or a non-blank new name.
            // With only a new name, the object is renamed in its current parent.
            if (string.IsNullOrEmpty(this.TargetContainerDnTemplate) && this.TargetContainer == null && IsNewNameNullOrEmpty)
            {
                throw new InvalidOperationException(Strings.ErrorCantExecuteCopyMoveActionNotEnoughDataSpecified);
            }

            IADsContainer targetContainer;
            IAdmTop nonPipelinedTargetObject = AdsiHelper.GetPipelined<IAdmTop>(targetObject, false);
            // The ADsPath is refreshed so that MoveHere and CopyHere get the object's current
            // path, not one cached before earlier pipeline steps.
            nonPipelinedTargetObject.UpdateAdsPath();
            IAdmObject targetAdmObject = (IAdmObject)targetObject;
            IExecutionEventNotifier eventNotifier;
            if (!string.IsNullOrEmpty(this.TargetContainerDnTemplate) || TargetContainer != null)
            {
                // A non-empty template takes precedence over a bound container. The template is
                // expected to be resolved already by ResolveContainedValueReferences.
                if (!string.IsNullOrEmpty(this.TargetContainerDnTemplate))
                {
                    targetContainer = AdmObjectBinder.BindToObject(
                                            new AdsPath("Adaxes", null, this.TargetContainerDnTemplate),
                                            ClientContext,
                                            targetAdmObject.Pipelined,
                                            null) as IADsContainer;
                    // The bind can return an object that is not a container, and the "as" cast
                    // then yields null. A bind error itself propagates unchanged.
                    if (targetContainer == null)
                    {
                        throw new InvalidOperationException(Strings.ErrorMoveTargetNotContainer);
                    }
                }
                else
                {
                    targetContainer = AdsiHelper.GetPipelined<IADsContainer>(TargetContainer, targetAdmObject.Pipelined);
                }
            }
            else
            {
                // With no target container, this is a rename, so the object is moved within its
                // own parent under the new name.
                targetContainer = (IADsContainer)AdmObjectBinder.BindToParent(
                                            ((IAdmObject)nonPipelinedTargetObject).ObjectInfo.Path,
                                            targetAdmObject.ObjectInfo.ClientContext,
                                            targetAdmObject.Pipelined,
                                            null);
                if (targetContainer == null)
                {
                    string targetObjectDisplayName = ObjectNameHelper.GetObjectNameForErrorMessage((IADs)nonPipelinedTargetObject);
                    throw new ArgumentException(ExceptionHelper.FormatMessage(Strings.ErrorObjectCanNotBeRenamedTemplate, targetObjectDisplayName), "targetObject");
                }
            }

            // Events from the container are forwarded to this action's subscribers only for the
            // duration of this call. The finally block unhooks the handler even when the operation
            // throws.
            eventNotifier = targetContainer as IExecutionEventNotifier;
            if (eventNotifier != null)
            {
                eventNotifier.ExecutionEventOccur += new EventHandler<ExecutionEventOccurEventArgs>(this.TargetContainer_ExecutionEventOccur);
            }

            try
            {
                if (this.Move)
                {
                    IADs movedObject = (IADs)targetContainer.MoveHere(((IADs)nonPipelinedTargetObject).ADsPath, this.NewName);
                    IAdmObject admMovedObject = AdsiHelper.GetPipelined<IAdmObject>((IAdmObject)movedObject, false);
                    // After a move, the caller's object is repointed to the new path. Cached
                    // parent and DN properties are then reset so they cannot describe the old
                    // location.
                    targetAdmObject.ObjectInfo.Path = admMovedObject.ObjectInfo.Path;
                    ClearPropertiesAfterMove(targetAdmObject);
                    return movedObject;
                }
                else
                {
                    // For a copy, the original target object is left untouched and the new copy is
                    // returned.
                    return targetContainer.CopyHere(((IADs)nonPipelinedTargetObject).ADsPath, this.NewName);
                }
            }
            finally
            {
                if (eventNotifier != null)
                {
                    eventNotifier.ExecutionEventOccur -= new EventHandler<ExecutionEventOccurEventArgs>(this.TargetContainer_ExecutionEventOccur);
                }
            }
        }

        /// <summary>
        /// Called after standard reference parameters for the action had been resolved.
        /// </summary>
        /// <exception cref=
        /// "ArgumentNullException"><p>The targetObject is <see
        /// langword="null"/> (Nothing in VisualBasic).</p>
        /// <p>The warnings is <see langword="null"/> (Nothing in VisualBasic).</p>
        /// </exception>
        protected override void ResolveContainedValueReferences(IAdmTop targetObject, IPropertyValueRetriever customRetriever, List<string> warnings)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }
            if (warnings == null)
            {
                throw new ArgumentNullException("warnings");
            }

            base.ResolveContainedValueReferences(targetObject, customRetriever, warnings);

            // The template is overwritten with its resolved form, so the action is meant to
            // resolve it once per target. Afterwards no value references are left to resolve
            // again.
            if (!string.IsNullOrEmpty(this.TargetContainerDnTemplate))
            {
                ValueReferencesHelper referenceResolver = new ValueReferencesHelper(
                        Strings.ErrorInvalidReferenceInDnTemplate,
                        Strings.ErrorInvalidReferencesInDnTemplate,
                        Strings.ErrorEmptyDnAfterResolvingReferencesTemplate);

                this.TargetContainerDnTemplate = referenceResolver.ResolveValueReference(
                    this.TargetContainerDnTemplate,
                    targetObject,
                    customRetriever);
                // Reference warnings are collected in the caller's list instead of failing
                // resolution. An empty result is reported through the template message passed to
                // the helper.
                if (referenceResolver.Warnings.Length > 0)
                {
                    warnings.AddRange(referenceResolver.Warnings);
                }
            }
        }

        /// <summary>
        /// Implemented in derived classes to build a model that describes the operation the action performs.
        /// The class designates operation type
        /// and its primary item. It may designate related objects (<see cref="BuildDisplayDataContext.RelatedObjectShouldBeAdded"/>).
        /// </summary>
        /// <param name="context">The <see cref="BuildDisplayDataContext"/> object carrying the parameters
        /// and containing the result of the operation.</param>
        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            string newNameRdnValue = this.GetNewNameRdnValue();
            string targetObjectDisplayName = context.GetTargetObjectDisplayName();

            string itemDisplayText;
            if (this.RenameAction)
            {
                itemDisplayText = string.Format(CultureInfo.CurrentCulture,
                    ActionNameTemplates.RenamePresentSpecificCapitalized,
                    targetObjectDisplayName,
                    context.Formatter.EnclosePropertyValue(newNameRdnValue));
            }
            else
            {
                string targetContainerName = this.GetTargetContainerName(context);
                // An empty name means the container is missing, was deleted, or could not be
                // resolved. In that case the text shows "not available" instead of an empty slot,
                // and the container is not bound again for the related objects below.
                bool targetContainerFound = !string.IsNullOrEmpty(targetContainerName);
                if (!targetContainerFound)
                {
                    targetContainerName = context.Formatter.EnclosePropertyValue(Strings.NotAvailable);
                }

                // Templates that include a new name take three format arguments and the others
                // take two. GetTemplate picks the matching template using the same
                // IsNewNameNullOrEmpty rule.
                if (!string.IsNullOrEmpty(newNameRdnValue))
                {
                    itemDisplayText = string.Format(CultureInfo.CurrentCulture,
                        this.GetTemplate(),
                        targetObjectDisplayName,
                        targetContainerName,
                        context.Formatter.EnclosePropertyValue(newNameRdnValue));
                }
                else
                {
                    itemDisplayText = string.Format(CultureInfo.CurrentCulture,
                        this.GetTemplate(),
                        targetObjectDisplayName,
                        targetContainerName);
                }

                if (context.RelatedObjectShouldBeAdded)
                {
                    if (targetContainerFound && this.TargetContainer != null)
                    {
                        context.ResultBuilder.AddRelatedObject((IAdmObject)this.TargetContainer, RelatedObjectType.NewLocation);
                    }
                    else if (!string.IsNullOrEmpty(this.TargetContainerDnTemplate) && DN.IsValid(TargetContainerDnTemplate))
                    {
                        context.ResultBuilder.AddRelatedObject(new DNDirectoryObjectKey(this.TargetContainerDnTemplate), RelatedObjectType.NewLocation);
                    }
                }
            }

            context.ResultBuilder.SetPrimaryItem(itemDisplayText, null);
        }

        /// <summary>
        /// Get whether the action has a new name to apply to target object clone
        /// when it has been copied, or to apply to object to its new name when it has been moved.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the new name is not specified;
        /// <see langword="false"/> if the new name is specified.
        /// </value>
        private bool IsNewNameNullOrEmpty
        {
            get
            {
                // Whitespace-only names count as missing everywhere this property is used.
                return this.NewName == null || string.IsNullOrEmpty(this.NewName.Trim());
            }
        }

        /// <summary>
        /// Sets up the action's XSD-type and version on the
        /// schematic element (&lt;xsd:complexType .. ) and the
        /// &lt;version&gt; tag by the ActionBase version
        /// implementation.
        /// </summary>
        /// <value>The action's XSD-type and version</value>
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get
            {
                return xsdTypeQualifiedName;
            }
        }

        /// <summary>
        /// Gets the current version for action serialization.
        /// </summary>
        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        /// <summary>
        /// Gets whether rename operation should be performed instead of copy/move action execution.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the rename operation should be performed;
        /// <see langword="false"/> otherwise.
        /// </value>
        private bool RenameAction
        {
            get
            {
                // The default is true so that a missing container (error 8240) does not produce a
                // rename. The action is then treated as a copy or move to an unknown target. Any
                // other COM error is rethrown.
                bool isRenameAction = true;
                try
                {
                    isRenameAction = !string.IsNullOrEmpty(this.TargetContainerDnTemplate) || this.TargetContainer != null;
                }
                catch (COMException e)
                {
                    if (e.ErrorCode != ComHresult.FromWin32(errorDsNoSuchObject))
                    {
                        throw;
                    }
                }

                // A rename is a move with a non-blank new name and no target container or
                // template.
                return this.Move && !this.IsNewNameNullOrEmpty && !isRenameAction;
            }
        }

        /// <summary>
        /// Returns an RDN value of the new name of the object.
        /// </summary>
        /// <returns>The RDN value of the new name;
        /// or <see cref="Strings.NotAvailable"/> if the new name is not specified.</returns>
        private string GetNewNameRdnValue()
        {
            if (this.IsNewNameNullOrEmpty)
            {
                return Strings.NotAvailable;
            }

            // Backslash escapes are removed before parsing. If the name is not a valid RDN, the
            // raw normalized text is shown as it is.
            string normalizedNewName = AdsPath.RemoveBackslashesInDN(this.NewName);

            try
            {
                Rdn newRdn = new Rdn(normalizedNewName);
                return newRdn.Value;
            }
            catch (InvalidDNException)
            {
                return normalizedNewName;
            }
        }

        /// <summary>
        /// Returns a template describing the action name.
        /// </summary>
        /// <returns>The template of the action name.</returns>
        private string GetTemplate()
        {
            if (Move)
            {
                return !IsNewNameNullOrEmpty ?
                    ActionNameTemplates.MoveWithNewNamePresentSpecificCapitalized :
                    ActionNameTemplates.MovePresentSpecificCapitalized;
            }

            return !IsNewNameNullOrEmpty ?
                ActionNameTemplates.CopyWithNewNamePresentSpecificCapitalized :
                ActionNameTemplates.CopyPresentSpecificCapitalized;
        }

        /// <summary>
        /// Returns a name of the target container.
        /// </summary>
        /// <param name="context">The <see cref="BuildDisplayDataContext"/> object containing parameters.</param>
        /// <returns>The name of the target container;
        /// or empty string if the name of the target container could not be resolved.</returns>
        private string GetTargetContainerName(BuildDisplayDataContext context)
        {
            if (!string.IsNullOrEmpty(TargetContainerDnTemplate))
            {
                // A template with unresolved references, or one that is not a valid DN, cannot be
                // looked up, so it is shown as literal text.
                if (!ValueReferenceExpression.ContainsValueReferences(TargetContainerDnTemplate) &&
                     DN.IsValid(TargetContainerDnTemplate))
                {
                    AdsPath targetContainerDnPath = new AdsPath("Adaxes", null, this.TargetContainerDnTemplate);
                    return context.DisplayDataHelper.GetObjectDisplayName(targetContainerDnPath, ObjectDisplayNameOptions.EncloseAsPropertyValue);
                }

                return context.Formatter.EnclosePropertyValue(TargetContainerDnTemplate);
            }

            IADsContainer targetContainer;
            try
            {
                targetContainer = TargetContainer;
            }
            catch (COMException e)
            {
                // A container that no longer exists yields an empty name rather than an error, so
                // display data can still be built.
                if (e.ErrorCode == ComHresult.FromWin32(errorDsNoSuchObject))
                {
                    return string.Empty;
                }

                throw;
            }

            if (targetContainer == null)
            {
                return string.Empty;
            }

            return context.DisplayDataHelper.GetObjectDisplayName((IAdmObject)targetContainer, ObjectDisplayNameOptions.EncloseAsPropertyValue);
        }

        /// <summary>
        /// Clears cached target object property values, that were changed during move.
        /// </summary>
        /// <param name="admTargetObject">Target object to clear properties.</param>
        private static void ClearPropertiesAfterMove(IAdmObject admTargetObject)
        {
            if (admTargetObject == null)
            {
                return;
            }

            string[] propertyNamesToClear = new string[] 
            {
                "adm-ParentName",
                "adm-ParentDisplayName",
                "adm-ParentDN",
                "distinguishedName",
                "adm-AncestorsGuid"
            };

            // Both the non-pipelined and the pipelined views keep their own property caches, so
            // each must be cleared. Only entries already cached are reset.
            IAdmObject[] targetObjects = new IAdmObject[] { admTargetObject.AsNonPipelined(), admTargetObject.AsPipelined() };
            foreach (IAdmObject targetObject in targetObjects)
            {
                IADsPropertyList propertyList = targetObject as IADsPropertyList;
                if (propertyList != null)
                {
                    foreach (string propertyName in propertyNamesToClear)
                    {
                        if (AdmPropertyList.IsEntryInCache(propertyList, propertyName))
                        {
                            propertyList.ResetPropertyItem(propertyName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the <see cref="IExecutionEventNotifier.ExecutionEventOccur"/>
        /// event of target container to pass events further.
        /// </summary>
        private void TargetContainer_ExecutionEventOccur(object sender, ExecutionEventOccurEventArgs e)
        {
            this.OnExecutionEventOccur(e);
        }
    }
}
