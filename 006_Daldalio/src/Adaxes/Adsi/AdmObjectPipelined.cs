/*
 * Wraps a directory object so that reads, writes, creation, deletion, comparisons, scripts, custom
 * commands, scheduled tasks, mail and SMS run as command pipeline operations instead of acting on
 * the object directly. Each such request builds a nested PipelinedObjectOperation subclass, which
 * turns its arguments into an action and then a command against the wrapped object.
 * ExecuteOperation runs that operation and records its operation info for GetLastOperationInfo.
 * Property reads fill a property list held by the wrapper, and RefreshProperties subscribers learn
 * which properties were reloaded. Every search member forwards to one searcher, created on first
 * use and rooted at the object's path.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using unmanaged = Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Scripting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.CustomCommands;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.ScheduledTasks;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using System.Security.Principal;
using OtpNet;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Logging;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The variant of the <see cref="AdmObject"/> interface which uses commands to execute actions.
    /// </summary>
    [ComVisible(true)]
    public class AdmObjectPipelined : AdmMarshalByRefObject, IAdmObject, IAdmTop, IADs, IADsObjectOptions, IADsDeleteOps,
        IAdmSmsOps, IAdmRunScriptOps, IAdmSendMail, IAdmPropertyList, IADsPropertyList, IAdmAllowedOperationsInfo,
        IAdmLastOperationOps, IAdmCopyObjectOps, IAdmDirectorySearch, IDirectorySearch, IAdmDirectorySearcher,
        IAggregatableDirectorySearcher, IScheduledTaskExecutor, INextOperationReason, IPropertyValueRetrieverProvider, IAdmTop6
    {
        /// <summary>
        /// The wrapped object. Every command is built against it, and it supplies the object info,
        /// path, options and directory type. The constructor guarantees it is never null.
        /// </summary>
        private readonly AdmObject nonPipelinedObject;
        /// <summary>
        /// Property list filled by pipelined reads. It is separate from the wrapped object's own
        /// list, and the property list members of this class read and write only this one, except
        /// the reset and purge methods, which touch both.
        /// </summary>
        private readonly AdmPropertyList propertyList;
        /// <summary>
        /// Cleared at the start of each ExecuteOperation and set in its finally block, so it
        /// describes the most recent operation even when that operation threw. While it is null,
        /// GetLastOperationInfo throws.
        /// </summary>
        private AdmOperationInfo lastOperationInfo;
        /// <summary>
        /// Created lazily by the Searcher property and then reused, so search settings made through
        /// one member stay in effect for later searches on this object.
        /// </summary>
        private AdmDirectorySearchPipelined searcher;
        /// <summary>
        /// Set by SetReason and exposed through NextOperationReason. Nothing in this class resets
        /// it after an operation runs.
        /// </summary>
        private OperationReasonInfo nextOperationReason;

        /// <summary>
        /// Rejects a null wrapped object up front, so every later member can use NonPipelinedObject
        /// without null checks. The pipelined property list starts empty.
        /// </summary>
        public AdmObjectPipelined(AdmObject nonPipelinedObject)
        {
            if (nonPipelinedObject == null)
                throw new ArgumentNullException("nonPipelinedObject");

            this.nonPipelinedObject = nonPipelinedObject;
            this.propertyList = new AdmPropertyList();
        }

        #region IAdmObject Members

        /// <summary>
        /// These accessors pass this wrapper rather than the wrapped object to the helper, so any
        /// property reads the helper makes go through the pipelined Get path. ADsPath and
        /// DirectoryType below read the wrapped object directly instead.
        /// </summary>
        public string Name { get { return AdmObjectHelper.GetName(this); } }
        public string Class { get { return AdmObjectHelper.GetClass(this); } }
        public string GUID { get { return AdmObjectHelper.GetGuid(this); } }
        public string ADsPath { get { return NonPipelinedObject.ADsPath; } }
        public string Parent { get { return AdmObjectHelper.GetParent(this); } }
        public string Schema { get { return AdmObjectHelper.GetSchema(this); } }

        public object Get(string nameArg) { return AdmObjectHelper.Get(this, nameArg); }
        public object GetEx(string nameArg) { return AdmObjectHelper.GetEx(this, nameArg); }
        public void Put(string nameArg, object propertyArg) { AdmObjectHelper.Put(this, nameArg, propertyArg); }
        public void PutEx(ADS_PROPERTY_OPERATION_ENUM controlCodeArg, string nameArg, object propertyArg) { AdmObjectHelper.PutEx(this, controlCodeArg, nameArg, propertyArg); }
        /// <summary>
        /// Passes no property selection and no flags, so value references are not resolved. The
        /// bound state of the object picks the update or the create operation inside SetInfoEx2.
        /// </summary>
        public void SetInfo() { SetInfoEx2(null, 0); }
        /// <summary>
        /// A null property selection makes GetPropertiesOperation purge both property lists and
        /// request all user properties.
        /// </summary>
        public void GetInfo() { GetInfoEx(null, 0); }
        /// <summary>
        /// The props argument may be null, a single name or a collection of names;
        /// GetPropertiesOperation turns it into a string array. Value references are never resolved
        /// for reads.
        /// </summary>
        public void GetInfoEx(object propsArg, int reservedArg)
        {
            var operation = new GetPropertiesOperation(this, propsArg);
            ExecuteOperation(operation, false);
        }

        /// <summary>
        /// The three membership and ancestry values are read as multi-valued properties through
        /// GetEx, so they come from the pipelined property list.
        /// </summary>
        public object DirectMemberOf { get { return GetEx("adm-DirectMemberOfGuid"); } }
        public object MemberOf { get { return GetEx("adm-MemberOfGuid"); } }
        public object Ancestors { get { return GetEx("adm-AncestorsGuid"); } }
        /// <summary>
        /// Resolves the account behind the client's access token and binds to it with the same
        /// client context. It needs a client context and throws when there is none or the token has
        /// no user.
        /// </summary>
        public IAdmTop BoundAs
        {
            get
            {
                if (ObjectInfo.ClientContext == null)
                    throw new InvalidOperationException(AdsiStrings.ErrorNoClientContext);

                IAdmObject user = ObjectInfo.ClientContext.AccessToken.GetUser();
                if (user == null)
                    throw new ComExceptionBuilder((unchecked((int)0x80005002)), (Exception)null).CreateException(); // E_ADS_INVALID_USER_OBJECT

                ((IAdmTop)user).UpdateAdsPath();

                return AdmObjectBinder.BindToObject(user.ObjectInfo.Path, ObjectInfo.ClientContext, true, null);
            }
        }
        public DirectoryType DirectoryType { get { return NonPipelinedObject.DirectoryType; } }
        public string AzureId { get { return AdmObjectHelper.GetAzureId(this); } }
        public IAdmModificationLog GetModificationLog()
        {
            return AdmObjectHelper.GetModificationLog(this);
        }
        public IAdmObjectSnapshot GetSnapshot(object props)
        {
            return AdmObjectHelper.GetSnapshot(this, props);
        }
        public object GetPropertyValue(string propertyNameArg)
        {
            return AdmObjectHelper.GetPropertyValue(this, propertyNameArg);
        }
        public object[] GetPropertyValues(string propertyNameArg)
        {
            return AdmObjectHelper.GetPropertyValues(this, propertyNameArg);
        }
        public void SetInfo2([In] ADM_SETINFOPARAMS_ENUM paramsArg) { SetInfoEx2(null, paramsArg); }
        public void SetInfoEx(object props) { SetInfoEx2(props, 0); }
        /// <summary>
        /// Unbound objects are created and bound ones are updated, so the first SetInfo on a new
        /// object creates it. The props argument limits which pending properties are sent, and null
        /// leaves the choice to the operation.
        /// </summary>
        public void SetInfoEx2(object propsArg, [In] ADM_SETINFOPARAMS_ENUM paramsArg)
        {
            PipelinedObjectOperation operation;
            if (ObjectInfo.Bound)
            {
                operation = new SetPropertiesOperation(this, propsArg);
            }
            else
            {
                operation = new CreateObjectOperation(this, propsArg);
            }

            // Only the value-reference flag is read from paramsArg. For example, a value
            // containing ADM_SETINFOPARAMS_RESOLVEVALUEREFERENCES gives true, and 0 gives false.
            bool resolveValueRefs = (paramsArg & ADM_SETINFOPARAMS_ENUM.ADM_SETINFOPARAMS_RESOLVEVALUEREFERENCES) != 0;
            ExecuteOperation(operation, resolveValueRefs);
        }
        public void UpdateAdsPath()
        {
            NonPipelinedObject.UpdateAdsPath();
        }
        public void RunScript(ADM_SCRIPTTYPE_ENUM typeArg, string scriptArg, string scriptDescriptionArg, string principalArg, string passwordArg)
        {
            // The short overload supplies an empty command id and no context action.
            RunScript(typeArg, scriptArg, scriptDescriptionArg, principalArg, passwordArg, Guid.Empty, null);
        }
        public void ExecuteCustomCommand(string commandIdArg, IAdmCustomCommandArguments argumentsArg)
        {
            // Finds the command by id and binds it without a client context. A disabled command is
            // rejected before any type check or execution.
            IAdmCustomCommand pCommand = (IAdmCustomCommand)AdmObjectBinder.BindToObject(CustomCommandQueries.FindCommandById(commandIdArg, true), null, false);
            if (pCommand.Disabled)
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteDisabledCommandTemplate, pCommand.CommandName));

            string type = pCommand.ObjectType;
            // Type check: the command's ObjectType must equal the object class, ignoring case, or
            // else its AdditionalObjectType must. For example, a command for "user" with
            // additional type "contact" runs on a "contact" object but is rejected for a "group".
            if (!StringComparer.OrdinalIgnoreCase.Equals(type, Class))
            {
                try
                {
                    type = pCommand.AdditionalObjectType;
                }
                catch (COMException e)
                {
                    // Only a missing AdditionalObjectType property is tolerated and treated as an
                    // empty type, which then fails the check below. Any other COM error
                    // propagates.
                    if (e.ErrorCode != unchecked((int)0x8000500D)) // E_ADS_PROPERTY_NOT_FOUND
                        throw;
                    type = string.Empty;
                }
                if (string.IsNullOrEmpty(type) || !StringComparer.OrdinalIgnoreCase.Equals(type, Class))
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteCommandIncompatibleTypeTemplate, pCommand.CommandName, Class));
            }

            // Custom commands are the only operation here that always asks ExecuteOperation to
            // resolve value references.
            var operation = new CustomCommandOperation(this, pCommand, argumentsArg);
            ExecuteOperation(operation, true);
        }
        public void ExecuteScheduledTask(string taskIdArg)
        {
            // Calls made through the public interface are attributed to the client sender.
            ExecuteScheduledTask(taskIdArg, CommandSender.Client);
        }
        public void ExecuteScheduledTask(string scheduledTaskId, CommandSender sender)
        {
            // Applies the same binding, disabled check and object-type compatibility rules as
            // ExecuteCustomCommand. The sender is passed on to the command, and value references
            // are not resolved.
            IAdmScheduledTask task = (IAdmScheduledTask)AdmObjectBinder.BindToObject(ScheduledTaskQueries.FindTaskById(scheduledTaskId), null, false);

            if (task.Disabled)
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteDisabledScheduledTaskTemplate, task.TaskName));

            string type = task.ObjectType;
            if (!StringComparer.OrdinalIgnoreCase.Equals(type, Class))
            {
                try
                {
                    type = task.AdditionalObjectType;
                }
                catch (COMException e)
                {
                    // As with custom commands, a missing AdditionalObjectType becomes an empty
                    // string, which makes the type incompatible, while other COM errors are
                    // rethrown.
                    if (e.ErrorCode != unchecked((int)0x8000500D)) // E_ADS_PROPERTY_NOT_FOUND
                        throw;
                    type = string.Empty;
                }
                if (string.IsNullOrEmpty(type) || !StringComparer.OrdinalIgnoreCase.Equals(type, Class))
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteScheduledTaskIncompatibleTypeTemplate, task.TaskName, Class));
            }

            var operation = new ScheduledTaskOperation(this, task, sender);
            ExecuteOperation(operation, false);
        }

		#region ISmsOperations Members

        public string MobileNumberPropertyName
        {
            // Both the property name and the number lookup in SendSms go through the helper with
            // this wrapper.
            get { return AdmObjectHelper.GetMobileNumberPropertyName(this); }
        }
        /// <summary>
        /// Returns a value indicating whether an SMTP connection settings are required for the operation.
        /// </summary>
        public bool SmtpRequired
        {
            // Read from the wrapped object directly, not through a pipelined operation.
            get { return NonPipelinedObject.SmtpRequired; }
        }

        public string SendSms(string smsTextArg, bool asyncArg)
        {
            // Looks up the object's own mobile number through the helper, then sends the text to
            // that number as if it had been passed explicitly.
            string mobileNumber = AdmObjectHelper.GetMobileNumber(this);
            return SendSmsEx(mobileNumber, smsTextArg, asyncArg);
        }
        public string SendSmsEx(string mobileNumbersArg, string smsTextArg, bool asyncArg)
        {
            // The numbers string is passed through unchanged. SendSmsOperation resolves value
            // references in the text and logs any warnings from that before the command runs.
            var operation = new SendSmsOperation(this, mobileNumbersArg, smsTextArg, asyncArg);
            ExecuteOperation(operation, false);
            // A null command result becomes an empty string, so callers always get a non-null
            // response.
            return operation.Response ?? String.Empty;
        }
        public void EnsureMobileNumberSpecified()
        {
            // The number that is found is discarded. The call is made only for whatever checks the
            // helper performs while looking it up.
            AdmObjectHelper.GetMobileNumber(this);
        }
        public void PingIAdmSmsOps()
        {
        }

        public bool IsSmsSettingsConfigured()
        {
            // Asks the static sender for its configuration state; the object itself plays no part.
            return SmsSender.IsSmsSettingsConfigured();
        }
        /// <summary>
        /// Returns the specification of the maximum message length in this operation
        /// for the directory that the at least one target object belongs to.
        /// </summary>
        /// <returns>
        /// The specification of the maximum message length in this operation.
        /// If a positive number, it is interpreted as the maximum count of all message symbols (all other cases are treated as no limit).
        /// </returns>
        public int GetMessageMaxLength()
        {
            // Delegated to the wrapped object without going through the pipeline.
            return this.NonPipelinedObject.GetMessageMaxLength();
        }

		#endregion

		#region ISendMail Members

		/// <summary>
		/// Subject and body must be non-null. A null recipient array is allowed and becomes an
		/// empty recipient string in SendMailOperation.
		/// </summary>
		public void SendMail(string subjectArg, string bodyArg, bool htmlFormatArg, string[] toArg = null)
        {
            ExceptionHelper.ThrowIfNull(subjectArg, "subjectArg");
            ExceptionHelper.ThrowIfNull(bodyArg, "bodyArg");

            var operation = new SendMailOperation(this, subjectArg, bodyArg, htmlFormatArg, toArg);
            ExecuteOperation(operation, false);
        }

        #endregion

        #region IPropertyListOperations Members

        /// <summary>
        /// These list members work only on the pipelined property list, so values returned by the
        /// last pipelined read are visible here and the wrapped object's list is untouched.
        /// </summary>
        public int PropertyCount { get { return PropertyList.PropertyCount; } }

        public object Next() { return PropertyList.Next(); }

        public void Skip(int count) { PropertyList.Skip(count); }

        public void Reset() { PropertyList.Reset(); }

        public object Item(object indx) { return PropertyList.Item(indx); }

        public object GetPropertyItem(string propItemName, ADSTYPEENUM typeArg)
        { return PropertyList.GetPropertyItem(propItemName, typeArg); }

        public void PutPropertyItem(object varItem)
        { PropertyList.PutPropertyItem(varItem); }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Validated already by the first method call.")]
        public void ResetPropertyItem(object varData)
        {
            // The pipelined list is reset first, and its exceptions propagate. The wrapped object
            // is then reset too, so a later read through either object does not see the stale
            // entry.
            PropertyList.ResetPropertyItem(varData);
            try
            {
                // Any COM error from the wrapped object is ignored here, because an entry can
                // exist in one list and not the other.
                NonPipelinedObject.ResetPropertyItem(varData);
            }
            catch (COMException) // property may not be in the property list at all, while present in the proxy object
            {
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Validated already by the first method call.")]
        public void PurgePropertyList()
        {
            // Both lists are cleared so that neither keeps values the other has discarded.
            PropertyList.PurgePropertyList();
            NonPipelinedObject.PurgePropertyList();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Validated already by the called method.")]
        public void CopyTo(IAdmPropertyList targetArg)
        { PropertyList.CopyTo(targetArg); }

        public int GetPropertyItemMask(string propName)
        { return PropertyList.GetPropertyItemMask(propName); }

        public void PutPropertyItemMask(string propName, int propMask)
        { PropertyList.PutPropertyItemMask(propName, propMask); }

        #endregion

        #region IADsDeleteOps Members

        public void DeleteObject([In] ADM_DELETEOBJECTFLAGS_ENUM flags)
        {
            // An explicit LEAF or SUBTREE flag is honoured exactly, with no fallback.
            if (flags == ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_LEAF || flags == ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE)
            {
                this.ProcessDeleteObjectCommand(flags == ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                return;
            }

            // For any other flag value a subtree delete is tried first. If it is denied and the
            // object has no children, a leaf delete is retried.
            try
            {
                this.ProcessDeleteObjectCommand(true);
            }
            catch (COMException ce)
            {
                // Other COM errors propagate unchanged, with no retry.
                if (ce.ErrorCode != unchecked((int)0x80070005)) // E_ACCESSDENIED
                    throw;
                // Only objects that IsLeaf accepts get the retry; for any other object the
                // original access-denied error is rethrown.
                if (!this.IsLeaf())
                    throw;
                this.ProcessDeleteObjectCommand(false);
            }
        }

        #endregion

		#region IAdmOperations Members

        public object GetOption(ADS_OPTION_ENUM flagArg)
        { return this.NonPipelinedObject.GetOption(flagArg); }

        public void SetOption(ADS_OPTION_ENUM flagArg, object valueArg)
        { this.NonPipelinedObject.SetOption(flagArg, valueArg); }

        #endregion

        /// <summary>
        /// Raised by GetPropertiesOperation after a read has merged its results into the pipelined
        /// property list.
        /// </summary>
        public event EventHandler<RefreshPropertiesEventArgs> RefreshProperties;

        public AdmObjectInfo ObjectInfo { get { return NonPipelinedObject.ObjectInfo; } }
        public AdmObjectTypeInfo ObjectTypeInfo { get { return NonPipelinedObject.ObjectTypeInfo; } }
        /// <summary>
        /// The wrapper reports itself as pipelined, AsPipelined returns itself, and AsNonPipelined
        /// exposes the wrapped object.
        /// </summary>
        public bool Pipelined { get { return true; } }
        public IAdmObject AsPipelined() { return this; }
        public IAdmObject AsNonPipelined() { return NonPipelinedObject; }

        public bool Compare(string propName, object value)
        {
            // The property name must be non-empty and the value non-null; the value's runtime type
            // later picks the ADSI type used for the comparison.
            ExceptionHelper.ThrowIfNullOrEmpty(propName, "propName");
            if (value == null)
                throw new ArgumentNullException("value");

            var operation = new ComparePropertyOperation(this, propName, value);
            ExecuteOperation(operation, false);
            // Result is only valid after the command has completed, so it is read after
            // ExecuteOperation returns.
            return operation.Result;
        }

        public virtual IAdmObject Copy(string targetPath)
        {
            // Virtual so that derived classes can replace the copy behaviour; the base version
            // delegates to the helper with this wrapper.
            return AdmObjectHelper.Copy(this, targetPath);
        }

        public bool CanBeMoved
        {
            get
            {
                // The object must be bound and not fast-bound before its flags and permissions can
                // be checked.
                if (!ObjectInfo.Bound)
                    throw new UnboundObjectExceptionBuilder(ObjectInfo.Path).CreateException();

                NonPipelinedObject.EnsureObjectIsNotFastBound();

                // Well-known containers are never reported as movable, whatever their flags or
                // permissions.
                if (WellKnownContainerManager.GetWellKnownContainer(ObjectInfo.ObjectGuid) != null)
                    return false;

                var systemFlags = NtdsSystemFlags.None;
                try{
                    // A missing systemFlags attribute leaves the flags as None, so only the
                    // permission check below can refuse the move.
                    systemFlags = (NtdsSystemFlags)NonPipelinedObject.Get("systemFlags");
                }catch(COMException e){
                    if (e.ErrorCode != unchecked((int) 0x8000500D)) // E_ADS_PROPERTY_NOT_FOUND
                        throw;
                }
                if ((systemFlags & NtdsSystemFlags.DomainDisallowMove) != 0)
                    return false;
                // Inside the configuration partition, a move needs ConfigAllowMove to be set. For
                // example, flags of None there give false, while the same flags elsewhere reach
                // the permission check. Each evaluation binds RootDSE once.
                if (IsObjectInConfigurationPartition() && (systemFlags & NtdsSystemFlags.ConfigAllowMove) == 0)
                        return false;
                
                // The final answer comes from the provider, which is given the token user's SID.
                return AllowedOperationsInfoProvider.Instance.CanObjectBeMoved(this, ObjectInfo.ClientContext.AccessToken.UserSid);
            }
        }
        public bool CanBeRenamed
        {
            get
            {
                // Same sequence as CanBeMoved, but using the rename flags: DomainDisallowRename,
                // and ConfigAllowRename inside the configuration partition.
                if (!ObjectInfo.Bound)
                    throw new UnboundObjectExceptionBuilder(ObjectInfo.Path).CreateException();

                NonPipelinedObject.EnsureObjectIsNotFastBound();

                if (WellKnownContainerManager.GetWellKnownContainer(ObjectInfo.ObjectGuid) != null)
                    return false;

                var systemFlags = NtdsSystemFlags.None;
                try
                {
                    systemFlags = (NtdsSystemFlags)NonPipelinedObject.Get("systemFlags");
                }
                catch (COMException e)
                {
                    if (e.ErrorCode != unchecked((int)0x8000500D)) // E_ADS_PROPERTY_NOT_FOUND
                        throw;
                }
                if ((systemFlags & NtdsSystemFlags.DomainDisallowRename) != 0)
                    return false;
                if (IsObjectInConfigurationPartition() && (systemFlags & NtdsSystemFlags.ConfigAllowRename) == 0)
                    return false;

                return AllowedOperationsInfoProvider.Instance.CanObjectBeRenamed(this, ObjectInfo.ClientContext.AccessToken.UserSid);
            }
        }
        /// <summary>
        /// Requires a bound object that is not fast-bound, then returns whatever the provider
        /// computes for the token user's SID.
        /// </summary>
        public object ObjectTypesAllowedToCreate
        {
            get
            {
                if (!ObjectInfo.Bound)
                    throw new UnboundObjectExceptionBuilder(ObjectInfo.Path).CreateException();

                NonPipelinedObject.EnsureObjectIsNotFastBound();

                return AllowedOperationsInfoProvider.Instance.GetObjectTypesAllowedToBeCreated(this, ObjectInfo.ClientContext.AccessToken.UserSid);
            }
        }
        public object PropertiesAllowedToModify
        {
            get
            {
                // Same preconditions as the other permission queries; the provider decides which
                // properties the token user may change.
                if (!ObjectInfo.Bound)
                    throw new UnboundObjectExceptionBuilder(ObjectInfo.Path).CreateException();

                NonPipelinedObject.EnsureObjectIsNotFastBound();

                return AllowedOperationsInfoProvider.Instance.GetPropertiesAllowedToBeModified(this, ObjectInfo.ClientContext.AccessToken.UserSid);
            }
        }
        public object GrantedExtendedRights
        {
            get
            {
                if (!ObjectInfo.Bound)
                    throw new UnboundObjectExceptionBuilder(ObjectInfo.Path).CreateException();

                NonPipelinedObject.EnsureObjectIsNotFastBound();

                // The provider returns GUIDs, and they are converted to strings for callers.
                Guid[] grantedExtendedRights = AllowedOperationsInfoProvider.Instance.GetGrantedExtendedRights(this, ObjectInfo.ClientContext.AccessToken.UserSid);
				string[] result = new string[grantedExtendedRights.Length];
				int i = 0;
				foreach (var item in grantedExtendedRights)
				{
					// The "B" format gives braced, hyphenated GUID strings. The result array keeps
					// the provider's order, and i tracks the matching slot.
					result[i] = item.ToString("B");
					i++;
				}
                return result;
            }
        }
        public object ObjectTypesAllowedToRestore
        {
            get
            {
                // Same preconditions as the other permission queries; the provider computes the
                // restorable object types for the token user.
                if (!ObjectInfo.Bound)
                    throw new UnboundObjectExceptionBuilder(ObjectInfo.Path).CreateException();

                NonPipelinedObject.EnsureObjectIsNotFastBound();

                return AllowedOperationsInfoProvider.Instance.GetObjectTypesAllowedToBeRestored(this, ObjectInfo.ClientContext.AccessToken.UserSid);
            }
        }
        /// <summary>
        /// Like CanBeMoved but with no configuration-partition check. A well-known container or a
        /// set DisallowDelete flag gives false before the provider is asked, and deleteAsSubtree is
        /// passed to the provider.
        /// </summary>
        public bool CanBeDeleted(bool deleteAsSubtree)
        {
            if (!ObjectInfo.Bound)
                throw new UnboundObjectExceptionBuilder(ObjectInfo.Path).CreateException();

            NonPipelinedObject.EnsureObjectIsNotFastBound();

            if (WellKnownContainerManager.GetWellKnownContainer(ObjectInfo.ObjectGuid) != null)
                return false;

            var systemFlags = NtdsSystemFlags.None;
            try
            {
                systemFlags = (NtdsSystemFlags)NonPipelinedObject.Get("systemFlags");
            }
            catch (COMException e)
            {
                if (e.ErrorCode != unchecked((int)0x8000500D)) // E_ADS_PROPERTY_NOT_FOUND
                    throw;
            }
            if ((systemFlags & NtdsSystemFlags.DisallowDelete) != 0)
                return false;

            return AllowedOperationsInfoProvider.Instance.CanObjectBeDeleted(this, ObjectInfo.ClientContext.AccessToken.UserSid, deleteAsSubtree);
        }

        public IAdmOperationInfo GetLastOperationInfo()
        {
            // After a failed operation this still returns that operation's info when it produced
            // any. Only when nothing has been recorded does it throw.
            if (lastOperationInfo != null)
                return lastOperationInfo;

            throw new InvalidOperationException();
        }
        public Guid[] GetGroupMembershipToCopy(IAdmTop destinationArg)
        {
            ArgumentNullException.ThrowIfNull(destinationArg, "destinationArg");

            // The destination must also implement IAdmObject, or the cast throws
            // InvalidCastException.
            return CopyObjectHelper.GetGroupMembershipToCopy(this, (IAdmObject)destinationArg);
        }

		#region IDirectorySearch Members

        public void SetSearchPreference(IntPtr searchPreference, int numPreferences)
        {
            // All search members use the same lazily created searcher, so a handle returned by
            // ExecuteSearch is valid only with the other calls on this object.
            Searcher.SetSearchPreference(searchPreference, numPreferences);
        }
        public void ExecuteSearch(string searchFilter, string[] attributeNames, int numberAttributes, out IntPtr searchHandle)
        {
            Searcher.ExecuteSearch(searchFilter, attributeNames, numberAttributes, out searchHandle);
        }
        public void AbandonSearch(IntPtr searchHandle)
        {
            Searcher.AbandonSearch(searchHandle);
        }
        public int GetFirstRow(IntPtr searchHandle)
        {
            return Searcher.GetFirstRow(searchHandle);
        }
        public int GetNextRow(IntPtr searchHandle)
        {
            return Searcher.GetNextRow(searchHandle);
        }
        public int GetPreviousRow(IntPtr searchHandle)
        {
            return Searcher.GetPreviousRow(searchHandle);
        }
        public int GetNextColumnName(IntPtr searchHandle, out string columnName)
        {
            return Searcher.GetNextColumnName(searchHandle, out columnName);
        }
        public void GetColumn(IntPtr searchHandle, string columnName, IntPtr searchColumn)
        {
            Searcher.GetColumn(searchHandle, columnName, searchColumn);
        }
        public void FreeColumn(IntPtr searchColumn)
        {
            Searcher.FreeColumn(searchColumn);
        }
        public void CloseSearchHandle(IntPtr searchHandle)
        {
            Searcher.CloseSearchHandle(searchHandle);
        }

		#endregion

		#region IAdmDirectorySearch Members

        /// <summary>
        /// Implemented explicitly because the class already has a public ExecuteSearch with
        /// different parameters and return type.
        /// </summary>
        long IAdmDirectorySearch.ExecuteSearch(IAdmCriteria criteria, string[] propertiesToLoad)
        {
            // Returns the handle that GetNextPage later takes to read the results page by page.
            return Searcher.ExecuteSearch(criteria, propertiesToLoad);
        }
        public int GetNextPage(long searchHandleArg, out IAdmSearchResult[] searchResultArgs)
        {
            return Searcher.GetNextPage(searchHandleArg, out searchResultArgs);
        }
        
		#endregion

		#region IAdmDirectorySearcher Members

        /// <summary>
        /// Reading or setting any of these properties creates the searcher if needed, and settings
        /// made through them persist for later searches on this object.
        /// </summary>
        public bool Asynchronous { get { return Searcher.Asynchronous; } set { Searcher.Asynchronous = value; } }

        public string AttributeScopeQuery { get { return Searcher.AttributeScopeQuery; } set{ Searcher.AttributeScopeQuery = value; } }

        public bool CacheResults { get { return Searcher.CacheResults; } set { Searcher.CacheResults = value; } }

        public TimeSpan ClientTimeout{ get { return Searcher.ClientTimeout; } set { Searcher.ClientTimeout = value; } }

        public Criteria Criteria { get { return Searcher.Criteria; } set { Searcher.Criteria = value; } }

        public ADS_DEREFENUM DerefAlias { get { return Searcher.DerefAlias; } set { Searcher.DerefAlias = value; } }

        public AdmDirectorySynchronization DirectorySynchronization { get { return Searcher.DirectorySynchronization; } set { Searcher.DirectorySynchronization = value; } }

        public AdmExtendedDN ExtendedDN { get { return Searcher.ExtendedDN; } set { Searcher.ExtendedDN = value; } }

        public string SearchFilter { get { return Searcher.SearchFilter; } set { Searcher.SearchFilter = value; } }

        public int PageSize { get { return Searcher.PageSize; } set { Searcher.PageSize = value; } }

        public AdmSearchPagingInfo PagingInfo { get { return Searcher.PagingInfo; } set { Searcher.PagingInfo = value; } }

        public bool PropertyNamesOnly { get { return Searcher.PropertyNamesOnly; }  set{ Searcher.PropertyNamesOnly = value; } }

        public ADS_CHASE_REFERRALS_ENUM ReferralChasing { get { return Searcher.ReferralChasing; } set { Searcher.ReferralChasing = value; } }

        public ADS_SCOPEENUM SearchScope { get { return Searcher.SearchScope; } set { Searcher.SearchScope = value; } }
        
        public ADS_SECURITY_INFO_ENUM SecurityMasks { get { return Searcher.SecurityMasks; } set { Searcher.SecurityMasks = value; } }
        
        public TimeSpan ServerTimeLimit { get { return Searcher.ServerTimeLimit; } set { Searcher.ServerTimeLimit = value; } }

        public int SizeLimit { get { return Searcher.SizeLimit; } set { Searcher.SizeLimit = value; } }

        public AdmSortOption Sort { get { return Searcher.Sort; } set { Searcher.Sort = value; } }

        public bool Tombstone { get { return Searcher.Tombstone; } set { Searcher.Tombstone = value; } }

        public AdmDirectoryVirtualListView VirtualListView { get { return Searcher.VirtualListView; } set { Searcher.VirtualListView = value; } }

        public bool VirtualRoot { get { return Searcher.VirtualRoot; } set { Searcher.VirtualRoot = value; } }

        /// <summary>
        /// Returns the searcher's current list of properties to load.
        /// </summary>
        public string[] GetPropertiesToLoad()
        {
            return Searcher.GetPropertiesToLoad();
        }

        public void SetPropertiesToLoad(string[] value)
        {
            Searcher.SetPropertiesToLoad(value);
        }

        public void ResetSearchParameters()
        {
            Searcher.ResetSearchParameters();
        }

        /// <summary>
        /// Runs the search with the settings accumulated on the shared searcher.
        /// </summary>
        public IAdmSearchResultIterator ExecuteSearch()
        {
            return Searcher.ExecuteSearch();
        }

        public IAdmListItems ExecuteSearch2(int remainingItemsThresholdArg)
        {
            // The threshold is passed through unchanged to the searcher.
            return Searcher.ExecuteSearch2(remainingItemsThresholdArg);
        }

        public void AddTo(AdmDirectorySearchAggregator aggregator)
        {
            // Hands the searcher to the aggregator, so its configured search can be combined with
            // others.
            Searcher.AddTo(aggregator);
        }

		#endregion

        public void RunScript(ADM_SCRIPTTYPE_ENUM type, string scriptText, string scriptDescription, string principal, string password, Guid commandId, IAdmAction contextAction)
        {
            // ExecuteOperation is passed false, but RunScriptOperation resolves value references
            // in its own CreateCommand whatever that flag says.
            var operation = new RunScriptOperation(this, type, scriptText, scriptDescription, principal, password, contextAction);
            ExecuteOperation(operation, false);
        }

        public void SetReason(OperationReasonInfo value)
        {
            // Stored for later use through NextOperationReason and not consumed here.
            this.nextOperationReason = value;
        }

        public IPropertyValueRetriever GetRetriever()
        {
            // A new retriever is created on each call.
            return AdmObjectPipelinedPropertyValueRetriever.Create(this);
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// Gets the non-pipelined object, i.e. a representation of the directory object without magically incorporated command pipeline.
        /// </summary>
        protected internal AdmObject NonPipelinedObject { get { return nonPipelinedObject; } }
        /// <summary>
        /// Exposed publicly so that callers and the nested operations can read and fill the
        /// pipelined list directly.
        /// </summary>
        public AdmPropertyList PropertyList { get { return propertyList; } }
        internal OperationReasonInfo NextOperationReason { get { return this.nextOperationReason; } }

        #endregion

        private AdmDirectorySearchPipelined Searcher
        {
            // The searcher is built once, on first access. Its base path is the object's path, DN
            // recovery goes through the wrapped object, and it uses the object's client context.
            get
            {
                if (searcher == null)
                {
                    var parameters = new SearchParameters
                    { 
                        BaseObjectPath = ObjectInfo.Path,
                        DNRecover = new AdmObjectDNRecover(NonPipelinedObject)
                    };
                    searcher = new AdmDirectorySearchPipelined(parameters, ObjectInfo.ClientContext);
                }
                return searcher;
            }
        }

		public override string ToString()
		{
			// Delegates to the wrapped object, so both objects have the same text form.
			return NonPipelinedObject.ToString();
		}

		#region Helpers

		#region GetPropertiesOperation Nested type

        /// <summary>
        /// Reads properties through a pipeline command and merges the result into the pipelined
        /// property list. CreateCommand records whether all properties or only named ones were
        /// requested, and ProcessResult reports that to RefreshProperties subscribers.
        /// </summary>
        private class GetPropertiesOperation : PipelinedObjectOperation
        {
            private readonly object propertiesToLoadObj;
            /// <summary>
            /// Becomes true when no list is given or the list contains "*". In both cases both
            /// property lists have been purged.
            /// </summary>
            private bool allUserPropertiesAreRequested;
            /// <summary>
            /// Stays null when no list is given. When a list is given it holds the normalized names
            /// of the entries that are not "*".
            /// </summary>
            private IList<string> explicitlyRequestedProperties;
            private GetPropertiesAction action;

            public GetPropertiesOperation(AdmObjectPipelined parentObject, object propertiesToLoadObj)
                : base(parentObject)
            {
                this.propertiesToLoadObj = propertiesToLoadObj;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                // Once CreateCommand has built the action, the name is taken from a command built
                // from it. Before that, a generic template with the object name is used.
                if (action != null)
                {
                    ICommand cmd = action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
                    return BuildOperationName(cmd);
                }

                return String.Format(CultureInfo.CurrentCulture, ActionNameTemplates.GetPropertiesPresentGeneralCapitalized,
                                     ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                // The argument is converted to a string array, and null stays null, which means
                // all properties.
                string[] propertiesToLoad = AdsiConvert.ToArray<string>(propertiesToLoadObj);

                action = new GetPropertiesAction(ParentObject.ObjectInfo.ClientContext, false);
                action.RequestedProperties = propertiesToLoad;

                // Example: ["cn", "*"] first resets "cn" in both lists, then "*" purges both lists
                // and sets the flag, leaving explicitlyRequestedProperties as ["cn"]. Resetting
                // named entries means a value that is missing from the result does not linger from
                // an earlier read.
                if (propertiesToLoad != null)
                {
                    explicitlyRequestedProperties = new List<string>(propertiesToLoad.Length);
                    foreach (string obj in propertiesToLoad)
                    {
                        // Names are compared only after GetAttributeDescription has processed
                        // them, and the processed form is what gets reset and recorded.
                        string prop = AdsiHelper.GetAttributeDescription(obj);
                        if (StringComparer.OrdinalIgnoreCase.Equals(prop, "*"))
                        {
                            ParentObject.PropertyList.PurgePropertyList();
                            ParentObject.NonPipelinedObject.PropertyList.PurgePropertyList();
                            allUserPropertiesAreRequested = true;
                        }
                        else
                        {
                            explicitlyRequestedProperties.Add(prop);

                            if (ParentObject.NonPipelinedObject.PropertyList.ContainsEntry(prop))
                                ParentObject.NonPipelinedObject.PropertyList.ResetPropertyItem(prop);

                            if (ParentObject.PropertyList.ContainsEntry(prop))
                                ParentObject.PropertyList.ResetPropertyItem(prop);
                        }
                    }
                }
                else
                {
                    ParentObject.PropertyList.PurgePropertyList();
                    ParentObject.NonPipelinedObject.PropertyList.PurgePropertyList();
                    allUserPropertiesAreRequested = true;
                }
                
                // The object must not be fast-bound before a command can be built against it.
                ParentObject.NonPipelinedObject.EnsureObjectIsNotFastBound();
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }

            protected override void ProcessResult(ICommand command)
            {
                if (command == null)
                    throw new ArgumentNullException("command");
                // The base class processes the command first, and then the returned entries are
                // merged into the pipelined list.
                base.ProcessResult(command);
                var list = (IAdmPropertyList)command.Result;
                for (int i = 0; i < list.PropertyCount; ++i)
                    ParentObject.PropertyList.SetEntryWithoutCloning((IADsPropertyEntry)list.Item(i));

                // Subscribers get the all-properties flag and the explicit names. When no list was
                // given, an empty array is passed instead of null.
                ParentObject.OnRefreshProperties(new RefreshPropertiesEventArgs(allUserPropertiesAreRequested, explicitlyRequestedProperties ?? Array.Empty<string>()));
            }
        }

		#endregion

        #region ComparePropertyOperation Nested type

        /// <summary>
        /// Runs an attribute comparison through the pipeline and keeps the boolean outcome for
        /// Compare to return.
        /// </summary>
        private class ComparePropertyOperation : PipelinedObjectOperation
        {
            private readonly string propertyName;
            private readonly object value;
            private bool result;

            public ComparePropertyOperation(AdmObjectPipelined parentObject, string propertyName, object value)
                : base(parentObject)
            {
                this.propertyName = propertyName;
                this.value = value;
            }

            public bool Result { get { return result; } }

            protected override string BuildOperationNameWithoutCommand()
            {
                // The class name only refines the display name. A COM error while reading it
                // leaves it null instead of failing the naming.
                string className = null;
                try
                {
                    className = ParentObject.NonPipelinedObject.Class;
                }
                catch (COMException)
                { }

                string propertyDisplayName = PropertyNameHelper.GetDisplayName(propertyName, className, ServiceContext.Instance, null);

                return String.Format(CultureInfo.CurrentCulture, ActionNameTemplates.CompareAttributePresentSpecificCapitalized,
                                     FormattedMessageUtils.EnclosePropertyName(propertyDisplayName, false), ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new ComparePropertyAction(ParentObject.ObjectInfo.ClientContext, false);
                action.RequestedProperties = new[] { propertyName };
                action.Value = value;
                // The ADSI type is derived from the value's runtime type, so the same value always
                // maps to the same comparison type.
                action.AdsType = AdsType.GetAdsType(value).Type;

                // Like the read operation, this requires an object that is not fast-bound before
                // the command is built.
                ParentObject.NonPipelinedObject.EnsureObjectIsNotFastBound();
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }

            protected override void ProcessResult(ICommand command)
            {
                if (command == null)
                    throw new ArgumentNullException("command");
                // The command result is unboxed as a bool, so a result of any other type throws
                // InvalidCastException.
                result = (bool)command.Result;
            }
        }

        #endregion

        #region DeleteObjectOperation Nested type

        /// <summary>
        /// Deletes the object as a leaf or as a subtree, depending on the flag fixed at
        /// construction.
        /// </summary>
        private class DeleteObjectOperation : PipelinedObjectOperation
        {
            private readonly bool deleteSubtree;
            private DeleteObjectAction action;

            public DeleteObjectOperation(AdmObjectPipelined parentObject, bool deleteSubtree)
                : base(parentObject)
            {
                this.deleteSubtree = deleteSubtree;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                // Uses the action stored by CreateCommand, so CreateCommand must have run before
                // the name is built.
                ICommand cmd = action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
                return BuildOperationName(cmd);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                // The action is kept in a field so that the operation name can later be built from
                // the same settings.
                action = new DeleteObjectAction(ParentObject.ObjectInfo.ClientContext, false);
                action.DeleteSubtree = deleteSubtree;

                ParentObject.NonPipelinedObject.EnsureObjectIsNotFastBound();
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }

        }

        #endregion

        #region RunScriptOperation Nested type

        /// <exclude/>
        private sealed class RunScriptOperation : PipelinedObjectOperation
        {
            /// <summary>
            /// Script settings captured at construction. principal and password are used only when
            /// a principal is given, and contextAction is attached only when it is non-null.
            /// </summary>
            private readonly ADM_SCRIPTTYPE_ENUM type;
            private readonly string scriptText;
            private readonly string scriptDescription;
            private readonly string principal;
            private readonly string password;
            private readonly IAdmAction contextAction;

            public RunScriptOperation(AdmObjectPipelined parentObject, ADM_SCRIPTTYPE_ENUM type, string scriptText, string scriptDescription, string principal, string password, IAdmAction contextAction)
                : base(parentObject)
            {
                this.type = type;
                this.scriptText = scriptText;
                this.scriptDescription = scriptDescription;
                this.principal = principal;
                this.password = password;
                this.contextAction = contextAction;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                // The name is built from an action that has only the script, description and type,
                // without run-as credentials or a context action.
                var action = new RunScriptAction();
                action.Script = scriptText;
                action.ScriptDescription = scriptDescription;
                action.ScriptType = type;

                ICommand cmd = action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
                return BuildOperationName(cmd);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new RunScriptAction(ParentObject.ObjectInfo.ClientContext, false);
                action.Script = scriptText;
                action.ScriptDescription = scriptDescription;
                action.ScriptType = type;

                // Run-as is set only for a non-empty principal, and the password is passed with it
                // unchanged.
                if (!string.IsNullOrEmpty(principal))
                    action.RunAs(principal, password);

                if (contextAction != null)
                    action.ContextAction = contextAction;

                string[] warningMessages;
                // Value references in the script are always resolved against the wrapped object,
                // whatever the resolveValueRefs argument says.
                action.ResolveValueReferences(ParentObject.NonPipelinedObject, out warningMessages);

                var cmd = action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
                // Each warning from resolution becomes a warning entry in the command's execution
                // log, so it is not lost. With no warnings, nothing is added.
                if (warningMessages != null && warningMessages.Length > 0)
                {
                    foreach (var warningMessage in warningMessages)
                    {
                        cmd.ExecutionLog.Add(new AdmExecutionLogEntry(
                            1, MessageType.Warning,
                            warningMessage, null));
                    }
                }
                return cmd;
            }

        }

        #endregion

        #region CustomCommandOperation Nested type

        /// <exclude/>
        private sealed class CustomCommandOperation : PipelinedObjectOperation
        {
            /// <summary>
            /// Only the command id is kept, not the bound command object. The id and arguments are
            /// copied into a new action whenever a command is built.
            /// </summary>
            private readonly string customCommandId;
            private readonly IAdmCustomCommandArguments args;

            public CustomCommandOperation(AdmObjectPipelined parentObject, IAdmCustomCommand customCommand, IAdmCustomCommandArguments args)
                : base(parentObject)
            {
                if (customCommand == null)
                    throw new ArgumentNullException("customCommand");

                this.customCommandId = customCommand.CommandID;
                this.args = args;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                // The name comes from a full command built with resolveValueRefs false, so
                // building the name creates a second command.
                return BuildOperationName(CreateCommand(false));
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                // resolveValueRefs is not read here; the action is built from the id and arguments
                // alone.
                var action = new CustomCommandAction(ParentObject.ObjectInfo.ClientContext, false);
                action.CustomCommandId = customCommandId;
                action.Arguments = args;

                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }

        }

        #endregion

        #region ScheduledTaskOperation Nested type

        /// <exclude/>
        private sealed class ScheduledTaskOperation : PipelinedObjectOperation
        {
            /// <summary>
            /// The sender is stored so that it can reach ToCommand. This is the only operation in
            /// the file that does not always use CommandSender.Client.
            /// </summary>
            private readonly string scheduledTaskId;
            private readonly CommandSender sender;

            public ScheduledTaskOperation(AdmObjectPipelined parentObject, IAdmScheduledTask scheduledTask, CommandSender sender)
                : base(parentObject)
            {
                if (scheduledTask == null)
                    throw new ArgumentNullException("scheduledTask");

                this.scheduledTaskId = scheduledTask.TaskID;
                this.sender = sender;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                // As with custom commands, the name is taken from a freshly built command.
                return BuildOperationName(CreateCommand(false));
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new ScheduledTaskAction(ParentObject.ObjectInfo.ClientContext, false);
                action.ScheduledTaskId = scheduledTaskId;

                // The caller's sender is used here, so a scheduled run and a client call produce
                // differently attributed commands.
                return action.ToCommand(ParentObject.NonPipelinedObject, sender, ParentObject.ObjectInfo.ClientContext);
            }

        }

        #endregion

        /// <summary>
        /// Sends a mail notification through the pipeline. The name-building action and the
        /// executed action are both filled by InitAction, so they describe the same message.
        /// </summary>
        private sealed class SendMailOperation : PipelinedObjectOperation
        {
            private readonly string subject;
            private readonly string body;
            private readonly bool htmlFormat;
            private readonly string[] recipientAddresses;

            public SendMailOperation(AdmObjectPipelined parentObject, string subject, string body, bool htmlFormat, string[] recipientAddresses)
                : base(parentObject)
            {
                this.subject = subject;
                this.body = body;
                this.htmlFormat = htmlFormat;
                this.recipientAddresses = recipientAddresses;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                // A parameterless action is enough for building the name; the executed action gets
                // the client context.
                var action = new SendMailNotificationAction();
                InitAction(action);

                ICommand cmd = action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
                return BuildOperationName(cmd);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new SendMailNotificationAction(ParentObject.ObjectInfo.ClientContext, false);
                InitAction(action);

                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }

            private void InitAction(SendMailNotificationAction action)
            {
                // Recipients are joined with semicolons. For example, ["a", "b"] gives "a;b", and
                // a null array gives an empty string.
                action.RecipientAddresses = string.Join(";", recipientAddresses ?? Array.Empty<string>());
                action.Subject = subject;
                action.Text = body;
                action.FormatAsHtml = htmlFormat;
            }
            
        }

        #region SendSmsOperation Nested type

        /// <exclude/>
		private sealed class SendSmsOperation : PipelinedObjectOperation
        {
            /// <summary>
            /// mobileNumbers is kept as the single string that callers passed. response is filled
            /// only by ProcessResult.
            /// </summary>
            private readonly string mobileNumbers;
            private readonly string smsText;
            private readonly bool async;
            private string response;

            public SendSmsOperation(AdmObjectPipelined parentObject, string mobileNumbers, string smsText, bool async)
                : base(parentObject)
            {
                this.mobileNumbers = mobileNumbers;
                this.smsText = smsText;
                this.async = async;
            }

            public string Response { get { return response; } }

            protected override string BuildOperationNameWithoutCommand()
            {
                // The name is built from an action with the same numbers, text and async flag as
                // the executed one, but without value-reference resolution.
                var action = new SendSmsAction();
                InitAction(action);

                ICommand cmd = action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
                return BuildOperationName(cmd);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new SendSmsAction(ParentObject.ObjectInfo.ClientContext, false);
                InitAction(action);

                string[] warningMessages;
                // Value references in the SMS settings are always resolved, and any resulting
                // warnings are copied into the execution log below.
                action.ResolveValueReferences(ParentObject.NonPipelinedObject, out warningMessages);

                var cmd = action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
                if (warningMessages != null && warningMessages.Length > 0)
                {
                    foreach (var warningMessage in warningMessages)
                    {
                        cmd.ExecutionLog.Add(new AdmExecutionLogEntry(
                            1, MessageType.Warning, 
                            warningMessage, null));
                    }
                }
                return cmd;
            }

            protected override void ProcessResult(ICommand command)
            {
                if (command == null)
                    throw new ArgumentNullException("command");

                base.ProcessResult(command);

                // The cast keeps a null result as null. SendSmsEx turns that into an empty string.
                response = (string) command.Result;
            }

            private void InitAction(SendSmsAction action)
            {
                // The same field values go to both actions, so the displayed name matches what is
                // sent.
                action.MobileNumbers = mobileNumbers;
                action.SmsText = smsText;
                action.SendAsync = async;
            }
            
        }

        #endregion

		#region ValueEqualityComparer Nested type

        /// <summary>
        /// Equality comparer used by IsEntryEssential. With a mask, two integer values are compared
        /// only on the masked bits; for all other values the type's own comparer decides.
        /// </summary>
        private class ValueEqualityComparer : EqualityComparer<object>
        {
            private readonly IEqualityComparer innerComparer;
            private int? mask;

            public ValueEqualityComparer(IEqualityComparer innerComparer, int? mask)
            {
                this.innerComparer = innerComparer;
                this.mask = mask;
            }

            public override bool Equals(object x, object y)
            {
                // Two nulls are equal, and null is never equal to a non-null value.
                if (x == null)
                    return y == null;

                if (y == null)
                    return false;

                // Example: with mask 2, the values 3 and 6 both reduce to 2 and count as equal,
                // while 1 and 2 reduce to 0 and 2 and differ.
                if (mask != null && x is int)
                {
                    var ix = (int)x;
                    if (y is int)
                    {
                        var iy = (int)y;
                        return innerComparer.Equals(mask.Value & ix, mask.Value & iy);
                    }
                }

                // An int compared with a non-int, or any comparison without a mask, goes to the
                // inner comparer unchanged.
                return innerComparer.Equals(x, y);
            }

            public override int GetHashCode(object obj)
            {
                if (obj == null)
                    throw new ArgumentNullException("obj");

                // Integers are masked here exactly as in Equals, so values that compare equal also
                // hash alike. Null throws.
                if (mask != null && obj is int)
                {
                    var iobj = (int)obj;
                    return innerComparer.GetHashCode(mask.Value & iobj);
                }

                return innerComparer.GetHashCode(obj);

            }
        }

        #endregion

        protected void ExecuteOperation(PipelinedObjectOperation operation, bool resolveValueRefs)
        {
            if (operation == null)
                throw new ArgumentNullException("operation");

            // Cleared first, so an earlier operation's info does not survive into this one.
            lastOperationInfo = null;
            try
            {
                // Each operation receives the caller's resolveValueRefs flag, but some operations
                // in this file ignore it.
                operation.Execute(resolveValueRefs);
            }
            finally
            {
                // Recorded in finally, so the info of a failed operation is still available
                // through GetLastOperationInfo.
                lastOperationInfo = operation.OperationInfo;
            }
        }

        protected virtual void OnRefreshProperties(RefreshPropertiesEventArgs args)
        {
            // Raised only when there are subscribers. Virtual so that derived classes can
            // intercept the notification.
            if(this.RefreshProperties != null)
            {
                this.RefreshProperties(this, args);
            }
        }

        protected void SetLastOperationInfo(AdmOperationInfo value)
        {
            // Lets derived classes record operation info that did not come from ExecuteOperation.
            lastOperationInfo = value;
        }

        /// <summary>
        /// Decides whether a pending property entry would change the value held in the directory.
        /// The mask, when given, limits integer comparisons to selected bits.
        /// </summary>
        internal virtual bool IsEntryEssential(AdsPropertyEntry entry, AdsPropertyEntry entryFromDirectory, int? mask)
        {
            if (entry == null)
                throw new ArgumentNullException("entry");

            // The entries named in the checks that follow are always treated as essential,
            // whatever values they hold.
            if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, "ntSecurityDescriptor"))
                return true;

            if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, "adm-ManagerCanUpdateMembershipViaNativeTools"))
                return true;

            if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, "pwdLastSet"))
                return true;

            if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, "unicodePwd"))
                return true;

            if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, "adm-ApprovalState"))
                return true;

            if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, "uSNChanged") ||
                StringComparer.OrdinalIgnoreCase.Equals(entry.Name, "whenChanged"))
                return true;

            // boundary conditions
            if (entryFromDirectory == null || entryFromDirectory.Values == null || ((object[])entryFromDirectory.Values).Length == 0)
            {
                // When the directory holds no values, clearing or deleting changes nothing and is
                // not essential, while any other operation adds values and is essential.
                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ||
                    entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
                    return false;

                return true;
            }

            // Clearing a property that has values always changes it.
            if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                return true;

            // otherwise we should compare values, there are two main modes there:
            // inclusion and exclusion of values specified in the property list
            object[] entryValues = entry.ExtractRawValues<object>(false);
            // Both sides are taken as raw object arrays, so the comparison works on values, not on
            // the entries.
            object[] entryFromDirectoryValues = entryFromDirectory.ExtractRawValues<object>(false);

            AdsType adsType;
            // For an update, a case-ignore string property is compared case-sensitively, so a
            // case-only change counts as a change. Append and delete keep the directory type's own
            // comparer.
            if (entryFromDirectory.ADsType == ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING
                && entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                adsType = AdsType.GetAdsType(ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING);
            else
                adsType = AdsType.GetAdsType(entryFromDirectory.ADsType);

            // matching
            var equalityComparer = new ValueEqualityComparer(adsType.EqualityComparer, mask);
            // Append is essential when at least one new value is missing from the directory. For
            // example, appending "b" to {"a", "b"} is not essential, but appending "b" and "c" is.
            if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
            {
                foreach (object entryValue in entryValues)
                {
                    var match = false;
                    foreach (object entryFromDirectoryValue in entryFromDirectoryValues)
                    {
                        if (equalityComparer.Equals(entryValue, entryFromDirectoryValue))
                        {
                            match = true;
                            break;
                        }
                    }

                    if (!match)
                        return true;
                }
                return false;
            }

            if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
            {
                // Delete is essential as soon as one value to remove is present in the directory,
                // and not essential when none is.
                foreach (object entryValue in entryValues)
                {
                    foreach (object entryFromDirectoryValue in entryFromDirectoryValues)
                    {
                        if (equalityComparer.Equals(entryValue, entryFromDirectoryValue))
                            return true;
                    }
                }
                return false;
            }

            if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
            {
                // Update is essential unless the element comparer finds the new and existing value
                // arrays equivalent.
                var collectionComparer = new CollectionEqualityComparer<object>(equalityComparer);
                if (collectionComparer.AreEquivalent(entryValues, entryFromDirectoryValues))
                    return false;
                return true;
            }

            // the rest is unknown, treat it as not essential
            return false;
        }

        private bool IsObjectInConfigurationPartition()
        {
            // Reads the configuration naming context from RootDSE on the object's own server,
            // loading only that attribute. When it cannot be read, the object is treated as
            // outside the partition.
            string configurationNamingContext = AdsiHelper.GetAttributeValue<string>(
                                                          AdmObjectBinder.BindToObject(new AdsPath(ObjectInfo.Path.Server, "RootDSE"),
                                                                                       null, false, "configurationNamingContext"),
                                                          "configurationNamingContext", null, false);
            if (configurationNamingContext == null)
                return false;

            // determining of the configuration partition by the path won't work surely
            // because containers in the configuration partition can be moved to another zone
            DN configurationNamingContextDN = new DN(configurationNamingContext);
            
            // Walks from the object's DN up through its parents until no RDNs remain. For example,
            // CN=X,CN=Sites,CN=Configuration,DC=example,DC=com matches at the CN=Configuration
            // level when that is the naming context.
            for (DN objectDN = GetObjectDN(); objectDN.Rdns.Count > 0; objectDN = objectDN.Parent)
            {
                if (configurationNamingContextDN.Equals(objectDN))
                    return true;
            }

            return false;
        }

        private DN GetObjectDN()
        {
            // A DN-style path supplies the DN directly; any other path form makes the code read
            // the dn property from the wrapped object.
            if (ObjectInfo.Path.PathType == AdsPathType.DN)
                return new DN(ObjectInfo.Path.DN);

            return new DN((string)NonPipelinedObject.Get("dn"));
        }

        private void ProcessDeleteObjectCommand(bool deleteSubtree)
        {
            // Shared by every branch of DeleteObject, so each attempt, including the retry,
            // replaces the last operation info.
            var operation = new DeleteObjectOperation(this, deleteSubtree);
            ExecuteOperation(operation, false);
        }
        private bool IsLeaf()
        {
            // A cached objectClass that contains "leaf" answers the question without a directory
            // search.
            if (PropertyList.ContainsEntry("objectClass"))
            {
                foreach (var objectClass in PropertyList.GetEntryWithoutCloning("objectClass").ExtractRawValues<string>(false))
                    if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "leaf"))
                        return true;
            }

            // Otherwise it looks one level down for a single child, loading no properties and not
            // chasing referrals. The object counts as a leaf when no child is found.
            var searcher = new DirectorySearcherBuilder()
                .BaseObjectPath(ObjectInfo.Path)
                .Scope(unmanaged.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                .SizeLimit(1)
                .DoNotLoadProperties()
                .ReferralChasing(unmanaged.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER)
                .Build();
            try
            {
                using (var e = searcher.GetEnumerator())
                {
                    return !e.MoveNext();
                }
            }
            catch (COMException) //disallow referral chasing
            { return false; }
        }

        #endregion
    }
}
