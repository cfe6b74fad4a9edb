/*
 * Represents one directory object through ADSI-style interfaces, keeping its values in a property
 * cache (AdmPropertyList). Reads flow GetInfoEx → ReadProperties: custom property handlers
 * prepare, a base-scope search runs, ParseSearchResultEntry fills the cache, and the handlers then
 * add computed values. Writes flow SetInfoEx → CreateObject or ModifyObject, with handler
 * PrepareWrite and WriteProperties around a directory connector call. Fast-bound objects are
 * resolved by EnsureObjectIsNotFastBound before most directory work. Connector and script log
 * entries surface through ExecutionEventOccur. XML serialization, which Clone reuses, covers only
 * objectClass, object info and options.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.ExtendingObjects;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Scripting;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.BusinessRules;
using Daldalio.Adaxes.BusinessUnits;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.PropertyPatterns;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.ScheduledTasks;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Adsi.Exceptions;


namespace Daldalio.Adaxes.Adsi
{
	#region class AdmObject

	/// <summary>
	/// This class implements an interface for Active Directory objects in Adaxes.
	/// This class corresponds to original IAdmObject interface.
	/// </summary>
	[XmlSchemaProvider("GetSchema")]
	public class AdmObject : IAdmObject, IAdmTop, IADs, IADsObjectOptions, IADsDeleteOps, IAdmSmsOps, IAdmRunScriptOps, IAdmSendMail, IAdmPropertyList, IADsPropertyList, IXmlSerializable, ICloneable, IExecutionEventNotifier, IExecutionEventAcceptor, IAdmDirectorySearcher, IAggregatableDirectorySearcher, IRestoreDirectoryObject, IDirectoryGroupMembershipQueries
	{
		/// <summary>
		/// Attribute and element names shared by ReadXml and WriteXml. Both methods must use the
		/// same names and the same element order, or a serialized or cloned object cannot be read
		/// back.
		/// </summary>
		private const string attrControlCode = "controlCode";
		private const string attrReferrals = "referrals";
		private const string attrPageSize = "pageSize";
		private const string attrSecInfo = "secInfo";
		private const string elementObjectClasses = "objectClasses";
		private const string elementObjectClass = "objectClass";
		private const string elementInfo = "info";
		private const string elementOptions = "options";
		private const string xsdTypeAdsObject = "AdmObject";

		/// <summary>
		/// Written as the version attribute by WriteXml. ReadXml never reads it back, so changing
		/// it has no effect on deserialization here.
		/// </summary>
		private const string currentVersion = "1.0";

		/// <summary>
		/// HRESULTs raised by this class. E_ADS_INVALID_USER_OBJECT is thrown by BoundAs when the
		/// access token yields no user object. E_ADS_BAD_PARAMETER is thrown by SetInfoEx and by
		/// GetOption and SetOption for rejected flags.
		/// </summary>
		private const int E_ADS_INVALID_USER_OBJECT = unchecked((int)0x80005002);
		private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);

		/// <summary>
		/// Event ids passed to Logger.Log. The two SMS ids are used only in asynchronous sending:
		/// one per exception, one per batch of sender-reported errors. The third is used when
		/// setting protection from deletion fails while the object is being created.
		/// </summary>
		private const int LogEventSmsSendError = 1800;
		private const int LogEventSmsSendErrors = 1801;
		private const int LogEventSetProtectedFromDeletionError = 1008;

		/// <summary>
		/// Length of the random-string property value. GenerateRandomString passes it as both the
		/// minimum and the maximum length, so every generated value has exactly this many
		/// characters.
		/// </summary>
		internal const int AdmRandomStringLength = 256;

		/// <summary>
		/// Identity and connection state: path, GUID, bound and deleted flags, and client context.
		/// Rename, restore, recovery and fast-bind resolution replace its Path in place.
		/// </summary>
		private AdmObjectInfo objectInfo;
		/// <summary>
		/// Per-object ADSI options. The constructor or ReadXml replaces them wholesale, and
		/// SetOption changes them one at a time.
		/// </summary>
		private AdsObjectOptions options;

		/// <summary>
		/// Lazily created pipelined wrapper returned by AsPipelined. EnsureObjectIsNotFastBound and
		/// RecoverObject check whether it exists, and RecoverObject also cleans its cache.
		/// </summary>
		private AdmObjectPipelined pipelinedObject;
		/// <summary>
		/// Property cache shared by reads, Put calls, custom handlers and serialization. It is
		/// readonly, so the same instance lives as long as the object and subclasses never replace
		/// it.
		/// </summary>
		private readonly AdmPropertyList propertyList = new AdmPropertyList();
		/// <summary>
		/// Backing field for the Searcher property. It stays null until a searcher member is first
		/// used.
		/// </summary>
		private DirectorySearcher searcher;

		/// <summary>
		/// Type info shared by all plain AdmObject instances. Subclasses return their own through
		/// the virtual ObjectTypeInfo property.
		/// </summary>
		private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmObjectPipelined), typeof(IAdmTop));

		/// <summary>
		/// Static handler set for computed properties, shared by every instance.
		/// GetCustomPropertyHandlers asks it which handlers match the names being read or written.
		/// Subclasses contribute more collections through AddCustomPropertyHandlers.
		/// </summary>
		private static readonly CustomPropertyHandlerCollection customPropertyHandlers = new CustomPropertyHandlerCollection(new CustomPropertyHandler[]
		{
			new NamePropertyHandler(),
			new AdmCurrentDateTimePropertyHandler(),
			new AdmRandomIntegerPropertyHandler(),
			new AdmRandomStringPropertyHandler(),
			new InitiatorPropertiesHandler(),
			new InitiatorManagerPropertiesHandler(),
			new InitiatorSecretaryPropertiesHandler(),
			new InitiatorAssistantPropertiesHandler(),
			new ParentPropertiesHandler(),
			new AdmManagerPropertiesHandler(),
			new AdmSecretaryPropertiesHandler(),
			new AdmAssistantPropertiesHandler(),
			new AdmWebInterfaceUrlPropertyHandler(),
			new MemberOfGuidPropertyHandler("adm-DirectMemberOfGuid", true),
			new MemberOfGuidPropertyHandler("adm-MemberOfGuid", false),
			new AdmAncestorsGuidPropertyHandler(),
			new AdmLogCustomPropertyHandler("adm-ModificationLog", "adm-ModificationLogInfo"),
			new AdmEffectiveRoleAssignmentsPropertyHandler(),
			new AdmEffectiveBusinessRulesPropertyHandler(),
			new AdmEffectivePropertyPatternsPropertyHandler(),
			new AdmMemberOfBusinessUnitsPropertyHandler(),
			new AdmEffectiveScheduledTasksPropertyHandler(),
			new AdmProtectedFromDeletionPropertyHandler(),
			new AdaxesCustomAttributesPropertyHandler(),
			new AdmManagedObjectsGuidHandler(),
			new AdmAssociatedM365TenantPropertyHandler(),
			new AdmAssociatedM365TenantDisplayNamePropertyHandler(),
			new CustomAttributesPropertyHandler(new[]
			{
				"adm-O365ObjectId",
				"adm-O365ExchangeObjectId",
				"adm-O365ExchangeRecipientType",
				"adm-O365ExchangeRecipientTypeDetails",
				"adm-O365LastKnownAssociatedTenantId"
			}),
			new AdmManagedByPropertiesHandler(),
			new AdmManagedByListPropertyHandler()
		});

#region AdmObject constructors

		/// <summary>
		/// Empty constructor. Creates an "empty" AdmObject without filled properties.
		/// </summary>
		public AdmObject()
		{
		}

    /// <summary>
    /// Accepts only DN or GUID paths unless the object is fast-bound, because fast-bound paths are
    /// resolved later by EnsureObjectIsNotFastBound. When a search result is supplied, every
    /// property in it is cached as loaded (ADS_PROPERTY_INIT), since a null filter is passed to
    /// ParseSearchResultEntry.
    /// </summary>
    public AdmObject(AdmObjectInfo objectInfo, AdmSearchResult entry)
    {
      if (objectInfo == null)
        throw new ArgumentNullException(nameof(objectInfo));

      // Example: a fast-bound object skips the check whatever its path type, while an unbound
      // object with another path type is rejected with ArgumentException.
      if (!objectInfo.IsFastBound && objectInfo.Path.PathType != AdsPathType.DN && objectInfo.Path.PathType != AdsPathType.Guid)
      {
        throw new ArgumentException(ExceptionHelper.FormatMessage(
          Adaxes.Resources.AdsiStrings.ErrorIncorrectPathTypeTemplate, new object[] { AdsPathType.DN, AdsPathType.Guid }), nameof(objectInfo));
      }

      ObjectInfo = objectInfo;
      // Default options: no referral chasing, page size 99, and owner, group and DACL security
      // information.
      this.options = new AdsObjectOptions();

      if (entry != null)
      {
        ParseSearchResultEntry(entry, null);
      }
    }

    #endregion AdmObject constructors

    #region IAdmObject Members

    #region Properties

    /// <summary>
    /// These accessors delegate to AdmObjectHelper, which works on this object. ADsPath is
    /// formatted from the current Path on each call, so it reflects renames, restores and fast-bind
    /// resolution.
    /// </summary>
    public string Name => AdmObjectHelper.GetName(this);
    public string Class => AdmObjectHelper.GetClass(this);
    public string GUID => AdmObjectHelper.GetGuid(this);
    public string ADsPath => ObjectInfo.Path.ToString();
    public string Parent => AdmObjectHelper.GetParent(this);
    public string Schema => AdmObjectHelper.GetSchema(this);

    #endregion

    #region Access Methods

    /// <summary>
    /// Get, GetEx, Put and PutEx all pass this object to AdmObjectHelper. The values they work with
    /// live in PropertyList, which GetInfoEx refreshes and SetInfoEx reads from.
    /// </summary>
    public object Get(string nameArg)
		{
			return AdmObjectHelper.Get(this, nameArg);
		}

		public object GetEx(string nameArg)
		{
			return AdmObjectHelper.GetEx(this, nameArg);
    }

		public void Put(string nameArg, object propertyArg)
		{
			AdmObjectHelper.Put(this, nameArg, propertyArg);
		}

		public void PutEx(ADS_PROPERTY_OPERATION_ENUM controlCodeArg, string nameArg, object propertyArg)
		{
			AdmObjectHelper.PutEx(this, controlCodeArg, nameArg, propertyArg);
		}

		#endregion

		#region ADSI Methods
		/// <summary>
		/// Passes null as the property list, so SetInfoEx builds its write context without an
		/// explicit selection of names.
		/// </summary>
		public void SetInfo()
		{
			SetInfoEx(null);
		}

		/// <summary>
		/// Passes null names and a reserved 0. ReadPropertiesContext then decides whether all user
		/// properties are requested.
		/// </summary>
		public void GetInfo()
		{
			GetInfoEx(null, 0);
		}

    /// <summary>
    /// Converts the COM-style argument to names, clears the relevant cache entries, reads, then
    /// raises RefreshProperties. The event arguments are built from the requested names before
    /// ReadProperties runs. Handlers' PrepareRead removes their own names from
    /// ExplicitlyRequestedProperties during that call.
    /// </summary>
    public void GetInfoEx(object propsArg, int reservedArg)
    {
      string[] requestedPropertyNames = AdsiConvert.ToArray<string>(propsArg);

      var context = ReadPropertiesContext.CreateContext(this, requestedPropertyNames);

      RefreshPropertiesEventArgs eventArgs;
      // A full refresh purges the whole cache first, so values from earlier reads cannot survive
      // if the directory no longer returns them.
      if (context.AllUserPropertiesAreRequested)
      {
        PurgePropertyList();
      }
      else
      {
        // A partial refresh resets only requested names that are already cached. Other cached
        // entries, including unrelated pending changes, are left untouched.
        foreach (var pair in context.ExplicitlyRequestedProperties)
        {
          if (AdmPropertyList.IsEntryInCache(this.PropertyList, pair.Key))
          {
            ResetPropertyItem(pair.Key);
          }
        }
      }

      eventArgs = new RefreshPropertiesEventArgs(context.AllUserPropertiesAreRequested, context.ExplicitlyRequestedProperties.Keys);
      ReadProperties(context);
      OnRefreshProperties(eventArgs);
    }

    #endregion //ADSI Methods

    #region Adaxes methods and properties

    /// <summary>
    /// These read computed properties supplied by the handlers in customPropertyHandlers: direct
    /// group GUIDs, all group GUIDs and ancestor GUIDs, each value a GUID as a byte array.
    /// </summary>
    public object DirectMemberOf => this.GetEx("adm-DirectMemberOfGuid");
    public object MemberOf => this.GetEx("adm-MemberOfGuid");
    public object Ancestors => this.GetEx("adm-AncestorsGuid");

    /// <summary>
    /// Returns a freshly bound object for the user in the client context's access token, bound with
    /// the same client context. Without a client context it throws InvalidOperationException. If
    /// the token yields no user, it throws a COM exception with E_ADS_INVALID_USER_OBJECT.
    /// </summary>
    public IAdmTop BoundAs
    {
      get
      {
        if (ObjectInfo.ClientContext == null)
          throw new InvalidOperationException(AdsiStrings.ErrorNoClientContext);

        IAdmObject user = ObjectInfo.ClientContext.AccessToken.GetUser();

        if (user == null)
        {
          throw new ComExceptionBuilder(E_ADS_INVALID_USER_OBJECT, null).CreateException();
        }

        ((IAdmTop)user).UpdateAdsPath();
        return AdmObjectBinder.BindToObject(user.ObjectInfo.Path, ObjectInfo.ClientContext, false);
      }
    }

    /// <summary>
    /// Looked up on every read. DirectoryType.None is returned when no managed domain covers this
    /// object.
    /// </summary>
    public DirectoryType DirectoryType
    {
      get
      {
        ManagedDomain managedDomain = ManagedDomainServices.GetManagedDomainFor((IAdmObject)this);
        return managedDomain == null ? DirectoryType.None : managedDomain.DirectoryType;
      }
    }

    public string AzureId => AdmObjectHelper.GetAzureId(this);

    /// <summary>
    /// Thin delegations to AdmObjectHelper, kept here so that COM and scripting callers see them as
    /// members of the object.
    /// </summary>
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

    #endregion

    #region Explicitly implemented IAdmObject members

    /// <summary>
    /// Writes pending properties, either all of them or the listed names. A name list is only
    /// accepted for objects that already exist. A new object must be created with all its pending
    /// properties at once, so a non-null list on an unbound object fails with E_ADS_BAD_PARAMETER.
    /// </summary>
    public void SetInfoEx(object props)
    {
      if (props != null && !this.ObjectInfo.Bound)
      {
        throw new DirectoryComException(AdsiStrings.ErrorParameterMustBeNullObjCreated, E_ADS_BAD_PARAMETER);
      }

      string[] requestedPropertyNames = AdsiConvert.ToArray<string>(props);
      var context = WritePropertiesContext.CreateContext(this, requestedPropertyNames);

      // Nothing pending means no directory call, no events and no cache reset.
      if (context.PropertiesToWrite.Count == 0)
        return;

      // Snapshot of the names before CreateObject or ModifyObject runs. Handlers' PrepareWrite can
      // remove entries, for example the RDN attribute or name on a rename. The snapshot is what
      // warnings and the cache reset below work from.
      requestedPropertyNames = new string[context.PropertiesToWrite.Count];
      context.PropertiesToWrite.Keys.CopyTo(requestedPropertyNames, 0);

      // Bound decides creation versus modification. CreateObject sets Bound to true, so a second
      // SetInfo on the same object modifies it.
      bool create = !this.ObjectInfo.Bound;
      try
      {
        if (create)
          CreateObject(context);
        else
          ModifyObject(context);
      }
      catch (System.Runtime.InteropServices.COMException e)
      {
        // Warnings are raised before the exception leaves, so event listeners still receive them
        // when the caller only sees the failure.
        AddWarningsOnSetInfoException(e, create, requestedPropertyNames);

        // A replacement exception comes back only for one error code, and only when a modified
        // DN-valued property points outside the managed forest. Otherwise the bare throw rethrows
        // the original with its stack trace intact.
        var correctedException = CorrectSetInfoException(e, requestedPropertyNames);
        if (correctedException != null)
          throw correctedException;
        throw;
      }

      // Successfully written names are reset so the next read fetches directory values instead of
      // returning the pending entries.
      foreach (var propName in requestedPropertyNames)
      {
        if (PropertyList.ContainsEntry(propName))
          ResetPropertyItem(propName);
      }

      // Extra names a handler asked to invalidate. NamePropertyHandler adds distinguishedName
      // after renaming a bound object.
      foreach (var propName in context.ExtraPropertiesToReset)
      {
        if (PropertyList.ContainsEntry(propName))
          ResetPropertyItem(propName);
      }
    }

    /// <summary>
    /// Rereads distinguishedName and, for DN paths, replaces Path when the value differs by ordinal
    /// comparison, so a case-only change also updates it. Example: CN=A,OU=X renamed elsewhere to
    /// CN=B,OU=X gives a new path on the same server with CN=B,OU=X. Unbound objects return at
    /// once, and GUID paths refresh the cache without changing Path.
    /// </summary>
    public void UpdateAdsPath()
    {
      if (!ObjectInfo.Bound)
        return;

      GetInfoEx(new object[] { ActiveDirectorySchema.Attributes.DistinguishedName }, 0);

      if (ObjectInfo.Path.PathType == AdsPathType.DN && PropertyList.ContainsEntry(ActiveDirectorySchema.Attributes.DistinguishedName))
      {
        string adsPathNew = AdsiHelper.GetAttributeValue<string>((IADsPropertyList)PropertyList, ActiveDirectorySchema.Attributes.DistinguishedName, null);
        if (!string.IsNullOrEmpty(adsPathNew))
        {
          if (!StringComparer.Ordinal.Equals(adsPathNew, ObjectInfo.Path.DN))
          {
            ObjectInfo.Path = new AdsPath(ObjectInfo.Path.Server, adsPathNew);
          }
        }
      }
    }
    
    /// <summary>
    /// Convenience overload with no command id and no context action.
    /// </summary>
    public void RunScript(ADM_SCRIPTTYPE_ENUM typeArg, string scriptArg, string scriptDescriptionArg, string principalArg, string passwordArg)
    {
      this.RunScript(typeArg, scriptArg, scriptDescriptionArg, principalArg, passwordArg, Guid.Empty, null);
    }

    #endregion

    #region Scripts

    /// <summary>
    /// An empty script text is rejected before an executor is chosen. RunAs credentials are set
    /// only when a principal or a password is supplied; otherwise the executor keeps its own RunAs.
    /// Events raised through the script context are relayed as this object's ExecutionEventOccur
    /// while the script runs. The finally block unsubscribes, even when the script throws.
    /// </summary>
    public void RunScript(ADM_SCRIPTTYPE_ENUM type, string scriptText, string scriptDescription, string principal, string password, Guid commandId, IAdmAction contextAction)
    {
      if (string.IsNullOrEmpty(scriptText))
        throw new InvalidOperationException(Strings.ErrorCantExecuteRunScriptNoScriptSpecified);

      var executor = ScriptExecutor.GetExecutor(type);
      if (!string.IsNullOrEmpty(principal) || !string.IsNullOrEmpty(password))
      {
        executor.RunAs = PrincipalCracker.ToNetworkCredential2(principal, password);
      }

      var context = new ExecuteScriptContext(this, commandId, contextAction, ObjectInfo.ClientContext, executor.RunAs);
      context.ExecutionEventOccur += ExecuteScriptContext_ExecutionEventOccur;
      try
      {
        executor.ExecuteScript(scriptText, scriptDescription, context);
      }
      finally
      {
        context.ExecutionEventOccur -= ExecuteScriptContext_ExecutionEventOccur;
      }
    }

    #endregion

    #region IAdmSms Members

    public string MobileNumberPropertyName => AdmObjectHelper.GetMobileNumberPropertyName(this);

    /// <summary>
    /// Creates a new SmsSender on every read, so the answer reflects the current SMS settings.
    /// </summary>
    public bool SmtpRequired
    {
      get
      {
        var sender = new SmsSender();
        return sender.SmtpRequired;
      }
    }

		/// <summary>
		/// Reads the number or numbers from this object through AdmObjectHelper.GetMobileNumber,
		/// then goes through the same validation and sending as SendSmsEx.
		/// </summary>
		public string SendSms(string smsTextArg, bool asyncArg)
		{
			string mobileNumbers = AdmObjectHelper.GetMobileNumber(this);
			return SendSmsEx(mobileNumbers, smsTextArg, asyncArg);
		}

		/// <summary>
		/// The numbers argument is a semicolon-separated list, split by SendSmsMessages. Validation
		/// and ThrowIfCannotSendSms run on the calling thread before any queuing, so bad input or
		/// missing SMS settings throw synchronously even in async mode. Async mode returns an empty
		/// string at once. Sync mode returns the responses joined by newlines.
		/// </summary>
		public string SendSmsEx(string mobileNumbersArg, string smsTextArg, bool asyncArg = false)
		{
			if (string.IsNullOrEmpty(mobileNumbersArg))
			{
        throw new System.InvalidOperationException(Strings.ErrorCantSendSmsNoMobileNumbersSpecified);
			}

			if (string.IsNullOrEmpty(smsTextArg))
			{
        throw new System.InvalidOperationException(Strings.ErrorCantSendSmsEmptyText);
			}

      SmsSender sender = new SmsSender();
      sender.ThrowIfCannotSendSms();

      SendSmsInfo info = new SendSmsInfo();

      info.MobileNumbers = mobileNumbersArg;
      info.SmsText = smsTextArg;
      info.Sender = sender;
      info.AsyncMode = asyncArg;
      info.AdmObject = this;

      if (asyncArg)
      {
        ThreadPool.QueueUserWorkItem(SendSmsMessages, (object) info);
        return String.Empty;
      }
      
      SendSmsMessages(info);
      return info.Response ?? String.Empty;
    }

    /// <summary>
    /// Carries everything the worker needs. Response is filled by SendSmsMessages at the end and
    /// read only on the synchronous path.
    /// </summary>
    private class SendSmsInfo
    {
      public string MobileNumbers = String.Empty;
      public string SmsText = String.Empty;
      public SmsSender Sender;
      public bool AsyncMode;
      public AdmObject AdmObject;
      public string Response;
    }

    /// <summary>
    /// Takes object so it fits the ThreadPool callback signature. Each number is trimmed and blank
    /// ones are skipped. Example: "+100; ;+200" sends to "+100" and "+200" and yields "r1", a
    /// newline, then "r2". In sync mode the first exception stops the remaining numbers; in async
    /// mode each failure is logged and the loop continues.
    /// </summary>
    private static void SendSmsMessages(object info)
    {
      if (info == null) 
        throw new ArgumentNullException(elementInfo);

      SendSmsInfo sendSmsInfo = (SendSmsInfo) info;
      string[] mobileNumbers = sendSmsInfo.MobileNumbers.Split(';');
      StringBuilder response = new StringBuilder();
      foreach (string mobileNumber in mobileNumbers)
      {
        string mobileNumberTrimmed = mobileNumber.Trim();
        if (!string.IsNullOrEmpty(mobileNumberTrimmed))
        {
          string[] errors = null;
          try
          {
            string responseText = sendSmsInfo.Sender.Send(mobileNumberTrimmed, sendSmsInfo.SmsText, sendSmsInfo.AdmObject, out errors);
            // A separator is added only between responses, so a single number gives its response
            // with no leading newline.
            if(response.Length > 0)
              response.Append(Environment.NewLine);

            response.Append(responseText);
          }
          catch (Exception e)
          {
            // On a pool thread an exception would have no caller to reach, so async failures are
            // logged per number instead.
            if (sendSmsInfo.AsyncMode)
            {
              // we wouldn't want to throw an exception in a secondary thread, so we log it
              Logger.Log(LogEventSmsSendError, mobileNumberTrimmed, new LogMessageOptions { Exception = e });
            }
            else
              throw;
          }
          finally
          {
            // Runs in finally, so errors the sender reported through the out parameter are handled
            // both after a normal return and when Send throws. Async mode logs them as one
            // multi-line entry; sync mode raises one warning event per error on the object.
            if (errors != null && errors.Length > 0)
            {
              if (sendSmsInfo.AsyncMode)
              {
                StringBuilder errorsRow = new StringBuilder(errors.Length);
                foreach (string str in errors)
                {
                  errorsRow.AppendLine(str);
                }

                Logger.Log(LogEventSmsSendErrors, new object[] { sendSmsInfo.SmsText, mobileNumber, errorsRow });
              }
              else
              {
                foreach (string errorText in errors)
                {
                  if (sendSmsInfo.AdmObject != null)
                  {
                    AdmExecutionLogEntry entry = new AdmExecutionLogEntry(ServiceResult.S_FALSE, Daldalio.Adaxes.MessageType.Warning, errorText, null);
                    sendSmsInfo.AdmObject.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(entry));
                  }
                }
              }
            }
          }
        }
      }

      // Set only after every number has been tried. A sync-mode exception leaves it unset, but
      // that exception propagates to SendSmsEx anyway.
      sendSmsInfo.Response = response.ToString();
    }

    /// <summary>
    /// Calls GetMobileNumber only for its checks and discards the value, so whatever that lookup
    /// throws reaches the caller.
    /// </summary>
    public void EnsureMobileNumberSpecified()
    {
      AdmObjectHelper.GetMobileNumber(this);
    }

    public void PingIAdmSmsOps()
    {
    }

    public bool IsSmsSettingsConfigured()
    {
      return SmsSender.IsSmsSettingsConfigured();
    }

    /// <summary>
    /// A new SmsSender is created on each call, so the limit follows the current SMS settings.
    /// </summary>
    public int GetMessageMaxLength()
    {
      SmsSender sender = new SmsSender();
      return sender.MessageMaxLength;
    }

    #endregion

    #region IAdmSendMail Members

    /// <summary>
    /// Without recipients, mail goes to this object's mail attribute, and
    /// UnwillingToPerformException is raised when that is empty. The SMTP server check runs before
    /// any send. htmlFormatArg decides whether bodyArg becomes the text or the HTML body; the other
    /// is null. Each address is trimmed, blanks are skipped, and one Send runs per address.
    /// Exceptions other than recipient failures stop the loop.
    /// </summary>
    public void SendMail(string subjectArg, string bodyArg, bool htmlFormatArg, string[] toArg = null)
    {
      // if 'toArg' is not specified, send email to this object ('mail' property value)
      if (toArg == null || toArg.Length == 0)
      {
        var mail = AdsiHelper.GetAttributeValue<string>((IAdmObject)this, ActiveDirectorySchema.Attributes.Mail, null, false);
        if (string.IsNullOrEmpty(mail))
        {
          throw new UnwillingToPerformException(AdsiStrings.ErrorEmailNotSpecified);
        }
        toArg = new[] { mail };
      }

      IMailer mailer = MailerFactory.Instance.Create();
      mailer.ThrowIfSmtpServerNotSpecified();

      string bodyText = htmlFormatArg ? null : bodyArg;
      string bodyHtml = htmlFormatArg ? bodyArg : null;

      foreach (string email in toArg)
      {
        string emailTrimmed = email.Trim();

        if (!string.IsNullOrEmpty(emailTrimmed))
        {
          try
          {
            mailer.Send(emailTrimmed, subjectArg, bodyText, bodyHtml, null);
          }
          catch (System.Net.Mail.SmtpFailedRecipientsException e)
          {
            // if only one email address has been specified, throw immediately, so the script engine
            // (whether it's WSH or PowerShell) will also throw an exception. Otherwise, skip and try to send
            // to other recipients.
            if (toArg.Length == 1)
              throw;

            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.AppendFormat(CultureInfo.CurrentCulture, Strings.ErrorFailedToSendMailNotificationToTemplate, emailTrimmed);
            messageBuilder.Append(" ");
            messageBuilder.Append(e.Message);

            ExecutionEventOccurEventArgs args = new ExecutionEventOccurEventArgs(new AdmExecutionLogEntry(ServiceResult.E_FAIL, Daldalio.Adaxes.MessageType.Error, messageBuilder.ToString(), null));
            OnExecutionEventOccur(args);
          }
        }
      }
    }

    #endregion

    #region IAdmPropertyList Members

    /// <summary>
    /// Every IAdmPropertyList member passes straight to PropertyList, the same cache filled by
    /// reads and Put.
    /// </summary>
    public int PropertyCount => PropertyList.PropertyCount;

    public object Next()
    {
      return PropertyList.Next();
    }

    public void Skip(int count)
    {
      PropertyList.Skip(count);
    }

    public void Reset()
    {
      PropertyList.Reset();
    }

    public object Item(object indx)
    {
      return PropertyList.Item(indx);
    }

    public object GetPropertyItem(string propItemName, ADSTYPEENUM typeArg)
    {
      return PropertyList.GetPropertyItem(propItemName, typeArg);
    }

    public void PutPropertyItem(object varItem)
    {
      PropertyList.PutPropertyItem(varItem);
    }

    /// <summary>
    /// ResetPropertyItem and PurgePropertyList are virtual. GetInfoEx and SetInfoEx call these
    /// versions, so overrides also run on every refresh and after every write.
    /// </summary>
    public virtual void ResetPropertyItem(object varData)
    {
      PropertyList.ResetPropertyItem(varData);
    }

    public virtual void PurgePropertyList()
    {
      PropertyList.PurgePropertyList();
    }

    public void CopyTo(IAdmPropertyList targetArg)
    {
      PropertyList.CopyTo(targetArg);
    }

    public int GetPropertyItemMask(string propName)
    {
      return PropertyList.GetPropertyItemMask(propName);
    }

    public void PutPropertyItemMask(string propName, int propMask)
    {
      PropertyList.PutPropertyItemMask(propName, propMask);
    }

    #endregion

    #region IADsDeleteOps Members

    /// <summary>
    /// SUBTREE and LEAF map directly to DeleteEntry. AUTO tries a subtree delete first and retries
    /// as a leaf delete only on a COMException. If the leaf attempt also fails, the first exception
    /// is rethrown, so the caller sees the subtree failure. Exceptions other than COMException
    /// propagate from the first attempt without a retry.
    /// </summary>
    public void DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM flags)
    {
      switch (flags)
      {
        case ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE:
          DeleteEntry(true);
          return;
        case ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_LEAF:
          DeleteEntry(false);
          return;
        case ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_AUTO:
          try
          {
            DeleteEntry(true);
          }
          catch (COMException e)
          {
            try
            {
              DeleteEntry(false);
            }
            catch (COMException)
            {
              throw e;
            }
          }
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(flags));
      }
    }

    #endregion

    #region IADsObjectOptions Members

    /// <summary>
    /// The server name is fetched from the root DSE of the path's server on every call, and mutual
    /// authentication is always reported as true. The remaining three options come from the options
    /// holder. Any other flag fails with E_ADS_BAD_PARAMETER.
    /// </summary>
    public object GetOption(ADS_OPTION_ENUM flagArg)
    {
      switch (flagArg)
      {
        case ADS_OPTION_ENUM.ADS_OPTION_SERVERNAME:
          return ServerInfoFactory.GetServerInfo(ObjectInfo.Path.Server).RootDse.DnsHostname;
        case ADS_OPTION_ENUM.ADS_OPTION_REFERRALS:
          return options.ChaseReferrals;
        case ADS_OPTION_ENUM.ADS_OPTION_PAGE_SIZE:
          return options.PageSize;
        case ADS_OPTION_ENUM.ADS_OPTION_SECURITY_MASK:
          return options.SecurityInfo;
        case ADS_OPTION_ENUM.ADS_OPTION_MUTUAL_AUTH_STATUS:
          return true;
        default:
          throw new DirectoryComException(ExceptionHelper.FormatMessage(Strings.ErrorInvalidEnumValueTemplate, new object[] { flagArg, typeof(ADS_OPTION_ENUM).FullName }), E_ADS_BAD_PARAMETER);
      }
    }

    /// <summary>
    /// Server name and mutual authentication are read-only. The other values are unboxed by direct
    /// cast, so a boxed value of another type throws InvalidCastException. Of these options,
    /// FetchTargetObjectSearchResult uses SecurityInfo when nTSecurityDescriptor is requested.
    /// </summary>
    public void SetOption(ADS_OPTION_ENUM flagArg, object valueArg)
    {
      switch (flagArg)
      {
        case ADS_OPTION_ENUM.ADS_OPTION_SERVERNAME:
          throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorOptionReadonlyTemplate, new object[] { ADS_OPTION_ENUM.ADS_OPTION_SERVERNAME }), E_ADS_BAD_PARAMETER);
        case ADS_OPTION_ENUM.ADS_OPTION_REFERRALS:
          options.ChaseReferrals = (ADS_CHASE_REFERRALS_ENUM)valueArg;
          return;
        case ADS_OPTION_ENUM.ADS_OPTION_PAGE_SIZE:
          options.PageSize = (int)valueArg;
          return;
        case ADS_OPTION_ENUM.ADS_OPTION_SECURITY_MASK:
          options.SecurityInfo = (ADS_SECURITY_INFO_ENUM)valueArg;
          return;
        case ADS_OPTION_ENUM.ADS_OPTION_MUTUAL_AUTH_STATUS:
          throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorOptionReadonlyTemplate, new object[] { ADS_OPTION_ENUM.ADS_OPTION_MUTUAL_AUTH_STATUS }), E_ADS_BAD_PARAMETER);
        default:
          throw new DirectoryComException(ExceptionHelper.FormatMessage(Strings.ErrorInvalidEnumValueTemplate, new object[] { flagArg, typeof(ADS_OPTION_ENUM).FullName }), E_ADS_BAD_PARAMETER);
      }
    }

    #endregion

    #region IXmlSerializable Members

    /// <summary>
    /// Raised at the end of GetInfoEx, after the cache and the handler values are filled.
    /// </summary>
    public event EventHandler<RefreshPropertiesEventArgs> RefreshProperties;

    /// <summary>
    /// The setter is private: the constructor and ReadXml assign a new instance, while other code
    /// mutates the Path and flags inside it.
    /// </summary>
    public AdmObjectInfo ObjectInfo
    {
      get { return this.objectInfo; }
      private set { this.objectInfo = value; }
    }

    /// <summary>
    /// Virtual so each subclass reports its own type info.
    /// </summary>
    public virtual AdmObjectTypeInfo ObjectTypeInfo => objectTypeInfo;

    public bool Pipelined => false;

    /// <summary>
    /// Requires a client context. The wrapper is created once by the virtual CreatePipelinedObject
    /// and then reused.
    /// </summary>
    public IAdmObject AsPipelined()
    {
      if (ObjectInfo.ClientContext == null)
        throw new InvalidOperationException(AdsiStrings.ErrorPipelinedObjectWithoutClientContext);

      return pipelinedObject ?? (pipelinedObject = CreatePipelinedObject());
    }

    public IAdmObject AsNonPipelined() => this;

    /// <summary>
    /// Asks the connector to compare a value in the directory without loading it into the cache.
    /// The name must be non-empty and the value non-null. A fast-bound object is resolved first,
    /// because the connector needs the real path.
    /// </summary>
    public bool Compare(string propName, object value)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(propName, nameof(propName));
      if (value == null)
        throw new ArgumentNullException(nameof(value));

      EnsureObjectIsNotFastBound();
      var connector = this.GetDirectoryConnector();
      var context = CreateConnectorOperationContext();
      return connector.ComparePropertyValue(ObjectInfo.Path, propName, value, context);
    }

    public virtual IAdmObject Copy(string targetPath)
    {
      return AdmObjectHelper.Copy(this, targetPath);
    }

    /// <summary>
    /// Visual Studio cannot generate/compile an override of this method since the parameter "reader" is marked as immutable, therefore any attempt to write "new public void ReadXml(System.Xml.XmlReader reader)" leads to a compilation error - ".cs(123, 25): error CS0506: 'Daldalio.Adaxes.Adsi.AdmOrganizationalUnit.ReadXml(System.Xml.XmlReader)': cannot override inherited member 'Daldalio.Adaxes.Adsi.AdmObject.ReadXml(System.Xml.XmlReader)' because it is not marked virtual, abstract, or override".
    /// </summary>
    /// <param name="reader"></param>
    public virtual void ReadXml(System.Xml.XmlReader reader) //no new modifier as .NET XmlSerelizer does not recognize it and therefore fails on XmlObject
		{
			// The reader must be on the element start. The content must arrive in WriteXml's
			// order: an optional objectClasses element, then info, then options. Only objectClass
			// among the cached properties round-trips; the rest of the cache is not restored.
			if (reader == null)
				throw new ArgumentNullException(nameof(reader));
			if (reader.NodeType != XmlNodeType.Element)
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, nameof(reader));

			// Moves inside the wrapper element, onto its first child.
			reader.ReadStartElement();

      // create a pseudo entry for 'objectClass' property
			if (reader.LocalName == elementObjectClasses && reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNamespace && reader.NodeType == XmlNodeType.Element)
			{
				int controlCode = XmlSerializationHelper.ReadIntAttribute(reader, attrControlCode, null, true);
				// The control code is validated against the enum, so an unknown value fails
				// instead of creating an entry with an invalid state.
				ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADS_PROPERTY_OPERATION_ENUM), controlCode);
        
        // Moves from the objectClasses start tag to its first child.
        reader.Read();

        List<string> classes = new List<string>();
        // ReadElementString advances past each child, so the loop stops at the first node that is
        // not objectClass, normally the closing tag.
        while (reader.LocalName == elementObjectClass)
        {
          string className = reader.ReadElementString();
          classes.Add(className);
        }

        // Consumes the objectClasses end tag, leaving the reader on info.
        reader.Read();

        AdsPropertyEntry pseudoEntry = new AdsPropertyEntry(elementObjectClass, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
          (ADS_PROPERTY_OPERATION_ENUM) controlCode, classes.ToArray());

        // Stored with the saved control code, so an objectClass that was pending on the source
        // object is still pending after deserialization.
        PropertyList.SetEntryWithoutCloning(pseudoEntry);
      }

			// AdmObjectInfo.ReadXml reads the info element's contents. The following Read moves
			// onto the options element.
			ObjectInfo = new AdmObjectInfo();
			ObjectInfo.ReadXml(reader);
			reader.Read();

			options = new AdsObjectOptions();
			// Options are attributes, so they are read while positioned on the start tag, before
			// ReadStartElement consumes it. Referrals is checked against its enum. secInfo is cast
			// without a check; its default is an OR of three flags.
			int referralsVal = XmlSerializationHelper.ReadIntAttribute(reader, attrReferrals, null, true);
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADS_CHASE_REFERRALS_ENUM), referralsVal);
			options.ChaseReferrals = (ADS_CHASE_REFERRALS_ENUM)referralsVal;
			options.PageSize = XmlSerializationHelper.ReadIntAttribute(reader, attrPageSize, null, true);

			int secInfoVal = XmlSerializationHelper.ReadIntAttribute(reader, attrSecInfo, null, true);
			options.SecurityInfo = (ADS_SECURITY_INFO_ENUM)secInfoVal;

			// Captured first, because after ReadStartElement the reader has moved on. An empty
			// options element has no end tag, so none is read for it.
			bool isEmptyOptions = reader.IsEmptyElement;
			reader.ReadStartElement(elementOptions, XmlSerializationHelper.AdaxesCoreNamespace);
			if (!isEmptyOptions)
				reader.ReadEndElement();
		}

    /// <summary>
    /// Visual Studio cannot generate/compile an override of this method since the parameter "writer" is marked as immutable, therefore any attempt to write "new public void WriteXml(System.Xml.XmlWriter writer)" leads to a compilation error ".cs(148, 25): error CS0506: 'Daldalio.Adaxes.Adsi.AdmOrganizationalUnit.WriteXml(System.Xml.XmlWriter)': cannot override inherited member 'Daldalio.Adaxes.Adsi.AdmObject.WriteXml(System.Xml.XmlWriter)' because it is not marked virtual, abstract, or override".
    /// </summary>
    /// <param name="writer"></param>
    public virtual void WriteXml(System.Xml.XmlWriter writer) //no new modifier as .NET XmlSerelizer does not recognize it and therefore fails on XmlObject
    {
			// Writes xsi:type from the virtual XsdType, so a subclass that overrides it is
			// serialized, and cloned, as its own type.
			if (writer == null)
				throw new ArgumentNullException(nameof(writer));

			XmlSerializationHelper.WriteXsiTypeAttribute(writer, this.XsdType);
			XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);

      // save the pseudo entry with 'objectClass'
      if (PropertyList.ContainsEntry(elementObjectClass))
      {
        // The control code is written with the values, so ReadXml can restore whether objectClass
        // was loaded or pending.
        AdsPropertyEntry objectClasses = PropertyList.GetEntryWithoutCloning(elementObjectClass);
        writer.WriteStartElement(elementObjectClasses, XmlSerializationHelper.AdaxesCoreNamespace);
        XmlSerializationHelper.WriteIntAttribute(writer, attrControlCode, null, (int) objectClasses.ControlCode);

        foreach (string objectClass in objectClasses.ExtractRawValues<string>(false))
        {
          writer.WriteElementString(elementObjectClass, XmlSerializationHelper.AdaxesCoreNamespace, objectClass);
        }

        writer.WriteEndElement();
      }
            
      // The info element wraps whatever AdmObjectInfo.WriteXml produces.
      writer.WriteStartElement(elementInfo, XmlSerializationHelper.AdaxesCoreNamespace);
			ObjectInfo.WriteXml(writer);
			writer.WriteEndElement();

			// All three options go as attributes of one element with no content.
			writer.WriteStartElement(elementOptions, XmlSerializationHelper.AdaxesCoreNamespace);
			XmlSerializationHelper.WriteIntAttribute(writer, attrReferrals, null, (int)options.ChaseReferrals);
			XmlSerializationHelper.WriteIntAttribute(writer, attrPageSize, null, options.PageSize);
			XmlSerializationHelper.WriteIntAttribute(writer, attrSecInfo, null, (int)options.SecurityInfo);
			writer.WriteEndElement();
		}

		/// <summary>
		/// The static method named in XmlSchemaProvider. It registers the core schema and returns
		/// the qualified type name "AdmObject". The explicit IXmlSerializable.GetSchema below
		/// returns null, since the schema comes from here.
		/// </summary>
		public static XmlQualifiedName GetSchema(System.Xml.Schema.XmlSchemaSet schemas)
		{
			if (schemas == null)
				throw new ArgumentNullException(nameof(schemas));

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return new XmlQualifiedName(xsdTypeAdsObject, XmlSerializationHelper.AdaxesCoreNamespace);
		}

		System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema() => null;

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Deep copy made by serializing to memory and reading back. The clone therefore has only
		/// objectClass, object info and options: no other cached values, event subscribers,
		/// searcher or pipelined wrapper. Character checking is off in both directions, so values
		/// with characters invalid in XML pass through. Entitize writes newlines as entities so
		/// they come back unchanged.
		/// </summary>
		public object Clone()
		{
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
			{
				var xmlWriterSettings = new System.Xml.XmlWriterSettings
				{
					Encoding = System.Text.Encoding.UTF8,
					Indent = false,
                    CheckCharacters = false, // accelerate serialization (escaping)
                    NewLineHandling = System.Xml.NewLineHandling.Entitize
                };
				using (System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(stream, xmlWriterSettings))
				{
					XmlSerializationHelper.SerializeObject(this, xmlWriter, true);
				}
				// Rewinds so the reader starts at the beginning of what the writer flushed when it
				// was disposed.
				stream.Seek(0, System.IO.SeekOrigin.Begin);

				System.Xml.XmlReaderSettings xmlReaderSettings = new System.Xml.XmlReaderSettings { CheckCharacters = false }; // accelerate deserialization (no check for invalid characters)
				using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stream, xmlReaderSettings))
				{
					// The serialized type attribute decides the concrete type, so cloning a
					// subclass instance yields that subclass.
					return (AdmObject)XmlSerializationHelper.DeserializeObject(xmlReader, true);
				}
			}
		}

		#endregion

    #endregion IAdmObject Members

    #region IExecutionEventNotifier Members

    /// <summary>
    /// <see cref="ExecutionEventOccurEventArgs"/> is raised when a script running for this object
    /// wants to inform something to the script runner, i.e. Adaxes Windows Client, Web Client or PowerShell.
    /// </summary>
    public event EventHandler<ExecutionEventOccurEventArgs> ExecutionEventOccur;

    #endregion

    #region IExecutionEventAcceptor Members

    /// <summary>
    /// Lets other components push a log entry through this object's ExecutionEventOccur. A null
    /// entry is rejected.
    /// </summary>
    public void NotifyExecutionEventOccur(IAdmExecutionLogEntry entry)
    {
      ExceptionHelper.ThrowIfNull(entry, nameof(entry));

      OnExecutionEventOccur(new ExecutionEventOccurEventArgs(entry));
    }

    #endregion // IAdmExecutionLogEntry Members

    #region IAdmDirectorySearcher members

    #region Public Properties
    /// <summary>
    /// Every searcher property and method passes through to the lazy Searcher. The first use of any
    /// of them builds it from Path and the client context as they are at that moment.
    /// </summary>
    public bool Asynchronous { get => Searcher.Asynchronous; set => Searcher.Asynchronous = value; }
    public string AttributeScopeQuery { get => Searcher.AttributeScopeQuery; set => Searcher.AttributeScopeQuery = value; }
    public bool CacheResults { get => Searcher.CacheResults; set => Searcher.CacheResults = value; }
    public TimeSpan ClientTimeout { get => Searcher.ClientTimeout; set => Searcher.ClientTimeout = value; }
    public Criteria Criteria { get => Searcher.Criteria; set => Searcher.Criteria = value; }
    public ADS_DEREFENUM DerefAlias { get => Searcher.DerefAlias; set => Searcher.DerefAlias = value; }
    public AdmDirectorySynchronization DirectorySynchronization { get => Searcher.DirectorySynchronization; set => Searcher.DirectorySynchronization = value; }
    public AdmExtendedDN ExtendedDN { get => Searcher.ExtendedDN; set => Searcher.ExtendedDN = value; }
    [Obsolete("Deprecated since Adaxes 2022. Use Criteria instead.")]
    public string SearchFilter { get => Searcher.SearchFilter; set => Searcher.SearchFilter = value; }
    public int PageSize { get => Searcher.PageSize; set => Searcher.PageSize = value; }
    public AdmSearchPagingInfo PagingInfo { get => Searcher.PagingInfo; set => Searcher.PagingInfo = value; }
    public bool PropertyNamesOnly { get => Searcher.PropertyNamesOnly; set => Searcher.PropertyNamesOnly = value; }
    public ADS_CHASE_REFERRALS_ENUM ReferralChasing { get => Searcher.ReferralChasing; set => Searcher.ReferralChasing = value; }
    public ADS_SCOPEENUM SearchScope { get => Searcher.SearchScope; set => Searcher.SearchScope = value; }
    public ADS_SECURITY_INFO_ENUM SecurityMasks { get => Searcher.SecurityMasks; set => Searcher.SecurityMasks = value; }
    public TimeSpan ServerTimeLimit { get => Searcher.ServerTimeLimit; set => Searcher.ServerTimeLimit = value; }
    public int SizeLimit { get => Searcher.SizeLimit; set => Searcher.SizeLimit = value; }
    public AdmSortOption Sort { get => Searcher.Sort; set => Searcher.Sort = value; }
    public bool Tombstone { get => Searcher.Tombstone; set => Searcher.Tombstone = value; }
    public AdmDirectoryVirtualListView VirtualListView { get => Searcher.VirtualListView; set => Searcher.VirtualListView = value; }
    public bool VirtualRoot { get => Searcher.VirtualRoot; set => Searcher.VirtualRoot = value; }
    #endregion Public Properties

    #region Public Methods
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

    public IAdmSearchResultIterator ExecuteSearch()
    {
      return Searcher.ExecuteSearch();
    }

    public IAdmListItems ExecuteSearch2(int remainingItemsThresholdArg)
    {
      return Searcher.ExecuteSearch2(remainingItemsThresholdArg);
    }
    #endregion Public Methods

    #region IAdmAggregatedDirectorySearcher
    public void AddTo(AdmDirectorySearchAggregator aggregator)
    {
      Searcher.AddTo(aggregator);
    }
    #endregion IAdmAggregatedDirectorySearcher

    #region IRestoreDirectoryObject
    /// <summary>
    /// Explicit interface members forward to internal virtual methods, so subclasses customize
    /// restore without exposing it publicly.
    /// </summary>
    void IRestoreDirectoryObject.RestoreInto(IAdmObject newLocation, string newRdn)
    {
      RestoreInto(newLocation, newRdn);
    }

    void IRestoreDirectoryObject.NotifyRestoreComplete(RestoreObjectArgs args)
    {
      NotifyRestoreComplete(args);
    }

    /// <summary>
    /// A deleted object carrying a built-in object GUID cannot be restored if a built-in object
    /// with that GUID already exists. The RDN comes from newRdn with backslashes removed, or else
    /// from the last known name of the deleted object. The connector returns the restored path,
    /// which replaces Path. IsDeleted is cleared, so later reads stop asking for tombstones.
    /// </summary>
    internal virtual void RestoreInto(IAdmObject newLocation, string newRdn)
    {
      byte[] builtinObjectGuid = AdsiHelper.GetAttributeValue<byte[]>((IAdmObject)this, AdaxesSchema.Attributes.Adm.BuiltinObjectGuid, null, false);
      if (builtinObjectGuid != null)
      {
        var found = AdmBuiltinObjectContainerHelper.FindBuiltInObjectsById(builtinObjectGuid);
        if (found.Length > 0)
          throw new DirectoryComException(AdsiStrings.ErrorRestoreBuiltInObjSameId, ComHresult.FromWin32(8245));
      }

      string rdn = !string.IsNullOrEmpty(newRdn)
        ? AdsPath.RemoveBackslashesInDN(newRdn)
        : DeletedObjectsHelper.GetLastKnownNameOfDeletedObject(this);

      // Note: undelete can change the current DN of restored object, if the source object
      //       had undeleted attribute!
      ObjectInfo.Path = this.CallConnectorMethod((connector, context) =>
      {
        return connector.RestoreDeletedObject(ObjectInfo.Path, newLocation.ObjectInfo.Path, rdn, context);
      });

      ObjectInfo.IsDeleted = false;  // why here and not in NotifyRestoreComplete?? coz NotifyRestoreComplete would never get called
    }

    /// <summary>
    /// Base version does nothing. Subclasses override it to react after a restore.
    /// </summary>
    internal virtual void NotifyRestoreComplete(RestoreObjectArgs args)
    {
      // by default do nothing
    }

    #endregion IRestoreDirectoryObject



    #endregion IAdmDirectorySearcher members

    #region IDirectoryGroupMembershipQueries

    /// <summary>
    /// The connector's membership query for this path. The two MemberOfGuidPropertyHandler
    /// instances call it with directOnly true and false.
    /// </summary>
    public Guid[] GetParentGroupGuids(bool directOnly)
    {
      var connector = this.GetDirectoryConnector();
      var context = CreateConnectorOperationContext();
      return connector.GetParentGroupGuids(ObjectInfo.Path, directOnly, context);
    }

    #endregion

    #region Internal API

    #region Protected Properties

    /// <summary>
    /// Public so handlers and helpers can read and write the cache directly, without going through
    /// Get and Put.
    /// </summary>
    public AdmPropertyList PropertyList => propertyList;

    /// <summary>
    /// The type name WriteXml puts in xsi:type. Subclasses override it to serialize under their own
    /// schema type.
    /// </summary>
    protected virtual XmlQualifiedName XsdType => new XmlQualifiedName(xsdTypeAdsObject, XmlSerializationHelper.AdaxesCoreNamespace);

    /// <summary>
    /// Evaluates to 0 when there is no client context.
    /// </summary>
    protected ADS_AUTHENTICATION_ENUM AuthenticationOptions => this.ObjectInfo.ClientContext?.AuthOptions ?? 0;

    /// <summary>
    /// Built once per object. The DN recover hook lets searches rooted at this object recover when
    /// its DN has gone stale.
    /// </summary>
    private DirectorySearcher Searcher
    {
      get
      {
        if (searcher == null)
        {
          var parameters = new SearchParameters
          {
            BaseObjectPath = ObjectInfo.Path,
            DNRecover = new AdmObjectDNRecover(this)
          };
          searcher = DirectorySearcherBuilder.WithParameters(parameters, ObjectInfo.ClientContext, false).Build();
        }

        return searcher;
      }
    }

    /// <summary>
    /// Converted from the UTC clock on every access, so each read of the current-time property gets
    /// a new value.
    /// </summary>
    internal static IADsLargeInteger CurrentDateTime => AdsiConvert.ToAdsLargeInteger(DateTime.UtcNow);

    #endregion

    /// <summary>
    /// Class is read only when objectClass is already cached, so ToString does not trigger a
    /// directory read. Example: with objectClass cached the result is the class, ";", then the
    /// path; otherwise it is just the path.
    /// </summary>
    public override string ToString()
    {
      StringBuilder result = new StringBuilder();
      if (PropertyList.ContainsEntry(elementObjectClass))
      {
        result.Append(Class);
        result.Append(";");
      }

      result.Append(ObjectInfo.Path);
      return result.ToString();
    }

    #region Protected Methods

    /// <summary>
    /// Virtual so subclasses return their own pipelined wrapper type.
    /// </summary>
    protected virtual AdmObjectPipelined CreatePipelinedObject()
    {
      return new AdmObjectPipelined(this);
    }

    /// <summary>
    /// Order matters. PrepareRead lets handlers take their names out of the explicit request and
    /// save state. The merged request goes to a base search. Parsing caches the returned values.
    /// Handlers' ReadProperties then add their computed values afterwards, so parsing cannot
    /// overwrite them.
    /// </summary>
    protected virtual void ReadProperties(ReadPropertiesContext context)
    {
      if (context == null)
        throw new ArgumentNullException(nameof(context));

      EnsureObjectIsNotFastBound();

      var customPropertyHandlers = GetCustomPropertyHandlers(context.ExplicitlyRequestedProperties.Keys);
      if (customPropertyHandlers != null)
      {
        foreach (var handler in customPropertyHandlers)
          handler.PrepareRead(context);
      }

      // Key and value are both "*". The values become the attribute list sent to the search.
      if (context.AllUserPropertiesAreRequested)
        context.TargetObjectRequestedProperties.Add("*", "*");

      // Explicit names are merged only when not already present, so "*" or a name a handler added
      // during PrepareRead is not added twice.
      if (context.ExplicitlyRequestedProperties.Count > 0)
      {
        foreach (var pair in context.ExplicitlyRequestedProperties)
        {
          if (!context.TargetObjectRequestedProperties.ContainsKey(pair.Key))
            context.TargetObjectRequestedProperties.Add(pair.Key, pair.Value);
        }
      }

      context.TargetObjectSearchResult = FetchTargetObjectSearchResult(context.TargetObjectRequestedProperties);

      // The extending object is fetched only for bound objects, and only when some extending
      // property was requested.
      if (context.ExtendingObjectRequestedProperties.Count > 0 && context.TargetObject.ObjectInfo.Bound)
      {
        context.ExtendingObjectSearchResult = ExtendingObjectFetcher.Instance.FetchExtendingObject(ObjectInfo.ObjectGuid, context.ExtendingObjectRequestedProperties.Values);
      }

      // On a full read every returned property is cached. Otherwise only names still in the
      // explicit request are cached, which excludes names the handlers took during PrepareRead.
      ParseSearchResultEntry(context.TargetObjectSearchResult, context.AllUserPropertiesAreRequested ? null : context.ExplicitlyRequestedProperties);

      if (customPropertyHandlers != null)
      {
        foreach (Adsi.PropertyHandlers.CustomPropertyHandler handler in customPropertyHandlers)
          handler.ReadProperties(context);
      }
    }

    /// <summary>
    /// Unbound objects, or a request with no attributes, get an empty result carrying Path without
    /// any directory call. Otherwise a base-scope search loads the dictionary's values as attribute
    /// names. Referral chasing is fixed here regardless of the object's options, and tombstones are
    /// included when the object is flagged deleted. No hit also yields an empty result.
    /// </summary>
    private AdmSearchResult FetchTargetObjectSearchResult(IDictionary<string, string> requestedAttributes)
    {
      if (!ObjectInfo.Bound)
        return new AdmSearchResult(ObjectInfo.Path);

      if (requestedAttributes.Count == 0)
        return new AdmSearchResult(ObjectInfo.Path);

      DirectorySearcher searcher = new DirectorySearcherBuilder(ObjectInfo.ClientContext, false)
        .BaseObjectPath(ObjectInfo.Path)
        .Scope(ADS_SCOPEENUM.ADS_SCOPE_BASE)
        .ReferralChasing(ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_SUBORDINATE | ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_EXTERNAL)
        .Tombstone(objectInfo.IsDeleted)
        .DNRecover(new AdmObjectDNRecover(this))
        .AddPropertiesToLoad(requestedAttributes.Select(pair => pair.Value).ToArray()).Build();

      // The security mask is applied only when the security descriptor is among the requested
      // keys, so ordinary reads keep the searcher's default mask.
      if (requestedAttributes.ContainsKey(ActiveDirectorySchema.Attributes.NTSecurityDescriptor))
      {
        searcher.SearchParameters.SecurityMasks = this.options.SecurityInfo;
      }

      using (IEnumerator<AdmSearchResult> iterator = searcher.GetEnumerator())
      {
        if (iterator.MoveNext())
          return iterator.Current;

        return new AdmSearchResult(ObjectInfo.Path);
      }
    }

    /// <summary>
    /// Writes to either administrator SID attribute are refused with a COM exception before any
    /// handler runs. Handlers may remove or rewrite entries in PrepareWrite. If nothing remains,
    /// for example a pure rename, the directory modify call is skipped, but WriteProperties still
    /// runs. ObjectModifiedEvent lists the original names, as they were before the handlers changed
    /// them.
    /// </summary>
    protected virtual void ModifyObject(WritePropertiesContext writePropertiesContext)
    {
      if (writePropertiesContext == null)
        throw new ArgumentNullException(nameof(writePropertiesContext));

      EnsureObjectIsNotFastBound();

      if (writePropertiesContext.PropertiesToWrite.ContainsKey(AdaxesSchema.Attributes.Adm.ConfigurationSetAdministratorsSid))
      {
        throw new ComExceptionBuilder(ComHresult.FromWin32(8245), null).CreateException();
      }
      if (writePropertiesContext.PropertiesToWrite.ContainsKey(AdaxesSchema.Attributes.Adm.ServiceAdministratorSid))
      {
        throw new ComExceptionBuilder(ComHresult.FromWin32(8245), null).CreateException();
      }

      var customPropertyHandlers = GetCustomPropertyHandlers(writePropertiesContext.PropertiesToWrite.Keys);
      if (customPropertyHandlers != null)
      {
        foreach (var handler in customPropertyHandlers)
          handler.PrepareWrite(writePropertiesContext);
      }

      // modify
      if (writePropertiesContext.PropertiesToWrite.Count > 0)
      {
        ModifyObjectInDirectory(writePropertiesContext.PropertiesToWrite.Values);
      }

      if (customPropertyHandlers != null)
      {
        foreach (var handler in customPropertyHandlers)
          handler.WriteProperties(writePropertiesContext);
      }

      Daldalio.Adaxes.Utils.EventBus.EventBus.Instance.Publish(new ObjectModifiedEvent(ObjectInfo, writePropertiesContext.OriginalPropertiesToWrite.Keys));
    }

    /// <summary>
    /// After the connector writes the changes, cache entries for the modified names that are in the
    /// loaded state (ADS_PROPERTY_INIT) are reset so stale directory values are not returned.
    /// Entries in any other state stay for SetInfoEx to reset by name. It is internal so handlers
    /// can write directly through it.
    /// </summary>
    internal void ModifyObjectInDirectory(IReadOnlyCollection<PropertyModification> mods)
    {
      var connector = this.GetDirectoryConnector();
      var context = CreateConnectorOperationContext();
      connector.ModifyObject(ObjectInfo.Path, mods, context);

      foreach (PropertyModification modification in mods)
      {
        if (PropertyList.ContainsEntry(modification.PropertyName))
        {
          if (PropertyList.GetEntryWithoutCloning(modification.PropertyName).ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT)
            PropertyList.ResetPropertyItem(modification.PropertyName);
        }
      }
    }

    /// <summary>
    /// Only ConfigurationSetAdministratorsSid is refused here; ModifyObject also refuses
    /// ServiceAdministratorSid. PrepareWrite may change the pending DN, as NamePropertyHandler
    /// does, before the connector creates the object. Path, GUID and Bound are taken from the
    /// result before WriteProperties, so handlers work on the created object. No
    /// ObjectModifiedEvent is published on creation.
    /// </summary>
    protected virtual void CreateObject(WritePropertiesContext writePropertiesContext)
    {
      if (writePropertiesContext == null)
        throw new ArgumentNullException(nameof(writePropertiesContext));

      EnsureObjectIsNotFastBound();

      if (writePropertiesContext.PropertiesToWrite.ContainsKey(AdaxesSchema.Attributes.Adm.ConfigurationSetAdministratorsSid))
      {
        throw new ComExceptionBuilder(ComHresult.FromWin32(8245), null).CreateException();
      }

      var customPropertyHandlers = GetCustomPropertyHandlers(writePropertiesContext.PropertiesToWrite.Keys);
      if (customPropertyHandlers != null)
      {
        foreach (var handler in customPropertyHandlers)
          handler.PrepareWrite(writePropertiesContext);
      }

      // create
      var connector = this.GetDirectoryConnector();
      var context = CreateConnectorOperationContext();
      var result = connector.CreateObject(this.ObjectInfo.Path, writePropertiesContext.PropertiesToWrite.Values, context);
      this.ObjectInfo.Path = result.Path;
      this.ObjectInfo.ObjectGuid = result.ObjectGuid;
      this.ObjectInfo.Bound = true;

      if (customPropertyHandlers != null)
      {
        foreach (var handler in customPropertyHandlers)
          handler.WriteProperties(writePropertiesContext);
      }
    }

    /// <summary>
    /// Collects matching handlers from every collection registered by AddCustomPropertyHandlers.
    /// The result is null only when no collection was added; an empty match gives a list, not null.
    /// Callers check for null before each pass.
    /// </summary>
    private IList<CustomPropertyHandler> GetCustomPropertyHandlers(ICollection<string> properties)
    {
      List<CustomPropertyHandlerCollection> lists = new List<CustomPropertyHandlerCollection>();
      AddCustomPropertyHandlers(lists);

      List<CustomPropertyHandler> result = null;
      foreach (var collection in lists)
      {
        var handlers = collection.GetHandlers(properties);
        if (result == null)
          result = handlers;
        else
          result.AddRange(handlers);
      }

      return result;
    }

    /// <summary>
    /// The base collection is added here. An override that does not call the base leaves the shared
    /// handlers, including renaming and computed properties, out of every read and write.
    /// </summary>
    protected virtual void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> handlers)
    {
      handlers.Add(customPropertyHandlers);
    }

    /// <summary>
    /// Resolves fast binding first, because the well-known container check needs the real GUID.
    /// Well-known containers cannot be deleted. ObjectDeletedEvent is published only when the
    /// connector call returns without throwing.
    /// </summary>
    protected virtual void DeleteEntry(bool deleteSubtree)
    {
      EnsureObjectIsNotFastBound();

      if (WellKnownContainerManager.GetWellKnownContainer(ObjectInfo.ObjectGuid) != null)
        throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorWellKnownContainerRemoveTemplate, ObjectNameHelper.GetObjectNameForErrorMessage((IADs)this)), ComHresult.FromWin32(8245));

      var connector = this.GetDirectoryConnector();
      var context = CreateConnectorOperationContext();
      connector.DeleteObject(ObjectInfo.Path, deleteSubtree, context);

      Daldalio.Adaxes.Utils.EventBus.EventBus.Instance.Publish(new ObjectDeletedEvent(ObjectInfo));
    }

    /// <summary>
    /// Reads one property from the extending object without creating it. When none exists,
    /// defaultValue is returned.
    /// </summary>
    protected T FetchExtendingObjectProperty<T>(string propertyName, T defaultValue)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

      IAdmTop extendingObject = FetchExtendingObject(new[] { propertyName }, false);
      if (extendingObject == null)
        return defaultValue;

      return AdsiHelper.GetAttributeValue<T>((IADsPropertyList)extendingObject, propertyName, defaultValue);
    }

    /// <summary>
    /// Returns IADs interface of Adaxes extending object for the current object, connecting all properties from extending object.
    /// System requests Adaxes extending object properties only when this method is called.
    /// </summary>
    /// <returns></returns>
    protected IAdmTop FetchExtendingObject(string[] propertiesToLoad)
    {
      // Creates the extending object if it does not exist yet.
      return FetchExtendingObject(propertiesToLoad, true);
    }

    /// <summary>
    /// The creation parameters are built lazily through the delegate, and only when
    /// createIfNotExist is true and the fetcher needs them.
    /// </summary>
    protected internal IAdmObject FetchExtendingObject(string[] propertiesToLoad, bool createIfNotExist)
    {
      Func<CreateExtendingObjectParams> createExtendingObjectParamsFn = null;
      if (createIfNotExist)
        createExtendingObjectParamsFn = () => CreateExtendingObjectParams.Create(this);

      return ExtendingObjectFetcher.Instance.BindToExtendingObject(ObjectInfo.ObjectGuid, this.Class, propertiesToLoad, createExtendingObjectParamsFn);
    }

    /// <summary>
    /// Pairs the connector for the current server with a fresh operation context, so lambdas such
    /// as the one in RestoreInto get both in one call.
    /// </summary>
    internal T CallConnectorMethod<T>(Func<IDirectoryConnector, DirectoryConnectorOperationContext, T> fn)
    {
      var connector = this.GetDirectoryConnector();
      var context = CreateConnectorOperationContext();
      return fn(connector, context);
    }

    internal void CallConnectorMethod(Action<IDirectoryConnector, DirectoryConnectorOperationContext> action)
    {
      var connector = this.GetDirectoryConnector();
      var context = CreateConnectorOperationContext();
      action(connector, context);
    }

    /// <summary>
    /// Chosen by the server part of the current Path, so after recovery moves the object to another
    /// server, later calls use that server's connector.
    /// </summary>
    internal IDirectoryConnector GetDirectoryConnector()
    {
      return GetDirectoryConnector(ObjectInfo.Path.Server);
    }

    internal static IDirectoryConnector GetDirectoryConnector(string server)
    {
      return DirectoryConnectorProvider.Instance.GetConnector(server);
    }
    

    #region private

    /// <summary>
    /// Connector log entries are raised as this object's ExecutionEventOccur. The DN recover hook
    /// lets the connector recover when the cached DN has gone stale.
    /// </summary>
    internal DirectoryConnectorOperationContext CreateConnectorOperationContext()
    {
      return new DirectoryConnectorOperationContext
      {
        ClientContext = this.ObjectInfo.ClientContext,
        LogMessageAction = logEntry =>
        {
          ExecutionEventOccurEventArgs args = new ExecutionEventOccurEventArgs(logEntry);
          OnExecutionEventOccur(args);
        },
        DNRecover = new AdmObjectDNRecover(this)
      };
    }

    /// <summary>
    /// Relocates the object by GUID and replaces Path. The second Locate covers the case where the
    /// first returns the same path the object already had. For one error code on an
    /// application-mode server, it falls back to a forest-wide GUID search; other server kinds, or
    /// no hits, raise a no-such-object exception.
    /// </summary>
    protected void RecoverObject()
    {
      try
      {
        // if it's not AD, try to bind using one of the object attributes
        var fastResult = AdmObjectLocator.Instance.Locate(new AdsPath("Adaxes", ObjectInfo.Path.Server, ObjectInfo.ObjectGuid), null, false, null);
        if (fastResult.AdsPath.Equals(ObjectInfo.Path))
        {
          // (for NTDS.DIT objects the version above will not work well on 2008 R2 dc,
          // returning the same path as the object was bound to on previous attempt)
          fastResult = AdmObjectLocator.Instance.Locate(fastResult.AdsPath, null, false, null);
        }

        ObjectInfo.Path = fastResult.AdsPath;
      }
      catch (COMException e)
      {
        if (e.ErrorCode != ComHresult.FromWin32(8240))
          throw;

        var serverInfo = ServerInfoFactory.GetServerInfo(ObjectInfo.Path.Server) as Daldalio.Adaxes.Directory.Connectors.OnPremise.NtdsServerInfo;
        if (serverInfo == null || serverInfo.RootDse.ServerKind != NtdsServerKind.ActiveDirectoryApplicationMode)
          throw new NoSuchObjectExceptionBuilder(ObjectInfo.Path).CreateException();

        var userSpecifiedServer = new NtdsDirectoryIdentifier(ObjectInfo.Path.Server);

        var results = InterForestQueries.FindObjectsInForest(ObjectInfo.Path.Server, Criteria.Create(ObjectInfo.ObjectGuid), true, null);
        if (results.Count == 0)
          throw new NoSuchObjectExceptionBuilder(ObjectInfo.Path).CreateException();

        var actualServer = new NtdsDirectoryIdentifier(results[0].AdsPath.Server);

        // Do not save well-known port (389, 636, 3268)
        int? newPort = null;
        if (userSpecifiedServer.HasStandardPort)
          newPort = 389;
        else if (userSpecifiedServer.HasSecurePort)
          newPort = 636;
        else if (userSpecifiedServer.HasGlobalCatalogPort)
          newPort = 3268;

        ObjectInfo.Path = new AdsPath(!newPort.HasValue ? actualServer.Server : new NtdsDirectoryIdentifier(actualServer.ServerWithoutPort, newPort.Value).Server, results[0].AdsPath.Path);
      }
      // Cached values that were only loaded belong to the old location and are dropped, on both
      // this object and its pipelined wrapper. Pending modifications are kept.
      PropertyList.RemoveNotModifiedEntries();
      if (pipelinedObject != null)
        pipelinedObject.PropertyList.RemoveNotModifiedEntries();
    }

    /// <summary>
    /// Copies the delegate to a local first, so an unsubscribe on another thread between the check
    /// and the call cannot cause a null invocation.
    /// </summary>
    protected virtual void OnRefreshProperties(RefreshPropertiesEventArgs args)
    {
      EventHandler<RefreshPropertiesEventArgs> temp = RefreshProperties;
      if (temp != null)
        temp.Invoke(this, args);
    }

    /// <summary>
    /// Also used by handlers, the SMS worker and SendMail. A null argument is rejected even when
    /// nobody is subscribed.
    /// </summary>
    protected internal virtual void OnExecutionEventOccur(ExecutionEventOccurEventArgs args)
    {
      if (args == null)
        throw new ArgumentNullException(nameof(args));

      EventHandler<ExecutionEventOccurEventArgs> temp = ExecutionEventOccur;
      if (temp != null)
        temp.Invoke(this, args);
    }

    /// <summary>
    /// Returns at once unless the object is fast-bound. It locates the path using a copy of the
    /// client context without ADS_FAST_BIND, asking for objectGuid and objectClass. It then clears
    /// the flag on the object's own context, and parses the result into the cache, so objectClass
    /// becomes cached.
    /// </summary>
    internal void EnsureObjectIsNotFastBound()
    {
      if (!ObjectInfo.IsFastBound)
      {
        return;
      }

      ClientContext context = new ClientContext(ObjectInfo.ClientContext);
      context.AuthOptions = ObjectInfo.ClientContext.AuthOptions & ~ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND;
      var result = AdmObjectLocator.Instance.Locate(ObjectInfo.Path, context, pipelinedObject != null, "objectGuid", ActiveDirectorySchema.Attributes.ObjectClass);

      // A RootDSE result is rebuilt from namespace, server and "RootDSE", so non-directory paths
      // keep that form instead of taking the located path.
      if (result.AdsPath.PathType == AdsPathType.RootDse)
      {
        ObjectInfo.Path = new AdsPath(result.AdsPath.Namespace, result.AdsPath.Server, "RootDSE"); // for non-AD objects Path should be preserved
      }
      else
      {
        ObjectInfo.Path = result.AdsPath;
      }
      if (result.Properties.Contains("objectGuid")) // binary guid 
      {
        // objectGuid arrives as raw bytes, and the first value becomes the Guid. Without it the
        // GUID is Guid.Empty.
        ObjectInfo.ObjectGuid = new Guid((byte[])result.Properties["objectGuid"].Values[0]);
      }
      else
      {
        ObjectInfo.ObjectGuid = Guid.Empty;
      }

      ObjectInfo.ClientContext.AuthOptions = ObjectInfo.ClientContext.AuthOptions & ~ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND;

      ParseSearchResultEntry(result, null);
    }

    /// <summary>
    /// Runs only for four specific error codes. Each written name is looked up in the schema:
    /// unknown names go to notFound. Known names that are not writable go to nonWritable, checked
    /// with CanWriteOnCreate on create and CanWrite on modify. Each non-empty group produces one
    /// warning event, using the singular template for one name and a joined list for several.
    /// </summary>
    private void AddWarningsOnSetInfoException(COMException e, bool create, string[] modifiedAttributeNames)
    {
      if (e.ErrorCode == ComHresult.FromWin32(8202) ||
        e.ErrorCode == ComHresult.FromWin32(8245) ||
        e.ErrorCode == ComHresult.FromWin32(8239) ||
        e.ErrorCode == ComHresult.FromWin32(8311))
      {
        var notFound = new List<string>();
        var nonWritable = new List<string>();

        foreach (var attributeName in modifiedAttributeNames)
        {
          AttributeType attr = ((IDirectorySchema)ServiceDirectorySchemaProvider.Schema).TryGetAttributeType(attributeName);

          if (attr == null)
          {
            notFound.Add(attributeName);
          }
          else if (!(create ? attr.CanWriteOnCreate : attr.CanWrite))
          {
            // do not list objectClass as being system only, this was introduced for setting it on create
            if (!StringComparer.OrdinalIgnoreCase.Equals(ActiveDirectorySchema.Attributes.ObjectClass, attributeName) || this.ObjectInfo.Bound)
            {
              nonWritable.Add(attributeName);
            }
          }
        }

        if (notFound.Count > 0 || nonWritable.Count > 0)
        {
          // Reading Class can itself fail with a COM error, for example when the object was never
          // created. The display-name lookup then uses top.
          string objectClass;
			    try
			    {
				    objectClass = this.Class;
			    }
			    catch (COMException)
			    {
				    objectClass = ActiveDirectorySchema.Classes.Top;
			    }

          if (notFound.Count > 0)
          {
            for (int i = 0; i < notFound.Count; i++)
            {
              notFound[i] = PropertyNameHelper.GetDisplayName(notFound[i], objectClass, ServiceContext.Instance, null);
            }

            string message;
            if (notFound.Count == 1)
            {
              message = string.Format(CultureInfo.CurrentCulture, AdsiStrings.WarningPropertyIsNotInSchemaTemplate, notFound[0]);
            }
            else
            {
              message = string.Format(CultureInfo.CurrentCulture, AdsiStrings.WarningPropertiesAreNotInSchemaTemplate, FormattedMessageUtils.FormatItemsWithAndTemplate(notFound, false));
            }

            var entry = new AdmExecutionLogEntry(ServiceResult.S_FALSE, MessageType.Warning, message, null);
            OnExecutionEventOccur(new ExecutionEventOccurEventArgs(entry));
          }

          if (nonWritable.Count > 0)
          {
            for (int i = 0; i < nonWritable.Count; i++)
            {
              nonWritable[i] = PropertyNameHelper.GetDisplayName(nonWritable[i], objectClass, ServiceContext.Instance, null);
            }

            string message;
            if (nonWritable.Count == 1)
            {
              message = string.Format(CultureInfo.CurrentCulture, AdsiStrings.WarningPropertySystemOnlyTemplate, nonWritable[0]);
            }
            else
            {
              message = string.Format(CultureInfo.CurrentCulture, AdsiStrings.WarningPropertiesSystemOnlyTemplate, FormattedMessageUtils.FormatItemsWithAndTemplate(nonWritable, false));
            }

            var entry = new AdmExecutionLogEntry(ServiceResult.S_FALSE, MessageType.Warning, message, null);
            OnExecutionEventOccur(new ExecutionEventOccurEventArgs(entry));
          }
        }
      }
    }

    /// <summary>
    /// Only one error code is handled. The builder returns null when it cannot point at an
    /// out-of-forest reference, and the caller then rethrows the original. Otherwise the new
    /// exception keeps the original code and wraps the original as inner exception.
    /// </summary>
    private DirectoryComException CorrectSetInfoException(COMException originalException, string[] modifiedAttributeNames)
    {
      if (originalException.ErrorCode == ComHresult.FromWin32(8239))
      {
        var builder = new InvalidReferenceExceptionMessageBuilder(this);

        string message = builder.BuildMessage(modifiedAttributeNames);
        if (message == null)
          return null;

        return new DirectoryComException(message, originalException.ErrorCode, originalException);
      }

      return null;
    }

    /// <summary>
    /// Each property's values are converted by its ADs type and stored as loaded, replacing any
    /// cached entry. A non-null dictionary limits storage to its keys. Requested names the search
    /// did not return get an empty ADSTYPE_UNKNOWN entry. Example: requesting only "mail" on an
    /// object without mail caches an empty "mail" entry.
    /// </summary>
    private void ParseSearchResultEntry(AdmSearchResult entry, Dictionary<string, string> propertiesToAdd)
    {
          foreach (AdmSearchResultProperty property in (IEnumerable)entry)
          {
        if (propertiesToAdd == null || propertiesToAdd.ContainsKey(property.Name))
        {
              AdsType adsType = AdsType.GetAdsType(property.AdsType);
          object[] values = new object[property.Values.Count];
              for (int i = 0; i < property.Values.Count; i++)
              {
            values[i] = adsType.PrepareForPropertyCache(property.Values[i]);
              }

          PropertyList.SetEntryWithoutCloning(new AdsPropertyEntry(property.Name, property.AdsType, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT, values));
        }
      }

      // some extra logic for 'propertiesToAdd' passed by GetInfo()
      if (propertiesToAdd == null)
        return;

      foreach (var propertyPair in propertiesToAdd)
      {
        if (!AdmPropertyList.IsEntryInCache(PropertyList, propertyPair.Key))
        {
          // No need to store the result, because later we query entire directory and do not use
          // PropertyList.GetEntryWithoutCloning() as required properties' source.
          PropertyList.SetEntryWithoutCloning(new AdsPropertyEntry(propertyPair.Key, ADSTYPEENUM.ADSTYPE_UNKNOWN, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT, Array.Empty<object>()));
        }
      }
    }

    /// <summary>
    /// Relays script events to this object's subscribers. It is unsubscribed in RunScript's finally
    /// block.
    /// </summary>
    private void ExecuteScriptContext_ExecutionEventOccur(object sender, ExecutionEventOccurEventArgs args)
    {
      OnExecutionEventOccur(args);
    }
    #endregion
    #endregion //Internal API

    /// <summary>
    /// Mutable holder for the three settable ADSI options. WriteXml writes the values, and ReadXml
    /// restores them into a new instance.
    /// </summary>
    private class AdsObjectOptions
    {
      private ADS_CHASE_REFERRALS_ENUM chaseReferrals;
      private int pageSize;
      private ADS_SECURITY_INFO_ENUM securityInfo;

      public AdsObjectOptions()
      {
        chaseReferrals = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
        pageSize = 99;
        securityInfo = ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_OWNER | ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_GROUP | ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_DACL;
      }

      public ADS_CHASE_REFERRALS_ENUM ChaseReferrals
      {
        get { return chaseReferrals; }
        set { chaseReferrals = value; }
      }

      public int PageSize
      {
        get { return pageSize; }
        set { pageSize = value; }
      }

      public ADS_SECURITY_INFO_ENUM SecurityInfo
      {
        get { return securityInfo; }
        set { securityInfo = value; }
      }
    }

    /// <summary>
    /// Builds a message naming modified DN-valued properties whose values lie outside the object's
    /// managed forest. It returns null when the domain or forest cannot be resolved, or when no
    /// such property is found.
    /// </summary>
    class InvalidReferenceExceptionMessageBuilder
    {
      private readonly AdmObject currentObject;

      public InvalidReferenceExceptionMessageBuilder(AdmObject currentObject)
      {
        this.currentObject = currentObject;
      }

      public string BuildMessage(string[] modifiedAttributeNames)
      {
        ManagedForest managedForest;
        // The domain comes from the object's DN. An empty result, an unknown domain, or the
        // absence of managed domains or forests means no better message can be built.
        try
        {
          string domainName = AdsiHelper.GetObjectDomain(currentObject.ObjectInfo.DN);
          if (string.IsNullOrEmpty(domainName))
            return null;

          managedForest = ManagedDomainServices.GetManagedForest(ManagedDomainServices.GetManagedDomain(domainName).ForestName);
        }
        catch (InvalidDomainException)
        {
          return null;
        }
        catch (InvalidOperationException)
        {
          // probably no managed domains or forests, can not help
          return null;
        }

        // only display errors for DN-Syntaxed properties

        var invalidAttributeNames = GetDNAttributeNamesWithInvalidValues(modifiedAttributeNames, managedForest);
        if (invalidAttributeNames.Count == 0)
          return null;

        // As in AddWarningsOnSetInfoException, a COM error reading Class is tolerated. Here the
        // class becomes null for the display-name lookup.
        string objectClass;
			  try
			  {
				  objectClass = currentObject.Class;
			  }
			  catch (COMException)
			  {
				  objectClass = null;
			  }

        // Example with raw names manager, secretary and assistant: attrNames becomes "'manager',
        // 'secretary'" and lastAttrName is "assistant", each replaced by its display name. With
        // two names, the first is quoted with no comma and the second is passed separately.
        if (invalidAttributeNames.Count == 1)
        {
          return string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorObjectForPropertyForestTemplate,
            PropertyNameHelper.GetDisplayName(invalidAttributeNames[0], objectClass, ServiceContext.Instance, null), managedForest.Name);
        }
        else
        {
          StringBuilder attrNames = new StringBuilder();
          for (int i = 0; i < invalidAttributeNames.Count - 1; i++)
          {
            attrNames.Append("'");
            attrNames.Append(PropertyNameHelper.GetDisplayName(invalidAttributeNames[i], objectClass, ServiceContext.Instance, null));
            attrNames.Append("'");
            if (i < invalidAttributeNames.Count - 2)
              attrNames.Append(", ");
          }

          string lastAttrName = PropertyNameHelper.GetDisplayName(invalidAttributeNames[invalidAttributeNames.Count - 1], objectClass, ServiceContext.Instance, null);

          return string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorObjectsForPropertyForestTemplate, attrNames, lastAttrName, managedForest.Name);
        }
      }

      /// <summary>
      /// Skips attributes that are not DN syntax or are unknown to the schema, are not cached, or
      /// are not being appended or updated. Each value that parses as a DN is checked: its domain
      /// is compared case-insensitively against all domains of the forest. The name is added once
      /// for each value outside the forest.
      /// </summary>
      private List<string> GetDNAttributeNamesWithInvalidValues(string[] modifiedAttributeNames, ManagedForest managedForest)
      {
        var invalidAttributeNames = new List<string>();

        foreach (string attributeName in modifiedAttributeNames)
        {
          try
          {
            if (!((IDirectorySchema)ServiceDirectorySchemaProvider.Schema).GetAttributeType(attributeName).Syntax.Type.IsDNSyntax())
              continue;
          }
          catch (DirectorySchemaItemNotFoundException)
          {
            continue;
          }

          if (!currentObject.PropertyList.ContainsEntry(attributeName))
            continue;

          AdsPropertyEntry entry = currentObject.PropertyList.GetEntryWithoutCloning(attributeName);
          if (entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND && entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
            continue;

          foreach (string value in entry.ExtractRawValues<string>(false))
          {
            DN valueAsDN;
            try
            {
              valueAsDN = new DN(value);
            }
            catch (InvalidDNException)
            {
              continue;
            }

            string valueObjectDomain = AdsiHelper.GetObjectDomain(valueAsDN);
            bool domainIsFromForest = false;
            foreach (string domainName in managedForest.AllDomainNames)
            {
              if (StringComparer.OrdinalIgnoreCase.Equals(valueObjectDomain, domainName))
              {
                domainIsFromForest = true;
                break;
              }
            }

            if (!domainIsFromForest)
            {
              invalidAttributeNames.Add(attributeName);
            }
          }
        }

        return invalidAttributeNames;
      }

    }

    /// <summary>
    /// Turns a single-value UPDATE of the object's RDN attribute or of name into a rename. Only DN
    /// paths are handled. Both modifications are removed from the write, and if both are present,
    /// name wins because it is checked second. Bound objects are moved in the directory. For
    /// objects not yet created, the pending DN is rewritten. Example: pending CN=Old,OU=X with name
    /// "New" becomes CN=New,OU=X.
    /// </summary>
    class NamePropertyHandler : CustomPropertyHandler
    {
      public override IEnumerable<string> GetPropertyNames()
      {
        return null;
      }

      public override void PrepareRead(ReadPropertiesContext context)
      {
      }

      public override void ReadProperties(ReadPropertiesContext context)
      {
      }

      public override void PrepareWrite(WritePropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));

        if (context.TargetObject.ObjectInfo.Path.PathType != AdsPathType.DN)
          return;

        // if object has defined a naming attribute (RDN), and this attribute has been modified
        // then rename the object

        Ldap.DN dn = context.TargetObject.ObjectInfo.DN;
        string rdnType = dn.Leaf.Type;
        if (string.IsNullOrEmpty(rdnType))
          return;

        string renameTo = null;
        
        PropertyModification rdnModify;
        if (context.PropertiesToWrite.TryGetValue(rdnType, out rdnModify) && rdnModify.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE && rdnModify.Values.Count == 1)
        {
          // rename object as well, because AD doesn't do that when modifying RDN attributes
          renameTo = rdnModify.GetValue<string>();
          context.PropertiesToWrite.Remove(rdnType);
        }

        PropertyModification nameModify;
        if (context.PropertiesToWrite.TryGetValue(ActiveDirectorySchema.Attributes.Name, out nameModify) && nameModify.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE && nameModify.Values.Count == 1)
        {
          renameTo = nameModify.GetValue<string>();
          context.PropertiesToWrite.Remove(ActiveDirectorySchema.Attributes.Name);
        }

        // Example: an UPDATE of name to an empty string leaves renameTo empty, so no rename
        // happens, and the name modification has still been removed.
        if (!string.IsNullOrEmpty(renameTo))
        {
          if (context.TargetObject.ObjectInfo.Bound)
          {
            RenameObject(renameTo, context);

            // rename changed the DN of the object, Path will be updated later lazily,
            // but the Path cached in DN object has become invalid - need to reset it
            context.ExtraPropertiesToReset.Add(ActiveDirectorySchema.Attributes.DistinguishedName);
          }
          else
          {
            // still not created - change RDN to 'renameTo' in the pending DN
            Rdn newRdn = new Rdn(rdnType, renameTo);
            dn = dn.Parent;
            dn.AddLeaf(newRdn);
            context.TargetObject.ObjectInfo.Path = new AdsPath(context.TargetObject.ObjectInfo.Path.Server, dn.ToString());

            // update original modification as well
            if (context.PropertiesToWrite.ContainsKey(rdnType))
            {
              context.PropertiesToWrite[rdnType] = new PropertyModification(rdnType, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, renameTo);
            }
          }
        }
      }

      public override void WriteProperties(WritePropertiesContext context)
      {
      }

      /// <summary>
      /// Refreshes the path first, so the move starts from the current DN. The parent is bound and
      /// MoveHere is called with an RDN built from the RDN attribute in the object class's schema.
      /// A path without a parent fails with E_INVALIDARG.
      /// </summary>
      static void RenameObject(string newName, WritePropertiesContext context)
      {
        context.TargetObject.UpdateAdsPath();

        AdsPath parentPath = context.TargetObject.ObjectInfo.Path.GetParent();
        if (parentPath == null)
          throw new ComExceptionBuilder(ComHresult.E_INVALIDARG, null).CreateException();

        Interop.Adsi.IADsContainer parent = (Interop.Adsi.IADsContainer)AdmObjectBinder.BindToObject(parentPath);
                
        string rdnAttrName = ServiceDirectorySchemaProvider.Schema.GetObjectClass(context.TargetObject.Class).RdnAttribute.ItemName;
        Rdn newRdn = new Rdn(rdnAttrName, newName);
        parent.MoveHere(context.TargetObject.ObjectInfo.Path.ToString(), newRdn.ToString());
      }
    }

    /// <summary>
    /// Computed on each read from the current UTC time. It is never written to the directory.
    /// </summary>
    class AdmCurrentDateTimePropertyHandler : SingleCustomPropertyHandler
    {
      public AdmCurrentDateTimePropertyHandler()
        : base(AdaxesSchema.Attributes.Adm.CurrentDateTime, true, ADSTYPEENUM.ADSTYPE_LARGE_INTEGER)
      {
      }

      protected override object[] FetchPropertyValues(ReadPropertiesContext context)
      {
        return new object[] { CurrentDateTime };
      }
    }

    /// <summary>
    /// Next's upper bound is exclusive, so values range from 1 to 2147483646.
    /// </summary>
    class AdmRandomIntegerPropertyHandler : SingleCustomPropertyHandler
    {
      public AdmRandomIntegerPropertyHandler()
        : base(AdaxesSchema.Attributes.Adm.RandomInteger, true, ADSTYPEENUM.ADSTYPE_INTEGER)
      {
      }

      protected override object[] FetchPropertyValues(ReadPropertiesContext context)
      {
        return new object[] { new Random(DateTime.Now.Millisecond).Next(1, int.MaxValue) };
      }
    }

    /// <summary>
    /// Each read gets a new string, with the generator given the upper-case, lower-case and digit
    /// character sets.
    /// </summary>
    class AdmRandomStringPropertyHandler : SingleCustomPropertyHandler
    {
      public AdmRandomStringPropertyHandler()
        : base(AdaxesSchema.Attributes.Adm.RandomString, true, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING)
      {
      }

      protected override object[] FetchPropertyValues(ReadPropertiesContext context)
      {
        return new object[] { GenerateRandomString(AdmRandomStringLength) };
      }

      static string GenerateRandomString(int length)
      {
        return PasswordGenerator.Generate(length, length, "ABCDEFGHIJKLMNOPQRSTUVWXYZ", "abcdefghijklmnopqrstuvwxyz", null, "0123456789", null);
      }
    }

    /// <summary>
    /// These values describe the user in the client context's access token, not the target object.
    /// PrepareRead takes the requested names out of the explicit request, so the directory search
    /// does not ask for them. It saves them as a case-insensitive set for ReadProperties.
    /// </summary>
    class InitiatorPropertiesHandler : ExternalObjectPropertiesHandler
    {
      static readonly string[] allProperties = new[]
      {
        AdaxesSchema.Attributes.Adm.InitiatorDN,
        AdaxesSchema.Attributes.Adm.InitiatorSid,
        AdaxesSchema.Attributes.Adm.InitiatorGuid,
        AdaxesSchema.Attributes.Adm.InitiatorUserName,
        AdaxesSchema.Attributes.Adm.InitiatorParentDN,
        AdaxesSchema.Attributes.Adm.InitiatorDomainDN,
        AdaxesSchema.Attributes.Adm.InitiatorFirstName,
        AdaxesSchema.Attributes.Adm.InitiatorLastName,
        AdaxesSchema.Attributes.Adm.InitiatorFullName,
        AdaxesSchema.Attributes.Adm.InitiatorEmail,
        AdaxesSchema.Attributes.Adm.InitiatorMobile,
        AdaxesSchema.Attributes.Adm.InitiatorDisplayName,
        AdaxesSchema.Attributes.Adm.InitiatorPhone,
      };

      public override IEnumerable<string> GetPropertyNames()
      {
        return allProperties;
      }

      public override void PrepareRead(ReadPropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));

        HashSet<string> loadNow = null;
        foreach (string attrName in allProperties)
        {
          if (context.ExplicitlyRequestedProperties.ContainsKey(attrName))
          {
            if (loadNow == null)
              loadNow = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            loadNow.Add(attrName);

            context.ExplicitlyRequestedProperties.Remove(attrName);
          }
        }

        if (loadNow != null)
        {
          context.SaveCustomPropertyHandlerState(this, loadNow);
        }
      }

      /// <summary>
      /// Without a client context nothing is cached. The SID comes straight from the token. The
      /// other values need the initiator object: its attributes are loaded in one GetInfoEx and
      /// then copied into the target's cache as loaded entries. If GetInitiator returns null, only
      /// the SID entry is written.
      /// </summary>
      public override void ReadProperties(ReadPropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));

        if (context.TargetObject.ObjectInfo.ClientContext == null)
          return; // no client context, no initiator, leave properties as is

        HashSet<string> loadNow = (HashSet<string>)context.LoadCustomPropertyHandlerState(this);
        if (loadNow == null)
          return;

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorSid))
        {
          string strSid = context.TargetObject.ObjectInfo.ClientContext.AccessToken.UserSid.ToString();
          AdsPropertyEntry entry = new AdsPropertyEntry(AdaxesSchema.Attributes.Adm.InitiatorSid, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT, strSid);
          context.TargetObject.PropertyList.SetEntryWithoutCloning(entry);
        }

        // Maps each requested initiator property to the initiator's own attribute, so a single
        // read fetches all of them.
        List<string> attrNames = new List<string>();

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorFirstName))
          attrNames.Add(ActiveDirectorySchema.Attributes.GivenName);
        
        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorLastName))
          attrNames.Add(ActiveDirectorySchema.Attributes.Sn);

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorFullName))
          attrNames.Add(ActiveDirectorySchema.Attributes.Cn);

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorEmail))
          attrNames.Add(ActiveDirectorySchema.Attributes.Mail);
        
        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorMobile))
          attrNames.Add(GetMobilePropertyName());

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorDisplayName))
          attrNames.Add(ActiveDirectorySchema.Attributes.DisplayName);

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorPhone))
          attrNames.Add(ActiveDirectorySchema.Attributes.TelephoneNumber);

        IAdmObject initiator = GetInitiator(context.TargetObject);
        if (initiator == null)
          return;

        ((IAdmTop)initiator).UpdateAdsPath();
        if (attrNames.Count > 0)
          ((Interop.Adsi.IADs)initiator).GetInfoEx(attrNames.ToArray(), 0);

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorGuid))
        {
          string strGUID = initiator.ObjectInfo.ObjectGuid.ToString("B", CultureInfo.InvariantCulture);
          AdsPropertyEntry entry = new AdsPropertyEntry(AdaxesSchema.Attributes.Adm.InitiatorGuid, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT, strGUID);
          context.TargetObject.PropertyList.SetEntryWithoutCloning(entry);
        }

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorDN))
        {
          string strDN = initiator.ObjectInfo.DN.ToString();
          AdsPropertyEntry entry = new AdsPropertyEntry(AdaxesSchema.Attributes.Adm.InitiatorDN, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT, strDN);
          context.TargetObject.PropertyList.SetEntryWithoutCloning(entry);
        }

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorUserName))
        {
          // Falls back to the client context's user name when no domain-qualified name can be
          // built from the initiator.
          string username = AdsiHelper.GetUsernameWithDomainName(initiator);
          if (string.IsNullOrEmpty(username))
            username = context.TargetObject.ObjectInfo.ClientContext.Username;

          AdsPropertyEntry entry = new AdsPropertyEntry(AdaxesSchema.Attributes.Adm.InitiatorUserName, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT, username);
          context.TargetObject.PropertyList.SetEntryWithoutCloning(entry);
        }

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorParentDN))
        {
          string strParentDN = AdsiHelper.GetObjectParent(initiator.ObjectInfo.DN).ToString();
          AdsPropertyEntry entry = new AdsPropertyEntry(AdaxesSchema.Attributes.Adm.InitiatorParentDN, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT, strParentDN);
          context.TargetObject.PropertyList.SetEntryWithoutCloning(entry);
        }

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorDomainDN))
        {
          string strPartitionDN = AdsiHelper.GetObjectPartitionDN(initiator.ObjectInfo.DN).ToString();
          AdsPropertyEntry entry = new AdsPropertyEntry(AdaxesSchema.Attributes.Adm.InitiatorDomainDN, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT, strPartitionDN);
          context.TargetObject.PropertyList.SetEntryWithoutCloning(entry);
        }

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorFirstName))
          FetchExternalObjectPropertyValue(initiator, context, ActiveDirectorySchema.Attributes.GivenName, AdaxesSchema.Attributes.Adm.InitiatorFirstName);

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorLastName))
          FetchExternalObjectPropertyValue(initiator, context, ActiveDirectorySchema.Attributes.Sn, AdaxesSchema.Attributes.Adm.InitiatorLastName);

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorFullName))
          FetchExternalObjectPropertyValue(initiator, context, ActiveDirectorySchema.Attributes.Cn, AdaxesSchema.Attributes.Adm.InitiatorFullName);

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorEmail))
          FetchExternalObjectPropertyValue(initiator, context, ActiveDirectorySchema.Attributes.Mail, AdaxesSchema.Attributes.Adm.InitiatorEmail);

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorMobile))
          FetchExternalObjectPropertyValue(initiator, context, GetMobilePropertyName(), AdaxesSchema.Attributes.Adm.InitiatorMobile);

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorDisplayName))
          FetchExternalObjectPropertyValue(initiator, context, ActiveDirectorySchema.Attributes.DisplayName, AdaxesSchema.Attributes.Adm.InitiatorDisplayName);

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.InitiatorPhone))
          FetchExternalObjectPropertyValue(initiator, context, ActiveDirectorySchema.Attributes.TelephoneNumber, AdaxesSchema.Attributes.Adm.InitiatorPhone);
      }

      public override void PrepareWrite(WritePropertiesContext context)
      {
        // no-op
      }

      /// <summary>
      /// The initiator is bound only when some initiator property is cached on the target, which
      /// keeps writes without them free of that lookup.
      /// </summary>
      public override void WriteProperties(WritePropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));

        if (ExternalObjectPropertiesHandler.DoesAnyPropertyExist(context.TargetObject.PropertyList, allProperties))
        {
          IAdmObject initiator = GetInitiator(context.TargetObject);

          if (initiator != null && AdsiHelper.IsEqualObject(context.TargetObject, initiator))
          {
            // if item is being created by current administrator for self, remove Initiator-* property entries from cache,
            // subsequent reads will load them from Active Directory
            ExternalObjectPropertiesHandler.RemoveAllProperties(context.TargetObject.PropertyList, allProperties);
          }
        }
      }
    }

    /// <summary>
    /// Parent and domain values come from the object's DN alone, except for the parent display
    /// name, which may need a bind. PrepareRead follows the same take-and-save pattern as the
    /// initiator handler.
    /// </summary>
    class ParentPropertiesHandler : ExternalObjectPropertiesHandler
    {
      static readonly string[] allProperties = new[]
      {
        AdaxesSchema.Attributes.Adm.ParentName,
        AdaxesSchema.Attributes.Adm.ParentDisplayName,
        AdaxesSchema.Attributes.Adm.ParentDN,
        AdaxesSchema.Attributes.Adm.DomainDN
      };

      public override IEnumerable<string> GetPropertyNames()
      {
        return allProperties;
      }

      public override void PrepareRead(ReadPropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));

        HashSet<string> loadNow = null;
        foreach (string attrName in allProperties)
        {
          if (context.ExplicitlyRequestedProperties.ContainsKey(attrName))
          {
            if (loadNow == null)
              loadNow = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            loadNow.Add(attrName);

            context.ExplicitlyRequestedProperties.Remove(attrName);
          }
        }

        if (loadNow != null)
        {
          context.SaveCustomPropertyHandlerState(this, loadNow);
        }
      }

      public override void ReadProperties(ReadPropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));

        HashSet<string> loadNow = (HashSet<string>)context.LoadCustomPropertyHandlerState(this);
        if (loadNow == null)
          return;

        if (context.TargetObject == null)
          return;
        if (context.TargetObject.ObjectInfo == null)
          return;

        // Refreshes the path first, so values reflect a rename or move. Only DN paths are handled,
        // and any other path type leaves the properties uncached.
        context.TargetObject.UpdateAdsPath();

        AdsPath adsPath = context.TargetObject.ObjectInfo.Path;
        if (adsPath == null)
          return;

        if (adsPath.PathType == AdsPathType.Guid)
          return; // can not handle nonLDAP paths 

        if (adsPath.PathType != AdsPathType.DN)
          return;

        DN currentObjectDN = new DN(adsPath.DN);
        DN parentDN = currentObjectDN.Parent;

        // Walks up until the leaf RDN type is DC. Example: CN=Jo,OU=Sales,DC=corp,DC=local yields
        // DC=corp,DC=local. If no DC component exists, the walk ends at an empty DN and the entry
        // is cached with no values.
        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.DomainDN))
        {
          DN priorComponentDN = currentObjectDN;
          for (; priorComponentDN.Rdns.Count > 0; priorComponentDN = priorComponentDN.Parent)
          {
            if (StringComparer.OrdinalIgnoreCase.Equals(priorComponentDN.Leaf.Type, ActiveDirectorySchema.Attributes.DC))
              break;
          }

          string strPartitionDN = priorComponentDN.ToString();

          AdsPropertyEntry entry = new AdsPropertyEntry(AdaxesSchema.Attributes.Adm.DomainDN, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT,
            !string.IsNullOrEmpty(strPartitionDN) ? new object[] { strPartitionDN } : Array.Empty<object>());

          context.TargetObject.PropertyList.SetEntryWithoutCloning(entry);
        }

        // A domain root has no parent, so the three parent properties stay uncached. DomainDN was
        // already set above.
        if (AdsiHelper.IsDomainDN(currentObjectDN))
          return; // domain does not have parent

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.ParentName))
        {
          // Example: parent OU=Sales,DC=corp,DC=local gives "Sales", while a domain parent gives
          // its DNS-style name extracted from the DN.
          string parentName = AdsiHelper.IsDomainDN(parentDN) ? Transform.ExtractDomainNameFromDN(parentDN) : parentDN.Leaf.Value;
          AdsPropertyEntry entry = new AdsPropertyEntry(AdaxesSchema.Attributes.Adm.ParentName, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT, parentName);
          context.TargetObject.PropertyList.SetEntryWithoutCloning(entry);
        }

        // Tried in order: the managed-forest domain name when it differs from the DN-derived name,
        // then the parent's displayName with COM errors ignored, then the container name.
        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.ParentDisplayName))
        {
          string parentDisplayName = null;

          // parent display name is based on managed forest info
          if (AdsiHelper.IsDomainDN(parentDN))
          {
            string domainName = DisplayNameBuilder.GetDomainName(parentDN, ServiceContext.Instance);
            if (domainName != Transform.ExtractDomainNameFromDN(parentDN))
              parentDisplayName = domainName;
          }

          if (parentDisplayName == null)
          {
            // try get parent's display name
            try
            {
              var parentObject = AdmObjectBinder.BindToParent(adsPath, null, false, ActiveDirectorySchema.Attributes.DisplayName);
              if (parentObject != null)
              {
                parentDisplayName = AdsiHelper.GetAttributeValue<string>(parentObject as IADsPropertyList, ActiveDirectorySchema.Attributes.DisplayName, null);
              }
            }
            catch (COMException)
            {
            }
          }
          
          if (parentDisplayName == null)
          {
            // fall-back: container name should be reasonable as a display name in all other cases 
            parentDisplayName = DisplayNameBuilder.GetNameOnly(parentDN, ServiceContext.Instance);
          }

          AdsPropertyEntry entry = new AdsPropertyEntry(AdaxesSchema.Attributes.Adm.ParentDisplayName, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT, parentDisplayName);
          context.TargetObject.PropertyList.SetEntryWithoutCloning(entry);
        }

        if (loadNow.Contains(AdaxesSchema.Attributes.Adm.ParentDN))
        {
          AdsPropertyEntry entry = new AdsPropertyEntry(AdaxesSchema.Attributes.Adm.ParentDN, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT, parentDN.ToString());
          context.TargetObject.PropertyList.SetEntryWithoutCloning(entry);
        }
      }

      public override void PrepareWrite(WritePropertiesContext context)
      {
        // no-op
      }

      public override void WriteProperties(WritePropertiesContext context)
      {
        // no-op
      }
    }

    /// <summary>
    /// Returns null when there is no default web service or it has no base URI.
    /// </summary>
    class AdmWebInterfaceUrlPropertyHandler : SingleCustomPropertyHandler
    {
      public AdmWebInterfaceUrlPropertyHandler()
        : base(AdaxesSchema.Attributes.Adm.WebInterfaceUrl, true, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING)
      {
      }

      protected override object[] FetchPropertyValues(ReadPropertiesContext context)
      {
        WebUIService service = WebUIService.DefaultService;
        if (service == null || service.ApplicationBaseUri == null)
          return null;

        return new object[] { service.ApplicationBaseUri.ToString() };
      }
    }

    /// <summary>
    /// Holds GUIDs as byte arrays. One instance is registered for direct membership and one for all
    /// memberships. Unbound objects, or objects in no groups, get null.
    /// </summary>
    class MemberOfGuidPropertyHandler : SingleCustomPropertyHandler
    {
      private readonly bool directOnly;

      public MemberOfGuidPropertyHandler(string propertyName, bool directOnly)
        : base(propertyName, true, ADSTYPEENUM.ADSTYPE_OCTET_STRING)
      {
        this.directOnly = directOnly;
      }

      protected override object[] FetchPropertyValues(ReadPropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));
        if (!context.TargetObject.ObjectInfo.Bound)
          return null;

        Guid[] parentGroups = context.TargetObject.GetParentGroupGuids(directOnly);
        if (parentGroups.Length == 0)
          return null;

        object[] memberOfGuids = new object[parentGroups.Length];
        int index = 0;
        foreach (var group in parentGroups)
        {
          memberOfGuids[index] = group.ToByteArray();
          index++;
        }

        return memberOfGuids;
      }
    }

    /// <summary>
    /// A failure to refresh the path is ignored, and the walk starts from the cached path. Parents
    /// are bound one by one until BindToParent returns null, so the GUIDs run from the nearest
    /// parent upward.
    /// </summary>
    class AdmAncestorsGuidPropertyHandler : SingleCustomPropertyHandler
    {
      public AdmAncestorsGuidPropertyHandler()
        : base(AdaxesSchema.Attributes.Adm.AncestorsGuid, true, ADSTYPEENUM.ADSTYPE_OCTET_STRING)
      {
      }

      protected override object[] FetchPropertyValues(ReadPropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));
        if (!context.TargetObject.ObjectInfo.Bound)
          return null;

        List<object> guids = new List<object>();
        IAdmObject parent = context.TargetObject;
        try
        {
          ((IAdmTop)parent).UpdateAdsPath();
        }
        catch (COMException)
        {
        }

        while (true)
        {
          parent = AdmObjectBinder.BindToParent(parent.ObjectInfo.Path);
          if (parent == null)
            break;

          guids.Add(parent.ObjectInfo.ObjectGuid.ToByteArray());
        }

        if (guids.Count == 0)
          return null;

        return guids.ToArray();
      }
    }

    /// <summary>
    /// Unbound objects get null. Bound objects get the DNs of the role assignments that apply to
    /// them.
    /// </summary>
    class AdmEffectiveRoleAssignmentsPropertyHandler : SingleCustomPropertyHandler
    {
      public AdmEffectiveRoleAssignmentsPropertyHandler()
        : base(AdaxesSchema.Attributes.Adm.EffectiveRoleAssignments, true, ADSTYPEENUM.ADSTYPE_DN_STRING)
      {
      }

      protected override object[] FetchPropertyValues(ReadPropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));
        if (!context.TargetObject.ObjectInfo.Bound)
          return null;

        return AdsiHelper.ExtractSearchResultDNs(AccessControlQueries.GetEffectiveRoleAssignments(context.TargetObject, null));
      }
    }

    /// <summary>
    /// The query asks for no attributes, because only the DNs of the matching rules are kept.
    /// </summary>
    class AdmEffectiveBusinessRulesPropertyHandler : SingleCustomPropertyHandler
    {
      public AdmEffectiveBusinessRulesPropertyHandler()
        : base(AdaxesSchema.Attributes.Adm.EffectiveBusinessRules, true, ADSTYPEENUM.ADSTYPE_DN_STRING)
      {
      }

      protected override object[] FetchPropertyValues(ReadPropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));
        if (!context.TargetObject.ObjectInfo.Bound)
          return null;

        return AdsiHelper.ExtractSearchResultDNs(BusinessRuleQueries.GetEffectiveRules(context.TargetObject, new[] { AdmDirectorySearcher.NoAttributesOid }));
      }
    }

    /// <summary>
    /// Same pattern as business rules: DNs only, and null for unbound objects.
    /// </summary>
    class AdmEffectivePropertyPatternsPropertyHandler : SingleCustomPropertyHandler
    {
      public AdmEffectivePropertyPatternsPropertyHandler()
        : base(AdaxesSchema.Attributes.Adm.EffectivePropertyPatterns, true, ADSTYPEENUM.ADSTYPE_DN_STRING)
      {
      }

      protected override object[] FetchPropertyValues(ReadPropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));
        if (!context.TargetObject.ObjectInfo.Bound)
          return null;

        return AdsiHelper.ExtractSearchResultDNs(PropertyPatternsQueries.GetEffectivePropertyPatterns(context.TargetObject, new[] { AdmDirectorySearcher.NoAttributesOid }));
      }
    }

    /// <summary>
    /// DNs of the business units the object belongs to. Unbound objects get null.
    /// </summary>
    class AdmMemberOfBusinessUnitsPropertyHandler : SingleCustomPropertyHandler
    {
      public AdmMemberOfBusinessUnitsPropertyHandler()
        : base(AdaxesSchema.Attributes.Adm.MemberOfBusinessUnits, true, ADSTYPEENUM.ADSTYPE_DN_STRING)
      {
      }

      protected override object[] FetchPropertyValues(ReadPropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));
        if (!context.TargetObject.ObjectInfo.Bound)
          return null;

        return AdsiHelper.ExtractSearchResultDNs(BusinessUnitQueries.GetObjectBusinessUnits(context.TargetObject));
      }
    }

    /// <summary>
    /// DNs of the scheduled tasks that apply to the object, queried without attributes.
    /// </summary>
    class AdmEffectiveScheduledTasksPropertyHandler : SingleCustomPropertyHandler
    {
      public AdmEffectiveScheduledTasksPropertyHandler()
        : base(AdaxesSchema.Attributes.Adm.EffectiveScheduledTasks, true, ADSTYPEENUM.ADSTYPE_DN_STRING)
      {
      }

      protected override object[] FetchPropertyValues(ReadPropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));
        if (!context.TargetObject.ObjectInfo.Bound)
          return null;

        return AdsiHelper.ExtractSearchResultDNs(ScheduledTaskQueries.GetEffectiveTasks(context.TargetObject, new[] { AdmDirectorySearcher.NoAttributesOid }));
      }
    }

    /// <summary>
    /// For objects of the three classes checked by IsAzureBackendObject, PrepareRead and
    /// PrepareWrite return without calling the base, so the handler does not take part for them.
    /// </summary>
    class AdmProtectedFromDeletionPropertyHandler : SingleCustomPropertyHandler
    {
      public AdmProtectedFromDeletionPropertyHandler()
        : base(AdaxesSchema.Attributes.Adm.ProtectedFromDeletion, false, ADSTYPEENUM.ADSTYPE_BOOLEAN)
      {
      }

        public override void PrepareRead(ReadPropertiesContext context)
        {
            if (IsAzureBackendObject(context?.TargetObject))
            {
                return;
            }

            base.PrepareRead(context);
        }

        public override void PrepareWrite(WritePropertiesContext context)
        {
            if (IsAzureBackendObject(context?.TargetObject))
            {
                return;
            }

            base.PrepareWrite(context);
        }

        /// <summary>
        /// A connector that does not support protection reports that by throwing
        /// NotSupportedException, which gives null instead of failing the read.
        /// </summary>
        protected override object[] FetchPropertyValues(ReadPropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));
        if (!context.TargetObject.ObjectInfo.Bound)
          return null;

        IDirectoryConnector connector = context.TargetObject.GetDirectoryConnector();
        DirectoryConnectorOperationContext operationContext = context.TargetObject.CreateConnectorOperationContext();

        try
        {
          bool value = connector.GetProtectedFromDeletion(context.TargetObject.ObjectInfo.Path, operationContext);
          return new object[] { value };
        }
        catch (NotSupportedException)
        {
          return null;
        }
      }

      /// <summary>
      /// CLEAR and DELETE mean unprotected. Otherwise the first value is unboxed as bool. A failure
      /// while the object is being created is logged and swallowed, so creation still succeeds; on
      /// modification it is rethrown.
      /// </summary>
      protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
      {
        if (propertyModification == null)
          throw new ArgumentNullException(nameof(propertyModification));
        if (context == null)
          throw new ArgumentNullException(nameof(context));

        try
        {
          bool value = propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR || propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE ? false : (bool)propertyModification.Values[0];

          var connector = context.TargetObject.GetDirectoryConnector();
          var operationContext = context.TargetObject.CreateConnectorOperationContext();
          connector.SetProtectedFromDeletion(context.TargetObject.ObjectInfo.Path, value, operationContext);
        }
        catch (Exception e)
        {
          if (!context.IsObjectBeingCreated)
            throw;

          // log the error, expect the creation to succeed
          Logger.Log(LogEventSetProtectedFromDeletionError, new LogMessageOptions { Exception = e });
        }
      }

        /// <summary>
        /// A null object or an empty class gives false. Otherwise the class is compared
        /// case-insensitively with three backend classes.
        /// </summary>
        private static bool IsAzureBackendObject(IADs obj)
        {
            if (string.IsNullOrEmpty(obj?.Class))
            {
                return false;
            }

            return
                obj.Class.Equals(AdaxesSchema.Classes.Adm.AzureSyncedUser, StringComparison.OrdinalIgnoreCase) ||
                obj.Class.Equals(AdaxesSchema.Classes.Adm.AzureSyncedGroup, StringComparison.OrdinalIgnoreCase) ||
                obj.Class.Equals(AdaxesSchema.Classes.Adm.AzureOrganizationalUnit, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Searches everywhere for objects whose owners search attribute equals this object's DN, and
    /// collects their objectGuid bytes. Unlike the other handlers, it returns an empty array rather
    /// than null when nothing matches.
    /// </summary>
    class AdmManagedObjectsGuidHandler : SingleCustomPropertyHandler
    {
      public AdmManagedObjectsGuidHandler()
        : base(AdaxesSchema.Attributes.Adm.ManagedObjectsGuid, true, ADSTYPEENUM.ADSTYPE_OCTET_STRING)
      {
      }

      protected override object[] FetchPropertyValues(ReadPropertiesContext context)
      {
        if (context == null)
          throw new ArgumentNullException(nameof(context));

        var criteria = new Criteria();
        criteria.AddType("*", new SimpleCriteriaItem
        {
          Property = AdaxesSchema.Attributes.Adm.SearchAttrOwners,
          Operator = "eq",
          Values = { context.TargetObject.ObjectInfo.DN.ToString() }
        });

        DirectorySearcher searcher = DirectorySearcherBuilder.Everywhere().Criteria(criteria).AddPropertiesToLoad("objectGuid").Build();
        List<object> guids = new List<object>();
        foreach (AdmSearchResult managedObject in searcher)
        {
          var guid = managedObject.GetValue<byte[]>(ActiveDirectorySchema.Attributes.ObjectGuid);
          if (guid != null)
          {
            guids.Add(guid);
          }
        }

        return guids.ToArray();
      }
    }
    #endregion Internal API
  } // AdmObject

	#endregion // class AdmObject
}
