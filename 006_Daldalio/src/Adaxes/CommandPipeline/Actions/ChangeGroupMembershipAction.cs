using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    #region Definition
    /// <summary>
    /// Represents an action to add objects to a group or remove objects from a group.
    /// </summary>
    [DirectorySerializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Xml.Serialization.XmlSchemaProviderAttribute("GetSchema")]
    public class ChangeGroupMembershipAction
        : ActionBase, IAdmChangeGroupMembershipAction, IAdmChangeGroupMembershipAction2
    {
        #region Variables
        // The group whose members to change. Optional. Cannot be used with GroupDnTemplate.
        private IADsGroup group;
        // The GUID of the group whose members to change. Optional. Used for serialization of inner Group object.
        private Guid groupGuid = Guid.Empty;

        // The template of DN of the group whose members to change. Optional. Cannot be used with Group property.
        private string groupDnTemplate;

        // type of the action, action can add objects to a group or remove objects from a group
        private ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM actionType;

        // xml constants
        private const string attrGroupGuid = "groupGuid";
        private const string attrActionType = "actionType";
        private const string tagGroupDnTemplate = "groupDnTemplate";

        private const string xsdType = "ChangeGroupMembershipAction";
        private const string currentVersion = "2.0";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of ChangeGroupMembershipAction class.
        /// </summary>
        public ChangeGroupMembershipAction() : base() {}

        /// <summary>
        /// Creates new instance of ChangeGroupMembershipAction class and sets its clientContext and pipelined properties.
        /// </summary>
        /// <param name="clientContext">ClientContext for the ChangeGroupMembershipAction.</param>
        /// <param name="pipelined">Value indicating whether acitons and cmdlets 
        /// should use pipeline or immediate execution mode.</param>
        public ChangeGroupMembershipAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        { }
        #endregion

        #region IAdmChangeGroupMembershipActionMembers

        /// <summary>
        /// Gets or sets the group whose members to change.
        /// </summary>
        public IADsGroup Group
        {
            get
            {
                // The group is bound lazily from a GUID set by deserialization and then cached.
                // Binding errors, such as a deleted group, propagate from this getter; callers
                // below handle the no-such-object code.
                if (group == null && groupGuid != Guid.Empty)
                {
                    // If object GUID is set during deserialization then group is created on demand.
                    group = (IADsGroup)AdmObjectBinder.BindToObject(groupGuid, ClientContext, Pipelined);
                }

                return AdsiHelper.GetPipelined(group, Pipelined);
            }

            set
            {
                // Group and GroupDnTemplate exclude each other, and the last non-empty assignment
                // wins. Assigning a group drops both the stored GUID and the template. Assigning
                // null drops only the GUID and leaves the template.
                group = AdsiHelper.GetPipelined(value, Pipelined);
                groupGuid = Guid.Empty;
                if (group != null)
                {
                    // If GroupDnTemplate is set before Group then groupDnTemplate is ignored.
                    groupDnTemplate = String.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets the action type.
        /// </summary>
        [DirectorySerializableMember(AttributeNames.AdmChangeGroupMembershipActionType)]
        public ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM ActionType
        {
            get { return actionType; }
            set { actionType = value; }
        }

        /// <summary>
        /// Gets or sets the template of DN of the group whose members to change.
        /// '%' the reference is supported.
        /// </summary>
        [DirectorySerializableMember(AttributeNames.AdmGroupDNTemplate)]
        public string GroupDnTemplate
        {
            get { return groupDnTemplate; }
            set
            {
                groupDnTemplate = value;
                // A null or empty template leaves Group and the stored GUID as they are.
                if (!String.IsNullOrEmpty(groupDnTemplate))
                {
                    // If GroupDnTemplate is set after Group then Group is ignored.
                    group = null;
                    groupGuid = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Dummy method to mark interface IAdmChangeGroupMembershipAction2 as Ping-enabled.
        /// </summary>
        public void PingIAdmChangeGroupMembershipAction2()
        {
        }
        #endregion

        #region IAdmActionMembers

        /// <summary>
        /// Indicates whether the IAdmChangeGroupMembershipAction can be executed on target object of the operation.
        /// </summary>
        /// <param name="targetObjectArg">The specified target object.</param>
        /// <param name="typeArg">The specified target type.</param>
        /// <returns>True, if IAdmChangeGroupMembershipAction can be executed on target object,
        /// false otherwise</returns>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            return String.Compare("change membership", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Gets Adaxes Command instance for this ChangeGroupMembership action.
        /// </summary>
        /// <param name="targetObject">The target object for which the command is created.</param>
        /// <param name="sender">CommandSender that sends the command.</param>
        /// <param name="context">ClientContext; command is executed in this ClientContext
        /// if null is specified current ClientContext of this action will be used</param>
        /// <returns>A new instance of Command class.</returns>
        public override ICommand ToCommand(IAdmTop targetObject, CommandSender sender, ClientContext context)
        {
            return ToCommand(targetObject, sender, context, false);
        }

        /// <summary>
        /// Writes Xml associated with the action.
        /// </summary>
        /// <param name="writer">XmlWriter to write the xml to.</param>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Attributes are written before base.WriteXml because XmlWriter accepts attributes
            // only before any child content, and the base may write child elements.
            XmlSerializationHelper.WriteIntAttribute(writer, attrActionType, null, (int)ActionType);
            // Reading GroupGuid may bind the group to get its GUID. When only a template is set,
            // Guid.Empty is written.
            XmlSerializationHelper.WriteGuidAttribute(writer, attrGroupGuid, null, GroupGuid);

            base.WriteXml(writer);

            if (!String.IsNullOrEmpty(GroupDnTemplate))
            {
                writer.WriteElementString(tagGroupDnTemplate, XmlSerializationHelper.AdaxesNamespace, GroupDnTemplate);
            }
        }

        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return xsdTypeQualifiedName;
        }

        #endregion

        #region InternalActionMembers

        /// <summary>
        /// Prepares to read Xml.
        /// </summary>
        /// <param name="state">Custom data that is returned while reading XML subelements.</param>
        protected override void ReadXmlPrepare(out object state)
        {
            base.ReadXmlPrepare(out state);

            // This clears a template left from earlier use, so XML with no template element leaves
            // none. An empty value does not clear Group.
            GroupDnTemplate = String.Empty;
        }

        /// <summary>
        /// Reads Xml attributes of the associated XmlNode object.
        /// </summary>
        /// <param name="reader">XmlReader object to read from.</param>
        /// <param name="state">Custom data that returned by overridden ReadXmlPrepare() method.</param>
        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);

            int value = XmlSerializationHelper.ReadIntAttribute(reader, attrActionType, null, true);
            // A value outside the enum is rejected before assignment, so reading XML never sets an
            // unlisted ActionType. The attribute is required.
            ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM), value);
            ActionType = (ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM)value;

            // This clears any cached group and stores the GUID for lazy binding. A non-empty
            // template element read afterwards clears the GUID again.
            GroupGuid = XmlSerializationHelper.ReadGuidAttribute(reader, attrGroupGuid, null, true);
        }

        protected override bool ReadXmlSubElement(XmlReader reader, object state)
        {
            if (base.ReadXmlSubElement(reader, state))
            {
                return true;
            }

            if (reader.IsStartElement(tagGroupDnTemplate, XmlSerializationHelper.AdaxesNamespace))
            {
                GroupDnTemplate = reader.ReadString();
                return true;
            }

            return false;
        }

        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        [DirectorySerializableMember(AttributeNames.AdmGroupGuid)]
        public Guid GroupGuid
        {
            get
            {
                // An explicit GUID is returned without binding. Otherwise the GUID comes from the
                // bound group through unpipelined access, and is Guid.Empty when neither is set.
                if (groupGuid != Guid.Empty)
                {
                    return groupGuid;
                }
                if (Group == null)
                {
                    return Guid.Empty;
                }

                return ((IAdmObject)AdsiHelper.GetPipelined(Group, false)).ObjectInfo.ObjectGuid;
            }

            set
            {
                // Order matters: the Group setter resets groupGuid, so Group is cleared first and
                // the GUID is stored afterwards. The group is bound from this GUID only when Group
                // is next read.
                Group = null;
                groupGuid = value;
            }
        }

        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            operationTypes.Add("change membership");
        }

        protected override object ExecuteAction(IAdmTop targetObject)
        {
            ExceptionHelper.ThrowIfNull(targetObject, "targetObject");

            // The action's own context is preferred; the target object's context is used only when
            // the action has none.
            ClientContext context = ClientContext ?? ((IAdmObject)targetObject).ObjectInfo.ClientContext;

            ICommand command = ToCommand(targetObject, CommandSender.Service, context, true);
            // A command built around this same action means no membership action could be made. It
            // is reported as a missing directory object instead of being run.
            if (ReferenceEquals(command.Action, this))
            {
                throw new ComExceptionBuilder(ComHresult.FromWin32(Daldalio.Adaxes.Interop.ComHresult.ERROR_DS_NO_SUCH_OBJECT)).CreateException();
            }
            // The command's target is the group, not the original target object. The member change
            // is carried by the inner action's "member" entry.
            return ((IAdmAction)command.Action).Execute((IAdmTop)command.TargetObject);
        }

        protected override void ResolveContainedValueReferences(
            IAdmTop targetObject, IPropertyValueRetriever customRetriever, List<string> warnings)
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

            if (!String.IsNullOrEmpty(GroupDnTemplate))
            {
                ValueReferencesHelper helper = new ValueReferencesHelper(
                    Strings.ErrorInvalidReferenceInDnTemplate,
                    Strings.ErrorInvalidReferencesInDnTemplate,
                    Strings.ErrorEmptyDnAfterResolvingReferencesTemplate);

                // The template is replaced by the resolved DN even when warnings were added, and
                // the result may be null. Either way, resolution happens only once per action.
                String result = helper.ResolveValueReference(GroupDnTemplate, targetObject, customRetriever);
                if (helper.Warnings.Length > 0)
                {
                    // Invalid value reference, error message in warnings.
                    warnings.AddRange(helper.Warnings);
                }
                else if (result != null && !DN.IsValid(result))
                {
                    warnings.Add(String.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorInvalidDnAfterResolvingReferencesTemplate,
                        GroupDnTemplate,
                        result));
                }

                GroupDnTemplate = result;
            }
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            string groupName = GetGroupName(context);
            string targetObjDisplayName = context.GetTargetObjectDisplayName();

            string actionNameTemplate;
            // Both template kinds take the target's display name as {0} and the group name as {1}.
            if (context.ObjTypeFormat)
            {
                actionNameTemplate = ActionDescriptionHelper.GetChangeTheObjToGroupMembershipTemplate(ActionType, isCapitalized: true);
            }
            else
            {
                actionNameTemplate = ActionDescriptionHelper.GetChangeGroupMembershipTemplate(ActionType, isCapitalized: true);
            }
            string fullActionName = String.Format(CultureInfo.CurrentCulture, actionNameTemplate, targetObjDisplayName, groupName);
            context.ResultBuilder.SetPrimaryItem(fullActionName);
            if (context.RelatedObjectShouldBeAdded)
            {
                context.ResultBuilder.AddRelatedObject(context.TargetObject, RelatedObjectType.TargetObject);
            }
        }

        protected override void AddRelatedTargetObjToDisplayData(BuildDisplayDataContext context)
        {
            IADsGroup group = null;
            try
            {
                group = Group;
            }
            catch (COMException e)
            {
                // Only a missing group is tolerated here; any other COM error propagates.
                if (e.ErrorCode != ComHresult.FromWin32(Daldalio.Adaxes.Interop.ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                {
                    throw;
                }
            }
            if (group != null)
            {
                context.ResultBuilder.AddRelatedObject((IAdmObject)group, RelatedObjectType.Object);
            }
            else
            {
                // A group stored by GUID that no longer binds is shown by its last DN from deleted
                // objects, or by its GUID when that DN cannot be found.
                if(!Guid.Empty.Equals(groupGuid))
                {
                    string lastKnownDn = GetLastKnownDeletedObjectDn();
                    if (!lastKnownDn.IsNullOrEmpty())
                    {
                        context.ResultBuilder.AddRelatedObject(
                            AdmObjectReference.CreateFromDN(lastKnownDn), RelatedObjectType.Object);
                        return;
                    }
                    else
                    {
                        context.ResultBuilder.AddRelatedObject(
                            AdmObjectReference.CreateFromGuid(groupGuid), RelatedObjectType.Object);
                        return;
                    }
                }

                // Only a template that is already a valid DN is added. Templates that still hold
                // references, or are otherwise not DNs, add no related object.
                if (!String.IsNullOrEmpty(groupDnTemplate) && DN.IsValid(groupDnTemplate))
                {
                    context.ResultBuilder.AddRelatedObject(
                        AdmObjectReference.CreateFromDN(groupDnTemplate), RelatedObjectType.Object);
                }
            }
        }
        #endregion

        #region Private Methods
        static private readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(
            xsdType, XmlSerializationHelper.AdaxesNamespace);

        /// <summary>
        /// Retrieves the object displayName of the group.
        /// </summary>
        /// <param name="context">Operation display data context.</param>
        /// <returns>String that reveals the displayName to be displayed.</returns>
        private string GetGroupName(BuildDisplayDataContext context)
        {
            var objectDisplayNameOptions = ObjectDisplayNameOptions.EncloseAsPropertyValue;
            // Names are always enclosed as property values. The object type is added only when
            // ObjTypeFormat is off.
            if (context.ObjTypeFormat == false)
            {
                objectDisplayNameOptions = objectDisplayNameOptions | ObjectDisplayNameOptions.IncludeObjectType;
            }

            if (string.IsNullOrEmpty(GroupDnTemplate) == false)
            {
                // A template with unresolved references is shown as written, without binding.
                if (ValueReferenceExpression.ContainsValueReferences(GroupDnTemplate))
                {
                    return context.Formatter.EncloseObjectName(GroupDnTemplate);
                }

                if (DN.IsValid(GroupDnTemplate))
                {
                    AdsPath path = new AdsPath("Adaxes", null, GroupDnTemplate);
                    return context.DisplayDataHelper.GetObjectDisplayName(path, objectDisplayNameOptions);
                }

                // A template that is neither a reference expression nor a valid DN is shown as
                // NotAvailable.
                return context.Formatter.EnclosePropertyValue(Strings.NotAvailable);
            }

            IADsGroup group = null;
            try
            {
                group = Group;
            }
            catch (COMException ex)
            {
                // A deleted group is named by its last known DN when that DN can be found;
                // otherwise it shows NotAvailable. Any other COM error is rethrown.
                if (ex.ErrorCode == ComHresult.FromWin32(Daldalio.Adaxes.Interop.ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                {
                    if (groupGuid != Guid.Empty)
                    {
                        string lastKnownDn = GetLastKnownDeletedObjectDn();
                        if (lastKnownDn.IsNullOrEmpty() == false)
                        {
                            return context.DisplayDataHelper.GetObjectDisplayName(
                                new AdsPath("Adaxes", null, lastKnownDn),
                                objectDisplayNameOptions);
                        }
                    }
                    if (group == null)
                    {
                        return context.Formatter.EnclosePropertyValue(Strings.NotAvailable);
                    }
                }
                throw;
            }

            if (group == null)
            {
                return context.Formatter.EnclosePropertyValue(Strings.NotAvailable);
            }

            return context.DisplayDataHelper.GetObjectDisplayName(
                (IAdmObject)group, 
                objectDisplayNameOptions);
        }

        /// <summary>
        /// Gets Adaxes Command instance for this ChangeGroupMembership action.
        /// </summary>
        /// <param name="targetObject">The target object for which the command is created.</param>
        /// <param name="sender">CommandSender that sends the command.</param>
        /// <param name="context">ClientContext; command is executed in this ClientContext
        /// if null is specified current ClientContext of this action will be used</param>
        /// <param name="onExecute">Value indicating whether we are called from ExecuteAction method.
        /// In this case some errors are ignored.</param>
        /// <returns>A new instance of Command class.</returns>
        private ICommand ToCommand(IAdmTop targetObject, CommandSender sender, ClientContext context, bool onExecute)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            ADS_PROPERTY_OPERATION_ENUM propertyOperation;
            // Only add and remove are supported; any other ActionType throws
            // InvalidOperationException.
            if (ActionType == ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_ADD)
            {
                propertyOperation = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND;
            }
            else if (ActionType == ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_REMOVE)
            {
                propertyOperation = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE;
            }
            else
            {
                throw new InvalidOperationException();
            }

            IAdmObject targetGroup;
            if (!String.IsNullOrEmpty(GroupDnTemplate))
            {
                try
                {
                    targetGroup = AdmObjectBinder.BindToObject(
                        new AdsPath("Adaxes", null, GroupDnTemplate), ClientContext, false);

                    // Outside execution, a failed bind or a non-group object falls back to
                    // base.ToCommand. During execution, the binding error propagates instead.
                    if (!onExecute && !(targetGroup is IADsGroup))
                    {
                        throw new InvalidOperationException();
                    }
                }
                catch (Exception)
                {
                    if (onExecute)
                    {
                        throw;
                    }
                    return base.ToCommand(targetObject, sender, context);
                }

                // ActionType is already known to be add or remove, so one of these two throws
                // always runs for a non-group.
                if (onExecute && !(targetGroup is IADsGroup))
                {
                    if (ActionType == ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_ADD)
                    {
                        throw new InvalidOperationException(Strings.ErrorAddToGroupTargetNotGroup);
                    }
                    if (ActionType == ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_REMOVE)
                    {
                        throw new InvalidOperationException(Strings.ErrorRemoveFromGroupTargetNotGroup);
                    }
                }
            }
            else
            {
                try
                {
                    targetGroup = (IAdmObject)Group;

                    // A null group raises the same no-such-object error as a failed bind, so both
                    // cases share the handler below.
                    if (targetGroup == null)
                    {
                        throw new ComExceptionBuilder(ComHresult.FromWin32(Daldalio.Adaxes.Interop.ComHresult.ERROR_DS_NO_SUCH_OBJECT)).CreateException();
                    }
                }
                catch (Exception e)
                {
                    if (onExecute)
                    {
                        // During execution, a missing group gets an action-specific message but
                        // keeps the no-such-object HRESULT.
                        if (e is COMException && ((COMException)e).ErrorCode == ComHresult.FromWin32(Daldalio.Adaxes.Interop.ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                        {
                            throw new DirectoryComException(
                                Strings.ErrorChangeGroupMembershipNoGroup, 
                                ComHresult.FromWin32(Daldalio.Adaxes.Interop.ComHresult.ERROR_DS_NO_SUCH_OBJECT));
                        }
                        throw;
                    }
                    return base.ToCommand(targetObject, sender, context);
                }
            }

            IAdmObject unpipelinedGroup = AdsiHelper.GetPipelined(targetGroup, false);
            // The group instance the command runs on is switched to the command's context.
            unpipelinedGroup.ObjectInfo.ClientContext = context;

            // The inner action runs in immediate mode with this action's context, and takes over
            // CustomDescription and IgnoreAlreadyDoneErrors.
            ChangeGroupMembershipImplAction action = new ChangeGroupMembershipImplAction(
                    targetGroup, (IAdmObject)targetObject, ClientContext, false);
            action.CustomDescription = CustomDescription;
            action.IgnoreAlreadyDoneErrors = IgnoreAlreadyDoneErrors;

            IAdmObject target = AdsiHelper.GetPipelined((IAdmObject)targetObject, false);
            // The member is referenced by GUID, not by DN; for example, "D" gives
            // "<GUID=0f8fad5b-d9cb-469f-a165-70867728950e>", lowercase with hyphens and no braces.
            string sharedPointerValue = "<GUID=" +
                target.ObjectInfo.ObjectGuid.ToString("D", CultureInfo.InvariantCulture) + ">";
            AdsPropertyEntry sharedPointerEntry =
                new AdsPropertyEntry("member", ADSTYPEENUM.ADSTYPE_DN_STRING, propertyOperation, sharedPointerValue);

            action.PropertyList.PutPropertyItem(sharedPointerEntry);
            return new Command(action, unpipelinedGroup, sender, context);
        }

        /// <summary>
        /// Enables to find dn of group which was deleted from directory and to build its dn by guid.
        /// </summary>
        /// <returns>Dn if group found, otherwise null.</returns>
        private string GetLastKnownDeletedObjectDn()
        {
            // This returns null when no deleted object matches the GUID or when binding it reports
            // no-such-object; other errors propagate.
            AdmSearchResult adsiObj = DeletedObjectsHelper.FindDeletedObjectByGuid(groupGuid);
            if (adsiObj != null)
            {
                try
                {
                    return DeletedObjectsHelper.BuildObjectDnBeforeItWasDeleted(
                        AdmObjectBinder.BindToObject(adsiObj, ClientContext, Pipelined));
                }
                catch (COMException e)
                {
                    if (e.ErrorCode != ComHresult.FromWin32(Daldalio.Adaxes.Interop.ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                    {
                        throw;
                    }
                }
            }
            return null;
        }
        #endregion
    }
    #endregion
}
