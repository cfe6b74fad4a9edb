using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi.ChangePassword;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Logging;
using Daldalio.Adaxes.PasswordSelfService;
using Daldalio.Adaxes.Properties;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.EventBus;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Utils.ValueReferences;
using OtpNet;
using ComErrorCode = Daldalio.Adaxes.Interop.COMConstants;


namespace Daldalio.Adaxes.Adsi
{
	[DirectoryObjectType("user", Extending = "adm-User")]
	[DirectoryObjectType("inetOrgPerson", Extending = "adm-User")]
	[DirectoryObjectType("computer", Extending = "adm-User")]
	[DirectoryObjectType("adm-LinkedMailbox", Extending = "adm-User")]
	[DirectoryObjectType("adm-PublicFolderMailbox", Extending = "adm-User")]
	[DirectoryObjectType("adm-SystemMailbox", Extending = "adm-User")]
	[DirectoryObjectType("adm-RoomMailbox", Auxiliary = new[] { "adm-ResourceMailboxExtendingObject" }, Extending = "adm-User")]
	[DirectoryObjectType("adm-EquipmentMailbox", Auxiliary = new[] { "adm-ResourceMailboxExtendingObject" }, Extending = "adm-User")]
	public class AdmUser : AdmPerson,
		IAdmUser4,
		IPasswordSelfServiceOps,
		IActionLogAwareObject,
		IAdmExchangeMailboxOps3,
        IAdmMoveExchangeMailboxOps2,
		IAdmExportExchangeMailboxOps,
		IAdmLyncOps3,
		IAdmM365Account,
		IAdmExchangeRemoteMailboxOps3,
		IExchangeMailboxParametersLoader,
        IAdmTotpEnrollmentOps,
        IM365Account,
        IChangePassword,
		IAdmResetMfa,
		IAccountTokenOps,
		IUserFavorites,
		IAuthTicketRevocationChecker
    {
		private const int totpLength = 6;

		private const int adsPropertyNotSupported = unchecked((int)0x80005006);

		private const int samNormalUserAccount = 0x30000000;

        private UserFavoritesProvider favoritesProvider;

        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof(AdmUserPipelined), typeof(IAdmUser));


        private static readonly CustomPropertyHandlerCollection customPropertyHandlers = new CustomPropertyHandlerCollection(

            new AccountOptionsAndPasswordPropertyHandler(),

            new AdmAssignedRoleAssignmentsPropertyHandler(),

            new CanNotChangePasswordPropertyHandler(),
            new UserOrGroupThatCanJoinComputerToDomainPropertyHandler(),


            new PostponeSetPropertyAfterCreationPropertyHandler("pwdLastSet"),
            new PostponeSetPropertyAfterCreationPropertyHandler("localPolicyFlags"),

            new AdmPasswordExpiresPropertyHandler(),
            new AdmAccountExpiresDaysLeftPropertyHandler(),

            new AdmPasswordExpiresDaysLeftPropertyHandler(),

            new InactivityDurationPropertyHandler(),


            new ExtendingObjectPropertyHandler(
                "adm-FavoriteObjects",
                false,
                ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING),
            new ExtendingObjectPropertyHandler(
                "adm-AdmcFavoriteObjects",
                false,
                ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING),
            new ExtendingObjectPropertyHandler(
                 "adm-UserOwnProperties",
                 false,
                 ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING),


            new AdmPasswordSelfServiceUnblockTimestampPropertyHandler(),

            new AdmLogCustomPropertyHandler(
                "adm-ActionLog",
                "adm-ActionLogInfo"),

            new ExtendingObjectPropertyHandler(
                "adm-PasswordSelfServiceEnrollmentPolicyDN",
                true,
                ADSTYPEENUM.ADSTYPE_DN_STRING),

            new AdmWhenMarkedInactivePropertyHandler(),

            new M365AccountPropertiesHandler(),

            new DialIn2UserParametersSyncPropertyHandler(),

            new SubordinatesGuidPropertyHandler("adm-SubordinatesGuid", false),
            new SubordinatesGuidPropertyHandler("adm-DirectSubordinatesGuid", true),
            new AdmAuthenticatorAppHandler(),
            new AuthenticatorAppActivationDateHandler(),

            new TokenGroupsPropertyHandler(),
            new TokenGroupsGlobalAndUniversalPropertyHandler(),
            new AllowedPrincipalsPropertyHandler(
                "adm-PrincipalsAllowedToDelegateToAccount",
                "msDS-AllowedToActOnBehalfOfOtherIdentity")
            );



		public AdmUser()
		{
		}

		public AdmUser(AdmObjectInfo objectInfo, AdmSearchResult entry): base (objectInfo, entry)
		{
		}

		/// <summary>
		///		Provides information about type of the object.
		/// </summary>
		/// <value>
		///		An <see cref="AdmObjectTypeInfo"/> object containing information about type of the object.
		/// </value>
		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get { return objectTypeInfo; }
		}


		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmUserPipelined(this);
		}


		/// <summary>
		///		Executed immediately after an object has added.
		/// </summary>
		/// <param name="writePropertiesContext">
		///		A <see cref="WritePropertiesContext"/> object that provides context of the operation.
		/// </param>
		/// <remarks>
		///		<Note>
		///			Inheritors must call this method of the base class after any other custom processing takes place.
		///		</Note>
		/// </remarks>
		protected override void CreateObject(WritePropertiesContext writePropertiesContext)
		{
			base.CreateObject(writePropertiesContext);

            // A synced cloud user is created only for an on-premises account whose sAMAccountType
            // marks it as a normal user account. Computers and other account types are skipped.
            if (DirectoryType == DirectoryType.OnPremise &&
				IsNormalUserAccount())
			{
				var creationInfo = PreCreateAzureADObjectInfo.GetFor(this);
				if (creationInfo != null)
				{
					try
					{
						// The password is passed on only when the tenant synchronizes passwords.
						// Otherwise unicodePwd stays null.
						string unicodePwd = null;
						PropertyModification unicodePwdMod;
						// This reads OriginalPropertiesToWrite because the password handler has
						// already removed unicodePwd from PropertiesToWrite during creation.
						if (creationInfo.Tenant.SynchronizePasswords &&
							writePropertiesContext.OriginalPropertiesToWrite.TryGetValue("unicodePwd", out unicodePwdMod))
						{
							unicodePwd = ExtractPasswordFromModification(unicodePwdMod);
						}
						DirectoryConnectorProvider.Instance.OnPremiseConnector.UserOperations.CreateAzureADSyncedUser(
							ObjectInfo.Path,
							unicodePwd,
							creationInfo,
							GetAssociatedM365Tenant,
							CreateConnectorOperationContext());
					}
					catch (Exception e)
					{
						Logger.Log(
							1200,
							ObjectNameHelper.GetObjectNameForErrorMessage(ObjectInfo.Path),
							new LogMessageOptions { Exception = e });
					}
				}
			}
		}

        #region IAdmUser3 members

        /// <summary>
        ///		Provides access to the user's Favorites.
        /// </summary>
        /// <value>
        ///		An <see cref="IAdmFavorites"/> interface that provides access to 
        ///		management of the user's Favorites.
        /// </value>
        /// <exception cref="COMException">
        ///		Hresult: 0x800561af
        ///		<p>
        ///		The specified object is not associated with the <b>adm-User</b> 
        ///		auxiliary class.
        ///		</p>
        /// 
        ///		<p>
        ///		Hresult: 0x800561a8
        ///		<p>
        ///		The account that is used to establish connection to the server or
        ///		service and is associated with the logon session was disabled.
        ///		</p>
        ///		
        /// </exception>

        public IAdmFavorites Favorites
        {
            get { return GetFavorites(FavoritesStorageId.Webui); }
        }


        #endregion

        #region IAdmUser2 members

        /// <summary>
        /// <p>
        ///		Returns the user's action log object.
        /// </p>
        /// <p>
        ///		The action log object provides access to objects representing log entries.
        /// </p>
        /// </summary>
        /// <returns>
        ///		An <see cref="IAdmActionLog">Ads action log</see> object providing access to user's action log entries.
        /// </returns>
        public IAdmActionLog GetActionLog()
        {
            return AdmUserHelper.GetActionLog(this);
        }

        #endregion
        
        #region IAdmUser members

		public object GetRequestsForApproval(ADM_APPROVALSTATE_ENUM requestState)
		{
			return ApprovalRequests.ApprovalsHelper.GetRequestsForApproval(this, requestState, null, null);
		}

		public object GetApprovals(ADM_APPROVALSTATE_ENUM requestState)
		{
			return ApprovalRequests.ApprovalsHelper.GetApprovals(this, requestState, null, null);
		}

		public void CreateHomeDirectory(
			string                         directoryPath,
			string                         driveLetter,
			ADM_USERACCESSPERMISSION_ENUM  permissionsForAccess,
			bool                           inheritPermissionsFromParent,
			bool                           setUserAsOwnerArg
			)
		{
			var connector = GetDirectoryConnector();
			var context = CreateConnectorOperationContext();

			connector.UserOperations.CreateHomeDirectory(
				ObjectInfo.Path,
				directoryPath,
				driveLetter,
				permissionsForAccess,
				inheritPermissionsFromParent,
				setUserAsOwnerArg,
				context);
		}
        
		public void MoveHomeDirectory(string destinationFolderPath, string nameOfShare)
		{			
			var connector = GetDirectoryConnector();
			var context = CreateConnectorOperationContext();
			connector.UserOperations.MoveHomeDirectory(ObjectInfo.Path, destinationFolderPath, nameOfShare, context);
		}

		public void DeleteHomeDirectory(ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition)
		{			
			var connector = GetDirectoryConnector();
			var context = CreateConnectorOperationContext();
			
			connector.UserOperations.DeleteHomeDirectory(
				ObjectInfo.Path,
				homeDirectoryDeleteCondition,
				context);
		}

		public void ShareHomeDirectory(
			string                        nameOfShare,
			string                        shareComment,
			int                           concurrentConnectionsLimit,
			ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone,
			ADM_USERACCESSPERMISSION_ENUM permissionsForUser)
		{
			var connector = GetDirectoryConnector();
			var context = CreateConnectorOperationContext();
			
			connector.UserOperations.ShareHomeDirectory(
				ObjectInfo.Path,
				nameOfShare,
				shareComment,
				concurrentConnectionsLimit,
				permissionsForEveryone,
				permissionsForUser,
				context);
		}

		public void DeleteShare()
		{			
			var connector = GetDirectoryConnector();
			var context = CreateConnectorOperationContext();

			connector.UserOperations.DeleteShare(
				ObjectInfo.Path,
				context);
		}		

		/// <exclude />
		public object GetRequestsForApproval2(
			[In]ADM_APPROVALSTATE_ENUM requestStateArg,
			DateTime                   dateFromArg,
			DateTime                   dateToArg)
		{
			return ApprovalRequests.ApprovalsHelper.GetRequestsForApproval(this, requestStateArg, dateFromArg, dateToArg);
		}

		/// <exclude />
		public object GetApprovals2([In]ADM_APPROVALSTATE_ENUM requestStateArg, DateTime dateFromArg, DateTime dateToArg)
		{
			return ApprovalRequests.ApprovalsHelper.GetApprovals(this, requestStateArg, dateFromArg, dateToArg);
		}

		public void PingIAdmUser2()
		{}
	
		/// <summary>
		///		The method archives the contents of the user's home directory.
		/// </summary>
		/// <param name="archiveFilePathArg">
		///		Path to the archive to be created.
		///		If the archive exists, it will be overwritten.
		///		Archive name must end with <i>.zip</i> file extension.
		/// </param>
		/// <param name="compressionLevelArg">
		///		Determines the level of compression that is applied to the archive.
		///		The following compression levels are allowed:
		/// 
		///		<list type="table">
		///			<item>
        ///				<term>No compression</term>
        ///				<description>0</description>
        ///			</item>
        ///			<item>
        ///				<term>Fastest</term>
        ///				<description>1</description>
        ///			</item>
        ///			<item>
        ///				<term>Fast</term>
        ///				<description>5</description>
        ///			</item>
        ///			<item>
        ///				<term>Normal</term>
        ///				<description>6</description>
        ///			</item>
        ///			<item>
        ///				<term>Maximal</term>
        ///				<description>9</description>
        ///			</item>
        ///		</list>
		///	</param>
		/// <remarks>
        ///		<note>
        ///			<b>Active Directory service delegation of control model:</b><br/><br/>
        ///			
        ///			To access other's home directories on the server side,
        ///			the caller must be SYSTEM, or member of Administrators 
        ///			group within network of machine.
        ///		</note>
		/// </remarks>
		public void ArchiveHomeDirectory(string archiveFilePathArg, int compressionLevelArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(archiveFilePathArg, nameof(archiveFilePathArg));
			AdmUserHelper.ValidateArchiveCompressionLevel(compressionLevelArg, nameof(compressionLevelArg));

			var connector = GetDirectoryConnector();
			var context = CreateConnectorOperationContext();
			connector.UserOperations.ArchiveHomeDirectory(ObjectInfo.Path, archiveFilePathArg, compressionLevelArg, context);
		}

		public void PingIAdmUser3()
		{}

		/// <exclude />
		public void CancelMeetings(object startTimeArg, object endTimeArg)
		{
			ExceptionHelper.ThrowIfNotTypeOf<DateTime>(startTimeArg, isRequired: false);
			DateTime? startTimeNN = null;
			if (startTimeArg != null)
			{
				startTimeNN = (DateTime)startTimeArg;
			}

			ExceptionHelper.ThrowIfNotTypeOf<DateTime>(endTimeArg, isRequired: false);
			DateTime? endTimeNN = null;
			if (endTimeArg != null)
			{
				endTimeNN = (DateTime)endTimeArg;
			}

			if (startTimeNN != null && endTimeNN != null &&
				endTimeNN < startTimeNN)
			{
				throw new ArgumentException(Strings.ErrorEndTimeLessThanStartTime);
			}

			var op = new CancelMeetingsExchangeOperation(this, startTimeNN, endTimeNN);
			ExecuteExchangeOperation(op, isChangeOp: true);
		}

		public void PingIAdmUser4()
		{}
		
		/// <summary>
		/// Returns object that contains user Favorites.
		/// </summary>
		/// <param name="storageId">Identifies storage for favorites.</param>
		/// <returns>Favorites of the user.</returns>
		public IAdmFavorites GetFavorites(FavoritesStorageId storageId)
		{
			if (favoritesProvider is null)
			{
				favoritesProvider = new UserFavoritesProvider(this);
			}

			return favoritesProvider.GetFavorites(storageId);
		}
        #endregion


		/// <summary>
		/// Address of the last failed login.
		/// </summary>
		/// <exception cref="COMException">This property always throws a COMException.</exception>
		public string BadLoginAddress
		{
			get
			{
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
		}

		/// <summary>
		/// Number of failed logins.
		/// </summary>
		/// <value>Integer that corresponds to the value of <b>badPwdCount</b> 
		/// attribute of the account in the directory.</value>
		public int BadLoginCount
		{
			get
			{
				return (int)Get("badPwdCount");
			}
		}

		/// <summary>
		/// Date and time of the last login.
		/// </summary>
		public DateTime LastLogin
		{
			get
			{
				return AdmUserHelper.GetDateTimeProperty(this, "lastLogon");
			}
		}

		/// <summary>
		/// Date and time of the last logoff.
		/// </summary>
		public DateTime LastLogoff
		{
			get
			{
				return AdmUserHelper.GetDateTimeProperty(this, "lastLogoff");
			}
		}

		/// <summary>
		/// Date and time of the last failed login.
		/// </summary>
		public DateTime LastFailedLogin
		{
			get
			{
				return AdmUserHelper.GetDateTimeProperty(this, "badPasswordTime");
			}
		}

		/// <summary>
		/// Date and time of the last password change.
		/// </summary>
		public DateTime PasswordLastChanged
		{
			get
			{
				return AdmUserHelper.GetDateTimeProperty(this, "pwdLastSet");
			}
		}

        /// <summary>
		/// Full descriptive name of user's account.
		/// </summary>
		/// <value>String that corresponds to the value of <b>displayName</b> 
		/// attribute of the account in the directory.</value>
		public string FullName
		{
			get
			{
				return (string)Get(AdsiNames.displayName);
			}
			set
			{
				Put(AdsiNames.displayName, value);
			}
		}

		/// <summary>
		/// User's first name.
		/// </summary>
		/// <value>String that corresponds to the value of <b>givenName</b> 
		/// attribute of the account in the directory.</value>
		public string FirstName
		{
			get
			{
				return (string)Get(AdsiNames.givenName);
			}
			set
			{
				Put(AdsiNames.givenName, value);
			}
		}

		/// <summary>
		/// User's last name.
		/// </summary>
		/// <value>String that corresponds to the value of <b>sn</b> attribute 
		/// of the account in the directory.</value>
		public string LastName
		{
			get
			{
				return (string)Get(AdsiNames.sn);
			}
			set
			{
				Put(AdsiNames.sn, value);
			}
		}

		/// <summary>
		/// User's middle name.
		/// </summary>
		/// <value>String that corresponds to the value of <b>middleName</b> 
		/// attribute of the account in the directory.</value>
		public string OtherName
		{
			get
			{
				return (string)Get(AdsiNames.middleName);
			}
			set
			{
				Put(AdsiNames.middleName, value);
			}
		}

		/// <summary>
		/// User's name prefix.
		/// </summary>
		/// <value>String that corresponds to the value of <b>personalTitle</b> 
		/// attribute of the account in the directory.</value>
		public string NamePrefix
		{
			get
			{
				return (string)Get(AdsiNames.personalTitle);
			}
			set
			{
				Put(AdsiNames.personalTitle, value);
			}
		}

		/// <summary>
		/// User's name suffix.
		/// </summary>
		/// <value>String that corresponds to the value of 
		/// <b>generationQualifier</b> attribute of the account in the directory.</value>
		public string NameSuffix
		{
			get
			{
				return (string)Get(AdsiNames.generationQualifier);
			}
			set
			{
				Put(AdsiNames.generationQualifier, value);
			}
		}

		/// <summary>
		/// User's position in the organization.
		/// </summary>
		/// <value>String that corresponds to the value of <b>title</b> 
		/// attribute of the account in the directory.</value>
		public string Title
		{
			get
			{
				return (string)Get(AdsiNames.title);
			}
			set
			{
				Put(AdsiNames.title, value);
			}
		}

		/// <summary>
		/// User's manager DN.
		/// </summary>
		/// <value>String that corresponds to the value of <b>manager</b> 
		/// attribute of the account in the directory.</value>
		public string Manager
		{
			get
			{
				return (string)Get(AdsiNames.manager);
			}
			set
			{
				Put(AdsiNames.manager, value);
			}
		}

		/// <summary>
		/// User's home telephone number.
		/// </summary>
		/// <value>String that corresponds to the value of <b>homePhone</b> 
		/// attribute of the account in the directory.</value>
		public object TelephoneHome
		{
			get
			{
				return GetEx(AdsiNames.homePhone);
			}
			set
			{
				Put(AdsiNames.homePhone, value);
			}
		}

		/// <summary>
		/// User's mobile phone.
		/// </summary>
		/// <value>String that corresponds to the value of <b>mobile</b> 
		/// attribute of the account in the directory.</value>
		public object TelephoneMobile
		{
			get
			{
				return GetEx(AdsiNames.mobile);
			}
			set
			{
				Put(AdsiNames.mobile, value);
			}
		}

		/// <summary>
		/// User's telephone number.
		/// </summary>
		/// <value>String that corresponds to the value of <b>telephoneNumber</b> 
		/// attribute of the account in the directory.</value>
		public object TelephoneNumber
		{
			get
			{
				return GetEx(AdsiNames.telephoneNumber);
			}
			set
			{
				Put(AdsiNames.telephoneNumber, value);
			}
		}

		/// <summary>
		/// User's telephone pager.
		/// </summary>
		/// <value>String that corresponds to the value of <b>pager</b> 
		/// attribute of the account in the directory.</value>
		public object TelephonePager
		{
			get
			{
				return GetEx(AdsiNames.pager);
			}
			set
			{
				Put(AdsiNames.pager, value);
			}
		}

		/// <summary>
		/// User's telephone fax.
		/// </summary>
		/// <value>String that corresponds to the value of <b>facsimileTelephoneNumber</b> 
		/// attribute of the account in the directory.</value>
		public object FaxNumber
		{
			get
			{
				return GetEx(AdsiNames.facsimileTelephoneNumber);
			}
			set
			{
				Put(AdsiNames.facsimileTelephoneNumber, value);
			}
		}

		/// <summary>
		/// Names of user office locations.
		/// </summary>
		/// <value><see cref="Array"/> of office locations that corresponds to the 
		/// value of <b>physicalDeliveryOfficeName</b> attribute of the account in 
		/// the directory.</value>
		public object OfficeLocations
		{
			get
			{
				return AdsiConvert.ToArray<string>(GetEx(AdsiNames.physicalDeliveryOfficeName));
			}
			set
			{
				Put(AdsiNames.physicalDeliveryOfficeName, value);
			}
		}

		/// <summary>
		/// User's office postal addresses.
		/// </summary>
		/// <value><see cref="Array"/> of user's postal addresses that corresponds to the 
		/// value of <b>postalAddress</b> attribute of the account in the directory.</value>
		public object PostalAddresses
		{
			get
			{
				return AdsiConvert.ToArray<string>(GetEx(AdsiNames.postalAddress));
			}
			set
			{
				Put(AdsiNames.postalAddress, value);
			}
		}

		/// <summary>
		/// User's office postal codes.
		/// </summary>
		/// <value><see cref="Array"/> of user's office postal codes that corresponds to the 
		/// value of <b>postalCode</b> attribute of the account in the directory.</value>
		public object PostalCodes
		{
			get
			{
				return AdsiConvert.ToArray<string>(GetEx(AdsiNames.postalCode));
			}
			set
			{
				Put(AdsiNames.postalCode, value);
			}
		}

		public object SeeAlso
		{
			get
			{
				return GetEx(AdsiNames.seeAlso);
			}
			set
			{
				Put(AdsiNames.seeAlso, value);
			}
		}

		/// <summary>
		/// Description attribute of user's account
		/// </summary>
		/// <value>String that corresponds to the value of <b>description</b> 
		/// attribute of the account in the directory.</value>
		public string Description
		{
			get
			{
				return (string)Get(AdsiNames.description);
			}
			set
			{
				Put(AdsiNames.description, value);
			}
		}

		/// <summary>
		/// User's division.
		/// </summary>
		/// <value>String that corresponds to the value of <b>division</b> 
		/// attribute of the account in the directory.</value>
		public string Division
		{
			get
			{
				return (string)Get(AdsiNames.division);
			}
			set
			{
				Put(AdsiNames.division, value);
			}
		}

		/// <summary>
		/// User's home department name.
		/// </summary>
		/// <value>String that corresponds to the value of <b>department</b> 
		/// attribute of the account in the directory.</value>
		public string Department
		{
			get
			{
				return (string)Get(AdsiNames.department);
			}
			set
			{
				Put(AdsiNames.department, value);
			}
		}

		/// <summary>
		/// User's employee ID.
		/// </summary>
		/// <value>String that corresponds to the value of <b>employeeID</b> 
		/// attribute of the account in the directory.</value>
		public string EmployeeID
		{
			get
			{
				return (string)Get(AdsiNames.employeeID);
			}
			set
			{
				Put(AdsiNames.employeeID, value);
			}
		}
		
		/// <summary>
		/// The number of seconds since midnight of January 1, 1601 at which the 
		/// user's account will expire. 
		/// 
		/// </summary>
		/// <value>[Not implemented in <b>AD LDS</b>]. The DATE that corresponds 
		/// to the value of <b>accountExpires</b> attribute of the account in 
		/// the directory. After this date/time the account will no longer 
		/// authenticate the user.</value>
		public DateTime AccountExpirationDate
		{
			get
			{
				return AdmUserHelper.GetAccountExpirationDate(this);
			}
			set
			{
				AdmUserHelper.SetAccountExpirationDate(this, value);
			}
		}

		/// <summary>
		/// Grace logins allowed
		/// </summary>
		/// <value>This property is not implemented and will throw a COMException.</value>
		/// <exception cref="COMException">This property always throws a COMException.</exception>
		public int GraceLoginsAllowed
		{
			get
			{
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
			set
			{
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
		}

		/// <summary>
		/// Grace logins remainind
		/// </summary>
		/// <value>This property is not implemented and will throw a COMException.</value>
		/// <exception cref="COMException">This property always throws a COMException.</exception>
		public int GraceLoginsRemaining
		{
			get
			{
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
			set
			{
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
		}

		/// <summary>
		/// User account locked.
		/// </summary>
		/// <value>[Not implemented in <b>AD LDS</b>]. Indicates whether the user account is locked or not. 
		/// </value>
		public bool IsAccountLocked
		{
			get
			{
				return AdmUserHelper.GetIsAccountLocked(this);
			}
			set
			{
				AdmUserHelper.SetIsAccountLocked(this, value);
			}
		}

		/// <summary>
		/// User Login hours
		/// </summary>
		/// <value>[Not implemented in <b>AD LDS</b>]. This property is mapped to "logonHours"
		/// attribute of the Active Directory.</value>
		public object LoginHours
		{
			get
			{
				return Get("logonHours");
			}
			set
			{
				Put("logonHours", value);
			}
		}


		/// <summary>
		/// Authorized login workstations
		/// </summary>
		/// <value>[Not implemented in <b>AD LDS</b>]. This property is mapped to "userWorkstations"
		/// attribute of the Active Directory.</value>
		public object LoginWorkstations
		{
			get
			{
				return AdsiConvert.ToArray<string>(GetEx("userWorkstations"));
			}
			set
			{
				Put("userWorkstations", value);
			}
		}

		/// <exception cref="COMException">This property always throws a COMException.</exception>
		public int MaxLogins
		{
			get
			{
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
			set
			{
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
		}

		/// <summary>
		/// User maximum available space on disk in bytes.
		/// </summary>
		/// <value>[Not implemented in <b>AD LDS</b>]. This property is mapped to "maxStorage"
		/// attribute of the Active Directory.</value>
		public int MaxStorage
		{
			get
			{
				return (int)Get("maxStorage");
			}
			set
			{
				Put("maxStorage", value);
			}
		}

		/// <summary>
		/// User account password expiration date.
		/// </summary>
		/// <value>[Not implemented in <b>AD LDS</b>]. The DATE that specifies 
		/// when the user's password expires.</value>
		public DateTime PasswordExpirationDate
		{
			get
			{
				return AdmUserHelper.GetPasswordExpirationDate(this);
			}
			set
			{
				// not implemented
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
		}

		/// <summary>
		/// The shortest length of a password for the user account.
		/// </summary>
		/// <exception cref="COMException">This property always throws a COMException.</exception>
		public int PasswordMinimumLength
		{
			get
			{
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
			set
			{
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
		}

		/// <summary>
		/// Indicates whether the user account requires a password.
		/// 
		/// </summary>
		/// <value>[Not implemented in <b>AD LDS</b>]. A VB_BOOLEAN variant with VARIANT_TRUE if user must 
		/// have a password, or VARIANT_FALSE if the account doesn't require a 
		/// password.</value>
		public bool PasswordRequired
		{
			get
			{
				return !AdmUserHelper.GetUserAccountControlFlag(this, ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD);
			}
			set
			{
				AdmUserHelper.SetUserAccountControlFlag(
					this,
					!value,
					ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD);
			}
		}

		/// <summary>
		/// Indicates whether the account allows reuse of an old password.
		/// </summary>
		/// <exception cref="COMException">This operation is not implemented, the exception is thrown always.</exception>
		public bool RequireUniquePassword
		{
			get
			{
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
			set
			{
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
		}

		/// <summary>
		/// User e-mail address.
		/// </summary>
		/// <value>[Not implemented in <b>AD LDS</b>]. This property is mapped to "mail"
		/// attribute of the Active Directory.</value>
		public string EmailAddress
		{
			get
			{
				return (string)Get(AdsiNames.mail);
			}
			set
			{
				Put(AdsiNames.mail, value);
			}
		}

		public string HomeDirectory
		{
			get
			{
				return (string)Get(AdsiNames.homeDirectory);
			}
			set
			{
				Put(AdsiNames.homeDirectory, value);
			}
		}

		/// <summary>
		/// User languages
		/// </summary>
		/// <exception cref="COMException">This property always throws a COMException.</exception>
		public object Languages
		{
			get
			{
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
			set
			{
				throw new ComExceptionBuilder(adsPropertyNotSupported).CreateException();
			}
		}

		/// <summary>
		/// User profile path in UNC format
		/// </summary>
		public string Profile
		{
			get
			{
				return (string)Get(AdsiNames.profilePath);
			}
			set
			{
				Put(AdsiNames.profilePath, value);
			}
		}

		/// <summary>
		/// User logon script path. Relative to [system drive]\Windows\<i>sysvol</i>\<i>domain name</i>\Scripts.
		/// </summary>
		/// <value>[Not implemented in <b>AD LDS</b>]. A string that contains name of the script file.</value>
		public string LoginScript
		{
			get
			{
				return (string)Get(AdsiNames.scriptPath);
			}
			set
			{
				Put(AdsiNames.scriptPath, value);
			}
		}

		/// <summary>
		/// Account photo
		/// </summary>
		/// <value>[Not implemented in <b>AD LDS</b>]. This property is mapped to "thumbnailPhoto" 
		/// attribute of the Active Directory. Empty variant can be passed to Put to remove the attribute.
		/// </value>
		public object Picture
		{
			get
			{
				return Get(AdsiNames.thumbnailPhoto);
			}
			set
			{
				Put(AdsiNames.thumbnailPhoto, value);
			}
		}

		/// <summary>
		/// User's web homepage
		/// </summary>
		/// <value>String that corresponds to the value of <b>wWWHomePage </b> 
		/// attribute of the account in the directory.</value>
		public string HomePage
		{
			get
			{
				return (string)Get(AdsiNames.wWWHomePage);
			}
			set
			{
				Put(AdsiNames.wWWHomePage, value);
			}
		}

		/// <summary>
		/// Indicates whether the user account was disabled or not.
		/// </summary>
		public bool AccountDisabled
		{
			get
			{
				return AdmUserHelper.GetUserAccountControlFlag(
					this,
					ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);
			}
			set
			{
				AdmUserHelper.SetUserAccountControlFlag(
					this,
					value,
					ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);
			}
		}

		/// <summary>
		/// Retrieves a pointer to the collection of the group directory objects 
		/// this user is a member of.
		/// </summary>
		/// <returns>Object reference that is an <see cref="IADsMembers"/>  interface.</returns>
		public IADsMembers Groups()
		{
			return new AdsMembers(this, AdsiNames.memberOf);
		}

		/// <summary>
		/// Sets the user password.
		/// </summary>
		/// <param name="newPassword">New password string.</param>
		/// <exception cref="COMException">
		///		<p>
		///		Hresult: 0x80070005, <b>E_ACCESSDENIED</b><br/>
		///		Access is denied. (User is inaccessible in Active Directory
		///		via support of Delegation of Administration model)
		///		</p>
		///		
		///		<p>
		///		Hresult: 0x800708C5, <b>NERR_PasswordTooShort</b><br/>
		///		The password does not meet the length criteria. (Password length does not meet
		///		the Password policy within domain)
		///		</p>
		///		
		///		<p>
		///		Hresult: 0x8007052D, <b>PWD_TOO_RECENT</b><br/>
		///		The password cannot be changed now because the minimum age not expired yet.
		///		(Password is too recent and policy does not allow changing it now.)
		///		</p>
		///		
		///		<p>
		///		Hresult: 0x800708c6, <b>PWD_TOO_SIMPLE</b><br/>
		///		The password does not meet the complexity criteria. (New password does not
		///		meet the Active Directory password policy settings)
		///		</p>
		///		
		///		<p>
		///		Hresult: 0x80070525, <b>PWD_HISTORY_CONFLICT</b><br/>
		///		The password is used before and does not meet the Active Directory password
		///		history policy (i.e. password is reused and policy does not allow it).
		///		</p>
		///		
		///		<p>
		///		Hresult: 0x8000560a, <b>E_SHELL_ACCESS_DENIED</b><br/>
		///		Reserved for Shell.
		///		</p>
		///		
		///		<p>
		///		<b>E_ADS_CANT_CONVERT_DATATYPE</b><br/>
		///		The data value cannot be converted to or from a variant type. Possible reason: 
		///		the password cannot be validated within finite time (primarily referred to a domain
		///		running with Windows Server 2003 SP1 or later.)
		///		</p>
		/// </exception>
		/// <seealso cref="ChangePassword(string, string)"/>
		public void SetPassword(string newPassword)
		{
			if (newPassword == null)
			{
				throw new ArgumentException(Strings.ErrorPasswordCannotBeNull, nameof(newPassword));
			}

			// An administrative set ignores the history and age policies and leaves the
			// must-change flag untouched (null).
			SetPassword(newPassword, null, enforcePwdHistoryAndAgePolicies: false);
            EventBus.Instance.Publish(new ObjectModifiedEvent(ObjectInfo, [AdsiNames.unicodePwd]));
        }

		/// <summary>
		/// Change user password.
		/// </summary>
		/// <param name="oldPassword">Old password.</param>
		/// <param name="newPassword">New password.</param>
		/// <remarks>
		///		<para>
		///		    This operation changes password and performs password 
		///		    synchronization with M365 and his on-premises directory if user 
		///		    has such link, otherwise, only password will be changed.
		///		</para>
		/// </remarks>
		/// <exception cref="COMException">
		///		<p>
		///		Hresult: 0x80071392, <b>ERROR_INVALID_PASSWORD</b><br/>
		///		The specified network password is not correct. (The old password specified is incorrect.)
		///		</p>
		///		
		///		<p>
		///		Hresult: 0x80070005, <b>E_ACCESSDENIED</b><br/>
		///		Access is denied. (User in inaccessible in Active Directory via
		///		support of Delegation of Administration model)
		///		</p>
		///		
		///		<p>
		///		Hresult: 0x800708C5, <b>NERR_PasswordTooShort</b><br/>
		///		The password does not meet the length criteria. (Password length does not
		///		meet the Password policy within domain)
		///		</p>
		///		
		///		<p>
		///		Hresult: 0x8007052D, <b>PWD_TOO_RECENT</b><br/>
		///		The password cannot be changed now because the minimum age not expired yet.
		///		(Password is too recent and policy does not allow its changing now)
		///		</p>
		///		
		///		<p>
		///		Hresult: 0x800708c6, <b>PWD_TOO_SIMPLE</b><br/>
		///		The password does not meet the complexity criteria. (New password does not
		///		meet the Active Directory password policy settings)
		///		</p>
		///		
		///		<p>
		///		Hresult: 0x80070525, <b>PWD_HISTORY_CONFLICT</b><br/>
		///		The password is used before and does not meet the Active Directory password
		///		history policy (i.e. password is reused and policy does not allow it).
		///		</p>
		///		
		///		<p>
		///		Hresult: 0x8000560a, <b>E_SHELL_ACCESS_DENIED</b><br/>
		///		Reserved for Shell.
		///		</p>
		///		
		///		<p>
		///		<b>E_ADS_CANT_CONVERT_DATATYPE</b><br/>
		///		The data value cannot be converted to or from a variant type. Possible
		///		reason: the password cannot be validated within a finite time (primarily 
		///		referred to a domain running with Windows Server 2003 SP1 or later).
		///		</p>
		/// </exception>
		/// <seealso cref="SetPassword"/>
		public void ChangePassword(string oldPassword, string newPassword)
		{
			if (oldPassword == null)
			{
				throw new ArgumentException(Strings.ErrorPasswordCannotBeNull, nameof(oldPassword));
			}

			if (newPassword == null)
			{
				throw new ArgumentException(Strings.ErrorPasswordCannotBeNull, nameof(newPassword));
			}

			var connector = GetDirectoryConnector();
			var context = CreateConnectorOperationContext();

			connector.UserOperations.PasswordOperations.ChangePassword(
				ObjectInfo.Path,
				oldPassword,
				newPassword,
				context);

			// Synchronization runs only after the directory change has succeeded. If the change
			// throws, nothing is synchronized.
			SynchronizePassword(newPassword);
			EventBus.Instance.Publish(new ObjectModifiedEvent(ObjectInfo, [AdsiNames.unicodePwd]));
        }


		#region IAdmUser2 members

		/// <summary>
		///		Terminal Services user profile path.
		/// </summary>
		public string TerminalServicesProfilePath
		{
			get
			{
				return GetTerminalServicesSettings().ProfilePath;
			}
			set
			{
				// Each setter reads the whole userParameters blob, changes one field and writes it
				// all back. Two setters in one batch therefore each work from the value the
				// directory held before the batch.
				var ts = GetTerminalServicesSettings();
				ts.ProfilePath = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		///		Terminal Services user home directory path.
		/// </summary>
		/// <value>
		///		String that corresponds to the value of <b>TS-HomeDirectory</b> 
		///		attribute of the account in the directory.
		/// </value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services user home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
		/// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
        ///			caller must be <b>Domain System</b>.
        ///			</p>			
        ///		</note>
        /// </remarks>        
		public string TerminalServicesHomeDirectory
		{
			get
			{
				return GetTerminalServicesSettings().HomeDirectory;
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.HomeDirectory = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}
		
		/// <summary>
		///		Terminal Services user home drive.
		/// </summary>
		/// <value>
		///		String that corresponds to the value of <b>TS-HomeDrive</b> 
		///		attribute of the account in the directory.
		/// </value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
        /// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
		///			caller must be <b>Domain System</b>.
		///			</p>
        ///		</note>
        /// </remarks>
        public string TerminalServicesHomeDrive
		{
			get
			{
				return AdmUserHelper.GetTerminalServicesHomeDrive(GetTerminalServicesSettings());
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.HomeDrive = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		///		Indicates whether user is allowed to logon to Terminal Services.
		///	</summary>
		/// <value>
		///		Integer that corresponds to the value of <b>TS-AllowLogon</b> 
		///		attribute of the account in the directory.
		///		
		///		<list type="table">
		///			<listheader>
		///				<term>Possible values:</term>
		///				<description>Description</description>
		///			</listheader>
		///			<item>
		///				<term>1</term>
		///				<description>Users can log onto Terminal Services.</description>
		///			</item>
		///			<item>
		///				<term>2</term>
		///				<description>Users cannot log onto Terminal Services.</description>
		///			</item>
		///		</list>
		///	</value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
        /// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
		///			caller must be <b>Domain System</b>.
		///			</p>
        ///		</note>
        /// </remarks>
        public int AllowLogon
		{
			get
			{
				return GetTerminalServicesSettings().AllowLogon;
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.AllowLogon = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		///		Indicates whether user is allowed to be remotely controlled by
		///		other users when in a Terminal Services session.
		///	</summary>
		/// <value>
		///		Integer that corresponds to the value of <b>TS-EnableRemoteControl</b> 
		///		attribute of the account in the directory.
		///		
		///		<list type="table">
		///			<listheader>
		///				<term>Possible values:</term>
		///				<description>Description</description>
		///			</listheader>
		///			<item>
		///				<term>1</term>
		///				<description>Remote control with user's permission.</description>
		///			</item>
		///			<item>
		///				<term>2</term>
		///				<description>Remote control without user's permission.</description>
		///			</item>
		///			<item>
		///				<term>3</term>
		///				<description>Remote control is disabled</description>
		///			</item>
		///		</list>
		///	</value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
        /// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
		///			caller must be <b>Domain System</b>.
		///			</p>
        ///		</note>
        /// </remarks>
        public int EnableRemoteControl
		{
			get
			{
				return GetTerminalServicesSettings().EnableRemoteControl;
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.EnableRemoteControl = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		///		Indicates the limit after which a user in session must be
		///		disconnected from a Terminal Server.
		///	</summary>
		/// <value>
		///		Integer that corresponds to the value of <b>TS-MaxDisconnectionTime</b> 
		///		attribute of the account in the directory.
		/// </value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
        /// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
		///			caller must be <b>Domain System</b>.
		///			</p>
        ///		</note>
        /// </remarks>
        public int MaxDisconnectionTime
		{
			get
			{
				return GetTerminalServicesSettings().MaxDisconnectionTime;
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.MaxDisconnectionTime = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		///		Indicates the limit after which a user connection to a Terminal Server
		///		must be ended.
		///	</summary>
		/// <value>
		///		Integer that corresponds to the value of <b>TS-MaxConnectionTime</b> 
		///		attribute of the account in the directory.
		/// </value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
        /// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
		///			caller must be <b>Domain System</b>.
		///			</p>
        ///		</note>
        /// </remarks>         
        public int MaxConnectionTime
		{
			get
			{
				return GetTerminalServicesSettings().MaxConnectionTime;
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.MaxConnectionTime = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		///		Indicates the limit after which a user connection to a Terminal Server
		///		must be ended.
		///	</summary>
		/// <value>
		///		Integer that corresponds to the value of <b>TS-MaxIdlerTime</b> 
		///		attribute of the account in the directory.
		/// </value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
        /// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
		///			caller must be <b>Domain System</b>.
		///			</p>
        ///		</note>
        /// </remarks>    
        public int MaxIdleTime
		{
			get
			{
				return GetTerminalServicesSettings().MaxIdleTime;
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.MaxIdleTime = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		///		Indicates what Terminal Server must do with a user session for a user
		///		who loggon in an idle session or reconnects to a disconnected session.
		///	</summary>
		/// <value>
		///		Integer that corresponds to the value of <b>TS-ReconnectionAction</b> 
		///		attribute of the account in the directory.
		/// </value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
        /// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
		///			caller must be <b>Domain System</b>.
		///			</p>
        ///		</note>
        /// </remarks>       
        public int ReconnectionAction
		{
			get
			{
				return GetTerminalServicesSettings().ReconnectionAction;
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.ReconnectionAction = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		///		Indicates what Terminal Server must do if the user RDP client
		///		connection is broken for a user with an Active Directory
		///		account who is logged on to a Terminal Server.
		///	</summary>
		/// <value>
		///		Integer that corresponds to the value of <b>TS-BrokenConnectionAction</b> 
		///		attribute of the account in the directory.
		/// </value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
        /// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
		///			caller must be <b>Domain System</b>.
		///			</p>
        ///		</note>
        /// </remarks>             
        public int BrokenConnectionAction
		{
			get
			{
				return GetTerminalServicesSettings().BrokenConnectionAction;
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.BrokenConnectionAction = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		///		Indicates whether Terminal Server will reconnect all previously 
		///		mapped client drives for a user when they log on.
		///	</summary>
		/// <value>
		///		Integer that corresponds to the value of <b>TS-ConnectClientDrivesAtLogon</b> 
		///		attribute of the account in the directory.
		///		
		///		<list type="table">
		///			<listheader>
		///				<term>Possible values:</term>
		///				<description>Description</description>
		///			</listheader>
		///			<item>
		///				<term>0</term>
		///				<description>Do not reconnect client drives.</description>
		///			</item>
		///			<item>
		///				<term>1</term>
		///				<description>Reconnect client drives.</description>
		///			</item>
		///		</list>
		///	</value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
        /// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
		///			caller must be <b>Domain System</b>.
		///			</p>
        ///		</note>
        /// </remarks>             
        public int ConnectClientDrivesAtLogon
		{
			get
			{
				return GetTerminalServicesSettings().ConnectClientDrivesAtLogon;
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.ConnectClientDrivesAtLogon = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		///		Indicates whether Terminal Server will reconnect all previously 
		///		mapped client LPT printers for a user when they loggon.
		///	</summary>
		/// <value>
		///		Integer that corresponds to the value of <b>TS-ConnectClientPrintersAtLogon</b> 
		///		attribute of the account in the directory.
		///		
		///		<list type="table">
		///			<listheader>
		///				<term>Possible values:</term>
		///				<description>Description</description>
		///			</listheader>
		///			<item>
		///				<term>0</term>
		///				<description>Do not reconnect client LPT printers.</description>
		///			</item>
		///			<item>
		///				<term>1</term>
		///				<description>Reconnect client LPT printers.</description>
		///			</item>
		///		</list>
		///	</value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
        /// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
		///			caller must be <b>Domain System</b>.
		///			</p>
        ///		</note>
        /// </remarks> 
        public int ConnectClientPrintersAtLogon
		{
			get
			{
				return GetTerminalServicesSettings().ConnectClientPrintersAtLogon;
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.ConnectClientPrintersAtLogon = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		///		Indicates whether Terminal Server will reconnect a mapped printer as 
		///		the default printer for a user when they logon.
		///	</summary>
		/// <value>
		///		Integer that corresponds to the value of <b>TS-DefaultToMainPrinter</b> 
		///		attribute of the account in the directory.
		///		
		///		<list type="table">
		///			<listheader>
		///				<term>Possible values:</term>
		///				<description>Description</description>
		///			</listheader>
		///			<item>
		///				<term>0</term>
		///				<description>Do not connect default printer.</description>
		///			</item>
		///			<item>
		///				<term>1</term>
		///				<description>Connect default printer.</description>
		///			</item>
		///		</list>
		///	</value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
        /// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
		///			caller must be <b>Domain System</b>.
		///			</p>
        ///		</note>
        /// </remarks>    
        public int DefaultToMainPrinter
		{
			get
			{
				return GetTerminalServicesSettings().DefaultToMainPrinter;
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.DefaultToMainPrinter = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		///		Indicates the Terminal Server initial work directory
		///		for a user session. 
		///	</summary>
		/// <value>
		///		String that corresponds to the value of <b>TS-WorkingDirectory</b> 
		///		attribute of the account in the directory.
		///	</value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
        /// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
		///			caller must be <b>Domain System</b>.
		///			</p>
        ///		</note>
        /// </remarks>
        public string TerminalServicesWorkDirectory
		{
			get
			{
				return GetTerminalServicesSettings().WorkDirectory;
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.WorkDirectory = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		///		Indicates the Terminal Server initial program for a user session. 
		///	</summary>
		/// <value>
		///		String that corresponds to the value of <b>TS-InitialProgram</b> 
		///		attribute of the account in the directory.
		/// </value>
		/// <remarks>
		///		<note>
		///			<p>
		///			In order to access to this property on the server side, 
		///			the caller must be one of the following:
		///			</p>
		///			
		///			<p>
		///			a. In case of local machine account on the server side, the
		///			caller must be administrator or <b>Terminal Services home
		///			directory path.</b>User Accounts and Terminal Services
		///			administrators.
        ///			</p>
        /// 
        ///			<p>
		///			b. In case of account under Active Directory domain, the
		///			caller must be <b>Domain System</b>.
		///			</p>
        ///		</note>
        /// </remarks>
        public string TerminalServicesInitialProgram
		{
			get
			{
				return GetTerminalServicesSettings().InitialProgram;
			}
			set
			{
				var ts = GetTerminalServicesSettings();
				ts.InitialProgram = value;
				Put("userParameters", ts.ToLdapValue());
			}
		}

		/// <summary>
		/// Creates mailbox for existing object, associate it with given mailbox
		/// storage database.
		/// </summary>
		/// <param name="aliasArg">
		/// Value of mailNickName attribute of the new mailbox.
		/// </param>
		/// <param name="storageDatabasePathArg">
		/// LDAP path to the mailbox storage database. If the value of this parameter
		/// is equal to <c>null</c>, alphabetically first mailbox storage database
		/// available for the object will be used.
		/// </param>
		/// <remarks>
		/// This method does not check the value of mailNickName attribute.
		/// If mailNickName attribute has value, that isn't unique in the directory, then command line utility
		/// <b>Exchange Management Console</b>
		/// console will not be able to display information about this user mailbox after creation. This is
		/// because of specifics of interaction of Exchange shell commands.
		/// 
		/// </remarks>
		public void CreateMailbox(string aliasArg, string storageDatabasePathArg)
		{
			var op = new CreateMailboxOperation(this, aliasArg, storageDatabasePathArg);
			ExecuteExchangeOperation(op);
			ResetRecipientInfo();
		}

		/// <summary>
		/// Deletes mailbox of the object.
		/// </summary>
		public void DeleteMailbox()
		{
			// Deletion is refused for the master-account location.
			if (RecipientLocation == ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_MASTERACCOUNT)
			{
				var message = AdsiStrings.ErrorDeleteMailboxOperationNotSupportedMasterAccount;
				throw new DirectoryComException(message, ComHresult.FromWin32(ComErrorCode.ERROR_DS_UNWILLING_TO_PERFORM));
			}

			var op = new DeleteMailboxOperation(this);
			ExecuteExchangeOperation(op);
			ResetRecipientInfo();
		}

		/// <summary>
		/// Moves mailbox along with its content to specified database.
		/// </summary>
		/// <param name="targetStorageDatabasePathArg">
		/// LDAP path to mailbox storage database.
		/// </param>
		public void MoveMailbox(string targetStorageDatabasePathArg)
		{
            CreateMoveMailboxRequest(targetStorageDatabasePathArg, null, 0, 0);
		}

		/// <summary>
		/// Returns value indicating the type of mailbox.
		/// </summary>
		/// <value>
		/// A value of <see cref="ADM_EXCHANGE_MAILBOXTYPE_ENUM"/> enum
		/// indicating the type of the object's mailbox.
		/// </value>
		public ADM_EXCHANGE_MAILBOXTYPE_ENUM MailboxType
		{
			get
			{
				return RecipientInfo.ToAdmMailboxType();
			}
		}

		/// <summary>
		/// Converts user shared mailbox to user mailbox.
		/// <see cref="ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_SHARED" />
		/// mailbox type is allowed only.
		/// </summary>
		public void ConvertToRegularMailbox()
		{
			ConvertMailboxTo(ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_REGULAR);
		}

		/// <summary>
		/// Converts user mailbox to user shared mailbox.
		/// <see cref="ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_USER" />
		/// mailbox type is allowed only.
		/// </summary>
		public void ConvertToSharedMailbox()
		{
			ConvertMailboxTo(ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED);
		}

		/// <summary>
		/// Creates linked mailbox from the user object and links it with specified mailbox 
		/// owner. This can be done for objects in a separate forest (account-resource model).
		/// </summary>
		/// <param name="mailboxDomainArg">The domain name (UPN suffix) of the resource forest administrator who owns the mailbox.</param>
		/// <param name="userLogonNameArg">The mailbox owner's username UPN (e.g. username in the mailDomain: username@exchange.contoso.local).</param>
		/// <param name="nameArg">
		/// A new value of the <b>name</b> attribute for the user account that owns the mailbox.
		/// </param>
		/// <param name="organizationalUnitArg">
		///		The new parent container for the user account that owns the mailbox.
		/// </param>
		/// <param name="aliasArg">
		///		The new value of mailNickName attribute of the mailbox.
		/// </param>
		/// <param name="storageDatabasePathArg">
		///		An object pointing to the mailbox storage database
		///		controling this mailbox. If the value of this parameter
		///		is equal to <c>null</c>, alphabetically first mailbox storage database
		///		available for the object will be used.
		/// </param>
		/// <param name="addressBookPolicyArg">Specifies the policy that defines the e-mail addresses available in the <i>Global Address Lists</i> and <i>Address Lists</i> for users in the mailbox. User objects specified for this parameter become AD MBX address book policy mailboxes.</param>
		/// <param name="needBuildUniqueNamesArg">
		///		If <c>needBuildUniqueNamesArg</c> is <c>false</c>, the <paramref name="nameArg"/>
		///		and <paramref name="userLogonNameArg"/> values will be used to create a new 
		///		object. If the value is <c>true</c>, Adaxes will construct the attribute values 
		///		automatically by adding an increment to the supplied attribute values 
		///		to account for attempts to create duplicate user UPN (duplicate mailboxes), 
		///		a user SAM account name (the same as the user logon name), user <b>cn</b>, 
		///		and user <b>name</b> attributes values.
		///	</param>		
		public void CreateLinkedMailbox(
			string mailboxDomainArg,
			string userLogonNameArg,
			string nameArg,
			IAdmObjectReference organizationalUnitArg,
			string aliasArg,
			IADs storageDatabasePathArg,
            IAdmObjectReference addressBookPolicyArg,
            bool needBuildUniqueNamesArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(mailboxDomainArg, nameof(mailboxDomainArg));
			ExceptionHelper.ThrowIfNullOrEmpty(userLogonNameArg, nameof(userLogonNameArg));
			ExceptionHelper.ThrowIfNullOrEmpty(nameArg, nameof(nameArg));

			// The unique-name building runs only after both names have passed the empty check, so
			// the inner checks always hold.
			if (needBuildUniqueNamesArg)
			{
				if (!string.IsNullOrEmpty(nameArg))
				{
					nameArg = AdmUserHelper.PrepareUniqueObjectName(
						nameArg,
						organizationalUnitArg,
						mailboxDomainArg);
				}
				if (!string.IsNullOrEmpty(userLogonNameArg))
				{
					userLogonNameArg = AdmUserHelper.PrepareUniqueUserPrincipalName(userLogonNameArg, mailboxDomainArg);
				}
			}

			var op = new CreateLinkedMailboxExchangeOperation(
				this,
				nameArg,
				userLogonNameArg,
				mailboxDomainArg,
				aliasArg,
				storageDatabasePathArg,
                organizationalUnitArg,
				addressBookPolicyArg);
			ExecuteExchangeOperation(op);
			ResetRecipientInfo();
		}

		public void PingIAdmExchangeMailboxOps2()
		{}

		///<inheritdoc cref="IAdmExchangeMailboxOps3"/>
		public void ConvertMailboxTo(ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxTypeArg)
		{
			var op = new ConvertMailboxExchangeOperation(this, mailboxTypeArg);
			ExecuteExchangeOperation(op);
			ResetRecipientInfo();
		}


        ///<inheritdoc cref="IAdmMoveExchangeMailboxOps"/>
        public void CreateMoveMailboxRequest(string primaryMailboxTargetDatabasePathArg,
                                            string archiveMailboxTargetDatabasePathArg,
                                            int badItemLimitArg,
                                            int largeItemLimitArg)
		{
			var op = new CreateLocalMoveMailboxRequestOperation(this,
                                                                primaryMailboxTargetDatabasePathArg,
                                                                archiveMailboxTargetDatabasePathArg,
                                                                badItemLimitArg,
                                                                largeItemLimitArg);
			ExecuteExchangeOperation(op);
		}

        ///<inheritdoc cref="IAdmMoveExchangeMailboxOps"/>
        public IAdmMoveExchangeMailboxRequestInfo GetMoveMailboxRequestInfo(bool includeReportArg)
		{
			var op = new GetMoveMailboxRequestInfoOperation(this, includeReportArg);
			ExecuteExchangeOperation(op, isChangeOp: false);
			return op.Result;
		}

        ///<inheritdoc cref="IAdmMoveExchangeMailboxOps"/>
        public void CancelMoveMailboxRequest()
		{
			var op = new DeleteMoveMailboxRequestOperation(this);
			ExecuteExchangeOperation(op);
		}

        ///<inheritdoc cref="IAdmMoveExchangeMailboxOps"/>
        public void DeleteMoveMailboxRequest()
		{
			var op = new DeleteMoveMailboxRequestOperation(this);
			ExecuteExchangeOperation(op);
		}

        ///<inheritdoc cref="IAdmMoveExchangeMailboxOps"/>
        public void PingIAdmMoveExchangeMailboxOps()
		{}

        ///<inheritdoc cref="IAdmMoveExchangeMailboxOps"/>
        [Obsolete($"Use {nameof(CreateMoveMailboxToM365Request)}(string mrsProxyHostNameArg, string targetDeliveryDomainArg) instead.")]
		public void CreateMoveMailboxToM365Request(string mrsProxyHostNameArg, string targetDeliveryDomainArg, int badItemLimitArg, int largeItemLimitArg)
		{
            CreateMoveMailboxToM365Request(mrsProxyHostNameArg, targetDeliveryDomainArg);
		}

        ///<inheritdoc cref="IAdmMoveExchangeMailboxOps"/>
        public void CreateMoveMailboxToM365Request(string mrsProxyHostNameArg, string targetDeliveryDomainArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(mrsProxyHostNameArg, nameof(mrsProxyHostNameArg));
			ExceptionHelper.ThrowIfNullOrEmpty(targetDeliveryDomainArg, nameof(targetDeliveryDomainArg));

			var op = new CreateMoveMailboxToM365RequestOperation(
				this,
				mrsProxyHostNameArg,
				targetDeliveryDomainArg);

			ExecuteExchangeOperation(op);
		}

        ///<inheritdoc cref="IAdmMoveExchangeMailboxOps"/>
        [Obsolete($"Use {nameof(CreateMoveMailboxToM365Request)} instead.")]
        public void CreateMoveMailboxToO365Request(string mrsProxyHostNameArg, string targetDeliveryDomainArg, int badItemLimitArg, int largeItemLimitArg)
        {
            CreateMoveMailboxToM365Request(mrsProxyHostNameArg, targetDeliveryDomainArg);
        }

        ///<inheritdoc cref="IAdmMoveExchangeMailboxOps"/>
        [Obsolete($"Use {nameof(CreateMoveMailboxFromM365Request)}(string remoteTargetDatabaseArg, string mrsProxyHostNameArg, string targetDeliveryDomainArg) instead.")]
        public void CreateMoveMailboxFromM365Request(
			string remoteTargetDatabaseArg,
			string mrsProxyHostNameArg,
			string targetDeliveryDomainArg,
			int badItemLimitArg,
			int largeItemLimitArg)
		{
            CreateMoveMailboxFromM365Request(remoteTargetDatabaseArg, mrsProxyHostNameArg, targetDeliveryDomainArg);
        }

        ///<inheritdoc cref="IAdmMoveExchangeMailboxOps"/>
        public void CreateMoveMailboxFromM365Request(
            string remoteTargetDatabaseArg,
            string mrsProxyHostNameArg,
            string targetDeliveryDomainArg)
        {
			var op = new CreateMoveMailboxFromM365RequestOperation(
				this,
				mrsProxyHostNameArg,
				targetDeliveryDomainArg,
				remoteTargetDatabaseArg);

			ExecuteExchangeOperation(op);
		}

        ///<inheritdoc cref="IAdmMoveExchangeMailboxOps"/>
        [Obsolete($"Use {nameof(CreateMoveMailboxFromM365Request)} instead.")]
        public void CreateMoveMailboxFromO365Request(
            string remoteTargetDatabaseArg,
            string mrsProxyHostNameArg,
            string targetDeliveryDomainArg,
            int badItemLimitArg,
            int largeItemLimitArg)
        {
            CreateMoveMailboxFromM365Request(remoteTargetDatabaseArg, mrsProxyHostNameArg, targetDeliveryDomainArg);
        }

        ///<inheritdoc cref="IAdmMoveExchangeMailboxOps"/>
        public void PingIAdmMoveExchangeMailboxOps2()
        {}


		///<inheritdoc cref="IAdmExportExchangeMailboxOps"/>
		public string CreateMailboxExportRequest(string filePathArg, int badItemLimitArg, int largeItemLimitArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(filePathArg, nameof(filePathArg));

			// Exchange cmdlet treats the entire string as request name in case the name contains spaces,
			// so to run cmdlets successfully, we have to use GUIDs only until Exchange fixes this bug.

			var requestId =
				Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture).Substring(startIndex: 0, length: 16);

			var op = new CreateMailboxExportRequestOperation(this, requestId, filePathArg,
				badItemLimitArg, largeItemLimitArg);
			ExecuteExchangeOperation(op);

			return requestId;
		}

		///<inheritdoc cref="IAdmExportExchangeMailboxOps"/>
		public IAdmExportExchangeMailboxRequestInfo GetMailboxExportRequestInfo(
			string requestIdArg,
			bool includeReportArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(requestIdArg, nameof(requestIdArg));

			var op = new GetMailboxExportRequestStatusOperation(this, requestIdArg, includeReportArg);
			ExecuteExchangeOperation(op, false);

			return op.RequestInfo;
		}

		///<inheritdoc cref="IAdmExportExchangeMailboxOps"/>
		public void CancelMailboxExportRequest(string requestIdArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(requestIdArg, nameof(requestIdArg));

			var op = new DeleteMailboxExportRequestOperation(this, requestIdArg);
			ExecuteExchangeOperation(op);
		}

		///<inheritdoc cref="IAdmExportExchangeMailboxOps"/>
		public void DeleteMailboxExportRequest(string requestIdArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(requestIdArg, nameof(requestIdArg));

			var op = new DeleteMailboxExportRequestOperation(this, requestIdArg);
			ExecuteExchangeOperation(op);
		}

		///<inheritdoc cref="IAdmExportExchangeMailboxOps"/>
		public void PingIAdmExportExchangeMailboxOps()
		{}

		#region IAdmLyncOps3
		///<inheritdoc cref="IAdmLyncOps"/>
		public bool IsLyncEnabled
		{
			get
			{
				return AdsiHelper.GetAttributeValue<bool>(this, "msRTCSIP-UserEnabled", false, false);
			}
		}

		///<inheritdoc cref="IAdmLyncOps"/>
		public void LyncEnable(
			string poolFqdnArg,
			string sipAddressArg,
			ADM_LYNCTELEPHONYMODE_ENUM telephonyOptionsArg,
			string lineUriArg,
			string lineServerUriArg)
		{
			LyncEnable3(
				poolFqdnArg,
				sipAddressArg,
				telephonyOptionsArg,
				lineUriArg,
				lineServerUriArg,
				null,
				null,
				null);
		}


        ///<inheritdoc cref="IAdmLyncOps"/>
		public void LyncDisable()
		{
			// Disabling a user who is not enabled does nothing, and it does not look up the pool.
			if (!IsLyncEnabled)
			{
				return;
			}

			var poolFqdn = GetLyncPoolFqdn();

			var connector = GetDirectoryConnector();
			var context = CreateConnectorOperationContext();
			connector.UserOperations.LyncOperations.LyncDisable(ObjectInfo.Path, poolFqdn, context);
		}

		///<inheritdoc cref="IAdmLyncOps"/>
		public string GetLyncPoolFqdn()
		{
			return AdmLyncHelper.GetLyncPoolFqdn(this);
		}

		///<inheritdoc cref="IAdmLyncOps2"/>
		public void LyncEnable2(
			string poolFqdnArg,
			string sipAddressArg,
			ADM_LYNCTELEPHONYMODE_ENUM telephonyOptionsArg,
			string lineUriArg,
			string lineServerUriArg,
			IAdmLyncPolicy[] policiesArg)
		{
			LyncEnable3(
				poolFqdnArg,
				sipAddressArg,
				telephonyOptionsArg,
				lineUriArg,
				lineServerUriArg,
				policiesArg,
				null,
				null);
		}

        ///<inheritdoc cref="IAdmLyncOps2"/>
		public void PingIAdmLyncOps2()
		{ }

		///<inheritdoc cref="IAdmLyncOps3"/>
		public void LyncEnable3(
			string poolFqdnArg,
			string sipAddressArg,
			ADM_LYNCTELEPHONYMODE_ENUM telephonyOptionsArg,
			string lineUriArg,
			string lineServerUriArg,
			IAdmLyncPolicy[] policiesArg,
			IAdmLyncPolicy voicePolicy,
			IAdmLyncPolicy dialPlanPolicy)
		{
			var connector = GetDirectoryConnector();
			var context = CreateConnectorOperationContext();

			connector.UserOperations.LyncOperations.LyncEnable(ObjectInfo.Path, poolFqdnArg, sipAddressArg,
				telephonyOptionsArg, lineUriArg, lineServerUriArg, policiesArg, voicePolicy, dialPlanPolicy, context);
		}

		///<inheritdoc cref="IAdmLyncOps3"/>
		public void PingIAdmLyncOps3()
		{ }
		#endregion

		#region IAdmPasswordSelfServiceOps
		///<inheritdoc cref="IAdmPasswordSelfServiceOps.IsEnrolled"/>
		public bool IsEnrolled
		{
			get
			{
				var pssUser = new PssUserDecorator(this);
				return pssUser.IsEnrolled();
			}
		}

		///<inheritdoc cref="IAdmPasswordSelfServiceOps.EffectivePolicyDN"/>
		public string EffectivePolicyDN
		{
			get
			{
				return AdmUserHelper.GetEffectivePolicyDN(this);
			}
		}

		///<inheritdoc cref="IAdmPasswordSelfServiceOps.EnrollmentPolicyDN"/>
		public string EnrollmentPolicyDN
		{
			get
			{
				return AdmUserHelper.GetEnrollmentPolicyDN(this);
			}
		}

		///<inheritdoc cref="IAdmPasswordSelfServiceOps.PingPasswordSelfServiceOps"/>
		public void PingPasswordSelfServiceOps()
		{ }

        ///<inheritdoc cref="IAdmPasswordSelfServiceOps.GetEnrollmentParameters"/>
		public IAdmPasswordSelfServiceEnrollmentParameters GetEnrollmentParameters(
			ADM_PSSPOLICYTYPE_ENUM policyTypeArg)
		{
			var pssUser = new PssUserDecorator(this);
            return pssUser.GetEnrollmentParameters(policyTypeArg);
		}

		///<inheritdoc cref="IAdmPasswordSelfServiceOps.EnrollUser"/>
		public void EnrollUser(IAdmPasswordSelfServiceEnrollmentInfo enrollmentInfoArg)
		{
			var pssUser = new PssUserDecorator(this);
			pssUser.Enroll(enrollmentInfoArg);
		}

		///<inheritdoc cref="IAdmPasswordSelfServiceOps.DisenrollUser"/>
		public void DisenrollUser()
		{
			if (!this.IsEnrolled)
			{
				throw new DirectoryComException(
					PasswordSelfServiceStrings.ErrorUserNotEnrolled,
					ComHresult.FromWin32(ComErrorCode.ERROR_DS_UNWILLING_TO_PERFORM));
			}

			var pssUser = new PssUserDecorator(this);
            pssUser.Disenroll();
		}

		///<inheritdoc cref="IAdmPasswordSelfServiceOps.UnblockUser"/>
		public void UnblockUser()
		{
			AdmUserHelper.UnblockUser(this);
		}

		///<inheritdoc cref="IAdmPasswordSelfServiceOps2.VerificationCodeLength"/>
		public int VerificationCodeLength
		{
			get
			{
				return AdmUserHelper.PssVerificationCodeLength;
			}
		}

		///<inheritdoc cref="IAdmPasswordSelfServiceOps2.SendVerificationCodeViaSms"/>
		public string SendVerificationCodeViaSms(string mobileNumberArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(mobileNumberArg, nameof(mobileNumberArg));

			// The administrator policy is checked first, then the user policy. An error reading
			// either one counts as disabled for that policy.
			bool isSmsVerificationEnabled = false;

			try
			{
				if (GetEnrollmentParameters(ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_EFFECTIVE).SmsVerificationEnabled)
				{
					isSmsVerificationEnabled = true;
				}
			}
			catch (COMException)
			{}

			if (!isSmsVerificationEnabled)
			{
				try
				{
					if (GetEnrollmentParameters(ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_ENROLLMENT).SmsVerificationEnabled)
					{
						isSmsVerificationEnabled = true;
					}
				}
				catch(COMException)
				{}
			}

			if (!isSmsVerificationEnabled)
			{
				throw new UnwillingToPerformException(PasswordSelfServiceStrings.ErrorSmsVerificationDisabled);
			}


			var verificationCode = AdmUserHelper.GeneratePssVerificationCode();
			var msgContent = string.Format(
				CultureInfo.CurrentCulture,
				PasswordSelfServiceStrings.SendVerificationCodeMsgTemplate,
				verificationCode);

			SendSmsEx(mobileNumberArg, msgContent);
			// The code is returned to the caller so it can compare it with what the user enters.
			// This method stores nothing.
			return verificationCode;
		}

		///<inheritdoc cref="IAdmPasswordSelfServiceOps2.SendVerificationCodeViaEmail"/>
		public string SendVerificationCodeViaEmail(string emailArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(emailArg, nameof(emailArg));

			bool isEmailVerificationEnabled = false;

			try
			{
				if (((IAdmPasswordSelfServiceEnrollmentParameters2)GetEnrollmentParameters(ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_EFFECTIVE)).EmailVerificationEnabled)
				{
					isEmailVerificationEnabled = true;
				}
			}
			catch (COMException)
			{ }

			if (!isEmailVerificationEnabled)
			{
				try
				{
					if (((IAdmPasswordSelfServiceEnrollmentParameters2)GetEnrollmentParameters(ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_ENROLLMENT)).EmailVerificationEnabled)
					{
						isEmailVerificationEnabled = true;
					}
				}
				catch (COMException)
				{ }
			}

			if (!isEmailVerificationEnabled)
			{
				throw new UnwillingToPerformException(PasswordSelfServiceStrings.ErrorEmailVerificationDisabled);
			}


			var fullname = ObjectNameHelper.GetObjectName(this, ObjectNameFormattingOptions.None);
			var subject = string.Format(
				CultureInfo.CurrentCulture,
				PasswordSelfServiceStrings.SendVerificationCodeSubjTemplate,
				fullname);

			var verificationCode = AdmUserHelper.GeneratePssVerificationCode();
			var plainTextBody = string.Format(
				CultureInfo.CurrentCulture,
				PasswordSelfServiceStrings.SendVerificationCodeMsgTemplate,
				verificationCode);

            MailerFactory.Instance.Create().Send(emailArg, subject, plainTextBody, null, null);
            return verificationCode;
		}

		///<inheritdoc cref="IAdmPasswordSelfServiceOps2.PingIAdmPasswordSelfServiceOps2"/>
		public void PingIAdmPasswordSelfServiceOps2()
		{ }
		
		DateTime? IPasswordSelfServiceOps.InvitationLastSendTime
		{
			get
			{
				DateTime? time = FetchExtendingObjectProperty(
					"adm-EnrollmentInvitationLastSendTime",
					(DateTime?)null);
				return time?.ToLocalTime();
			}
		}

		string IPasswordSelfServiceOps.InvitationLastSendError
		{
			get
			{
				return FetchExtendingObjectProperty(
					"adm-EnrollmentInvitationLastSendError",
					(string)null);
			}
		}

		///<inheritdoc cref="IPasswordSelfServiceOps.EnrollmentInfo"/>
		EnrollmentInfo IPasswordSelfServiceOps.EnrollmentInfo
		{
			get
			{
				var pssUser = new PssUserDecorator(this);
				return pssUser.GetEnrollmentInfo();
			}
		}

		///<inheritdoc cref="IPasswordSelfServiceOps.IsBlocked"/>
		bool IPasswordSelfServiceOps.IsBlocked
		{
			get
			{
				IADsLargeInteger largeInteger = FetchExtendingObjectProperty(
					"adm-PasswordSelfServiceUnblockTimestamp",
					new AdsLargeInteger(0));

				// An unspecified timestamp means not blocked. "Never" means blocked with no end.
				// Any other value blocks until that time passes.
				if (AdsLargeInteger.IsUnspecified(largeInteger))
				{
					return false;
				}

				if (AdsLargeInteger.IsNever(largeInteger))
				{
					return true;
				}

				try
				{
					var dateTime = AdsiConvert.ToDateTime(largeInteger);
					return dateTime > DateTime.Now;
				}
				catch (ArgumentException)
				{}

				//invalid timestamp
				return false;
			}
		}

		///<inheritdoc cref="IPasswordSelfServiceOps.AddSelfPasswordResetAttempt"/>
		void IPasswordSelfServiceOps.AddSelfPasswordResetAttempt(
			bool successful,
			PasswordSelfServicePolicy policy,
			string clientContextHost,
			string uiHost)
		{
			var pssUser = new PssUserDecorator(this);
			pssUser.AddSelfPasswordResetAttempt(successful, policy, clientContextHost, uiHost);
		}

		///<inheritdoc cref="IPasswordSelfServiceOps.DisenrollUserSafe"/>
		void IPasswordSelfServiceOps.DisenrollUserSafe()
		{
			var pssUser = new PssUserDecorator(this);
			pssUser.Disenroll();
		}

		///<inheritdoc cref="IPasswordSelfServiceOps.ReenrollUser"/>
		void IPasswordSelfServiceOps.ReenrollUser(PasswordSelfServicePolicy enrollmentPolicy)
		{
			var pssUser = new PssUserDecorator(this);
			pssUser.Reenroll(enrollmentPolicy);
		}

		///<inheritdoc cref="IPasswordSelfServiceOps.TryReenrollForEffectivePolicy"/>
		bool IPasswordSelfServiceOps.TryReenrollForEffectivePolicy(
			out PasswordSelfServicePolicy newEnrollmentPolicy)
		{
			var pssUser = new PssUserDecorator(this);
			return pssUser.TryReenrollForEffectivePolicy(out newEnrollmentPolicy);
		}

		///<inheritdoc cref="IPasswordSelfServiceOps.GetEnrollmentPolicySafe"/>
		PasswordSelfServicePolicy IPasswordSelfServiceOps.GetEnrollmentPolicySafe()
		{
			var pssUser = new PssUserDecorator(this);
			return pssUser.GetPssEnrollmentPolicySafe();
		}

		///<inheritdoc cref="IPasswordSelfServiceOps.GetSelfPasswordResetAttempts"/>
		SelfPasswordResetAttemptCollection IPasswordSelfServiceOps.GetSelfPasswordResetAttempts()
		{
			var pssUser = new PssUserDecorator(this);
			return pssUser.GetSelfPasswordResetAttempts();
		}

		///<inheritdoc cref="IPasswordSelfServiceOps.GetBlockedSelfPasswordResetAttempt"/>
		SelfPasswordResetAttempt IPasswordSelfServiceOps.GetBlockedSelfPasswordResetAttempt()
		{
			var pssUser = new PssUserDecorator(this);
			return pssUser.GetBlockedSelfPasswordResetAttempt();
		}

		///<inheritdoc cref="IPasswordSelfServiceOps.SaveInvitationLastSendSuccessResult"/>
		void IPasswordSelfServiceOps.SaveInvitationLastSendSuccessResult()
		{
			var pssUser = new PssUserDecorator(this);
			pssUser.SaveInvitationLastSendSuccessResult();
		}


		///<inheritdoc cref="IPasswordSelfServiceOps.SaveInvitationLastSendErrorResult"/>
		void IPasswordSelfServiceOps.SaveInvitationLastSendErrorResult(string errorMessage)
		{
			var pssUser = new PssUserDecorator(this);
			pssUser.SaveInvitationLastSendErrorResult(errorMessage);
		}

		///<inheritdoc cref="IPasswordSelfServiceOps.SelfResetPassword"/>
		void IPasswordSelfServiceOps.SelfResetPassword(string newPassword)
		{
			// A self-service reset enforces password history and age, unlike an administrative
			// SetPassword.
			SetPassword(newPassword, mustChangePwdAtNextLogon: false, enforcePwdHistoryAndAgePolicies: true);


			if (this.DirectoryType == DirectoryType.OnPremise)
			{
				var aadUser = this.GetAzureADSyncedObject(true);
				if (aadUser is IPasswordSelfServiceOps passwordSelfServiceOps)
				{
					// The cloud account is reset directly only when regular password
					// synchronization would not handle it. A failure there is a warning, because
					// the on-premises reset has already succeeded.
					if (!M365PasswordSynchronizer.ShouldSync(this, true, out _))
					{
						try
						{
							passwordSelfServiceOps.SelfResetPassword(newPassword);
						}
						catch (Exception e)
						{
							var warning = string.Format(
								CultureInfo.CurrentCulture,
								Microsoft365Strings.ErrorResetPasswordEntraIdTemplate,
								e.Message);

							var executionLogEntry = new AdmExecutionLogEntry(
								errorCode: 1,
								MessageType.Warning,
								warning);

							OnExecutionEventOccur(new ExecutionEventOccurEventArgs(executionLogEntry));
						}
					}
				}
			}

			EventBus.Instance.Publish(new ObjectModifiedEvent(ObjectInfo, [AdsiNames.unicodePwd]));
		}
		#endregion

		#region IActionLogAwareObject members

		///<inheritdoc cref="IActionLogAwareObject"/>
		IAdmActionLog IActionLogAwareObject.GetActionLog()
		{
			return this.GetActionLog();
		}
		#endregion

		#region IAdmM365Account

		///<inheritdoc cref="Interop.Adsi.Microsoft365.IAdmM365Account"/>
		public string AssociatedTenantDN
		{
			get
			{
				return AdmUserHelper.GetAssociatedTenantDN(this);
			}
		}

		///<inheritdoc cref="Interop.Adsi.Microsoft365.IAdmM365Account"/>
		public Guid M365ObjectId
		{
			get
			{
				// An object with no GUID, such as one not yet created, has no cloud id, so the
				// connector is not called.
				if (ObjectInfo.ObjectGuid == Guid.Empty)
				{
					return Guid.Empty;
				}

				var result = CallConnectorMethod(
					(connector, context) =>
					{
						return connector.UserOperations.M365Operations.GetM365ObjectId(
							ObjectInfo.Path,
							GetAssociatedM365Tenant,
							context);
					});

				return result ?? Guid.Empty;
			}
		}

		///<inheritdoc cref="Interop.Adsi.Microsoft365.IAdmM365Account"/>
		public IAdmM365AccountProperties GetMicrosoft365Properties()
		{
			return AdmUserHelper.GetMicrosoft365Properties(this);
		}

		///<inheritdoc cref="Interop.Adsi.Microsoft365.IAdmM365Account"/>
		public void SetMicrosoft365Properties(IAdmM365AccountProperties propertiesArg)
		{
			if (propertiesArg == null)
			{
				throw new ArgumentNullException(nameof(propertiesArg));
			}

			AdmUserHelper.SetMicrosoft365Properties(this, propertiesArg);
		}

		///<inheritdoc cref="Interop.Adsi.Microsoft365.IAdmM365Account"/>
		public bool ValidateServices(
			string skuPartNumberArg,
			IAdmM365Service[] servicesArg,
			out string warningArg)
		{
			return AdmUserHelper.ValidateServices(this, skuPartNumberArg, servicesArg, out warningArg);
		}

		///<inheritdoc cref="Interop.Adsi.Microsoft365.IAdmM365Account"/>
		public void RevokeM365SignInSessions()
		{
			CallConnectorMethod(
				(connector, context) =>
				{
					connector.UserOperations.M365Operations.RevokeM365SignInSessions(
						ObjectInfo.Path,
						GetAssociatedM365Tenant,
						context);
				});

			EventBus.Instance.Publish(new SignSessionRevokeEvent(ObjectInfo));
		}
		#endregion IAdmM365Account

		#region IAdmExchangeRemoteMailboxOps

		///<inheritdoc cref="IAdmExchangeRemoteMailboxOps"/>
		public bool HasRemoteMailbox()
		{
			var connector = GetDirectoryConnector();
			var context = CreateConnectorOperationContext();
			return connector.ExchangeOperations.HasRemoteMailbox(ObjectInfo.Path, context);
		}

		///<inheritdoc cref="IAdmExchangeRemoteMailboxOps"/>
		public void EnableRemoteMailbox(string remoteRoutingAddressArg)
		{
			EnableRemoteMailboxEx(remoteRoutingAddressArg, null, false, false, false, null, null);
		}

		///<inheritdoc cref="IAdmExchangeRemoteMailboxOps"/>
		public void EnableRemoteMailboxEx(
			string remoteRoutingAddressArg,
			string aliasArg,
			bool equipmentArg,
			bool roomArg,
			bool archiveArg,
			string archiveNameArg,
			string primarySmtpAddressArg)
		{
			EnableRemoteMailboxEx2(
				remoteRoutingAddressArg,
				aliasArg,
				equipmentArg,
				roomArg,
				sharedArg: false,
				archiveArg,
				archiveNameArg,
				primarySmtpAddressArg);
		}

		///<inheritdoc cref="IAdmExchangeRemoteMailboxOps"/>
		public void DisableRemoteMailbox()
		{
			this.DisableRemoteMailboxEx(archiveArg: false);
		}

		///<inheritdoc cref="IAdmExchangeRemoteMailboxOps"/>
		public void PingIAdmExchangeRemoteMailboxOps()
		{}

		#endregion

		#region IAdmExchangeRemoteMailboxOps2

		///<inheritdoc cref="IAdmExchangeRemoteMailboxOps2"/>
		public void DisableRemoteMailboxEx(bool archiveArg)
		{
			var op = new DisableRemoteMailboxOperation(this, archiveArg);
			ExecuteExchangeOperation(op);
		}

		///<inheritdoc cref="IAdmExchangeRemoteMailboxOps2"/>
		public void PingIAdmExchangeRemoteMailboxOps2()
		{}
		#endregion

		#region IAdmExchangeRemoteMailboxOps3

		///<inheritdoc cref="IAdmExchangeRemoteMailboxOps3"/>
		public void EnableRemoteMailboxEx2(
			string remoteRoutingAddressArg,
			string aliasArg,
			bool equipmentArg,
			bool roomArg,
			bool sharedArg,
			bool archiveArg,
			string archiveNameArg,
			string primarySmtpAddressArg)
		{
			var op = new EnableRemoteMailboxOperation(
				this,
				remoteRoutingAddressArg,
				aliasArg,
				equipmentArg,
				roomArg,
				sharedArg,
				archiveArg,
				archiveNameArg,
				primarySmtpAddressArg);
			ExecuteExchangeOperation(op);
		}

		///<inheritdoc cref="IAdmExchangeRemoteMailboxOps3"/>
		public void PingIAdmExchangeRemoteMailboxOps3()
		{}

		#endregion

		#region IExchangeMailboxParametersLoader

		///<inheritdoc cref="IExchangeMailboxParametersLoader.FetchMobileDevices"/>
		public AdmExchangeMobileDeviceCollection FetchMobileDevices()
		{
			var op = new GetExchangeMobileDevicesOperation(this);
			ExecuteExchangeOperation(op, isChangeOp: false);
			return op.Result;
		}

		///<inheritdoc cref="IExchangeMailboxParametersLoader.FetchAutoMappings"/>
		public bool[] FetchAutoMappings(IList<AdmObjectReference> objectReferences)
		{
			var op = new GetExchangeAutoMappingsOperation(this, objectReferences);
			ExecuteExchangeOperation(op, isChangeOp: false);
			return op.Result;
		}

		#endregion IExchangeMailboxParametersLoader

		#region IAdmTotpEnrollmentOps

		public int OneTimePasswordLength => totpLength;

		public IAdmTotpSecretKeyInfo GenerateSecretKey()
		{
			// This makes a random SHA-1 key encoded in Base32. The issuer is the tenant name for
			// cloud domains and the NetBIOS name for on-premises ones.
			var key = KeyGeneration.GenerateRandomKey(OtpHashMode.Sha1);
			var secretKey = Base32Encoding.ToString(key);
			// The account label falls back to sAMAccountName when there is no UPN.
			var accountName = AdsiHelper.GetAttributeValue<string>(this, AdsiNames.userPrincipalName, null)
				?? (string)Get(AdsiNames.sAMAccountName);
			var managedDomain = ManagedDomainServices.GetManagedDomain(AdsiHelper.GetObjectDomain(ObjectInfo.DN));
			var issuer = managedDomain.DirectoryType == DirectoryType.AzureAD
				? ((AzureADManagedDomain)managedDomain).TenantName
				: ((OnPremiseManagedDomain)managedDomain).NetbiosName;
			var optAuthUrl = TotpKeyUrlBuilder.BuildTotpUrl(secretKey, issuer, accountName);
			return new AdmTotpSecretKeyInfo(secretKey, accountName, optAuthUrl);
		}

		public ADM_TOTPENROLLMENTAPPLICATION_ENUM[] GetApplicationsUserEnrolledIn()
		{
			var totpUser = new TotpUserDecorator(this);
			var enrollments = totpUser.GetAllEnrollments();
			if (enrollments.IsNullOrEmpty())
			{
				return Array.Empty<ADM_TOTPENROLLMENTAPPLICATION_ENUM>();
			}

			var res = new ADM_TOTPENROLLMENTAPPLICATION_ENUM[enrollments.Count];
			for (int i = 0; i < enrollments.Count; i++)
			{
				var enrollment = enrollments[i];
				res[i] = enrollment.Application;
			}
			return res;
		}

		public DateTime GetActivationTime(ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationArg)
		{
			var totpUser = new TotpUserDecorator(this);
			var enrollment = totpUser.GetAppEnrollment(applicationArg);
			if (enrollment == null)
			{
				var appName = TotpApplicationNameHelper.GetApplicationName(applicationArg);
				var message = string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorUserIsNotEnrolledWithApplicationTemplate,
					appName);
				throw new InvalidOperationException(message);
			}

			return enrollment.EnrollmentTime;
		}

		public DateTime GetLastActivationTime()
		{
			var totpUser = new TotpUserDecorator(this);
			var enrollments = totpUser.GetAllEnrollments();
			if (enrollments.IsNullOrEmpty())
			{
				return DateTime.MinValue;
			}

			// DateTime.MinValue stands for "no enrollment". The activation-date handler relies on
			// this to return no value.
			var lastActivationTime = DateTime.MinValue;
			foreach (var enrollment in enrollments)
			{
				if (enrollment.EnrollmentTime > lastActivationTime)
				{
					lastActivationTime = enrollment.EnrollmentTime;
				}
			}
			return lastActivationTime;
		}

		public bool VerifyOneTimePassword(
			ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationArg,
			string oneTimePasswordArg)
		{
			var totpUser = new TotpUserDecorator(this);
			var enrollment = totpUser.GetAppEnrollment(applicationArg);
			if (enrollment == null)
			{
				var appName = TotpApplicationNameHelper.GetApplicationName(applicationArg);
				var message = string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorUserIsNotEnrolledWithApplicationTemplate,
					appName);
				throw new InvalidOperationException(message);
			}

			var totp = new OtpNet.Totp(enrollment.SecretCode);
			// The window accepts one earlier time step and no later ones, so a code from the
			// previous 30-second step still passes.
			var window = new VerificationWindow(1, 0);
			return totp.VerifyTotp(oneTimePasswordArg, out long timeStepMatched, window);
		}

		public bool PreCheckSecretKey(string secretKeyArg, string oneTimePasswordArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(secretKeyArg, nameof(secretKeyArg));
			ExceptionHelper.ThrowIfNullOrEmpty(oneTimePasswordArg, nameof(oneTimePasswordArg));

			var secretCode = Base32Encoding.ToBytes(secretKeyArg);
			var totp = new OtpNet.Totp(secretCode);
			var window = new VerificationWindow(1, 0);
			return totp.VerifyTotp(oneTimePasswordArg, out long timeStepMatched, window);
		}


		public void EnrollTotp(
			ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationArg,
			string secretKeyArg,
			string oneTimePasswordArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(secretKeyArg, nameof(secretKeyArg));
			// The one-time code is optional. When it is given it must match the key before
			// anything is stored.
			if (!string.IsNullOrEmpty(oneTimePasswordArg) && !PreCheckSecretKey(secretKeyArg, oneTimePasswordArg))
			{
				throw new ArgumentException(Strings.ErrorPassedOneTimePasswordIsInvalid);
			}

			var totpUser = new TotpUserDecorator(this);

			// An existing enrollment for the same application is replaced, so each application has
			// at most one enrollment.
			var enrollment = totpUser.GetAppEnrollment(applicationArg);
			if (enrollment != null)
			{
				totpUser.DeleteEnrollmentInfo(enrollment);
			}

			// The enrollment time is stored in UTC.
			var enrollmentTime = DateTime.Now.ToUniversalTime();
			var secretCode = Base32Encoding.ToBytes(secretKeyArg);
			enrollment = new TotpEnrollmentInfo(applicationArg, secretCode, enrollmentTime);
			totpUser.AddEnrollment(enrollment);
		}

		public void DisenrollTotp(ADM_TOTPENROLLMENTAPPLICATION_ENUM[] applicationsArg)
		{
			var totpUser = new TotpUserDecorator(this);
			var enrollments = totpUser.GetAllEnrollments();

			if (enrollments.IsNullOrEmpty())
			{
				return;
			}

			// Applications that are not enrolled are ignored. Nothing is deleted when no requested
			// application matches.
			var apps = new HashSet<ADM_TOTPENROLLMENTAPPLICATION_ENUM>(applicationsArg);
			var disenrollments = new List<TotpEnrollmentInfo>();
			foreach (var enrollment in enrollments)
			{
				if (apps.Contains(enrollment.Application))
				{
					disenrollments.Add(enrollment);
				}
			}

			if (disenrollments.IsNullOrEmpty())
			{
				return;
			}

			totpUser.DeleteEnrollmentInfo(disenrollments);
		}

		public void PingIAdmTotpEnrollmentOps()
		{
		}

		#endregion IAdmTotpEnrollmentOps

		#region IM365Account implementation

		M365AccountInfo IM365Account.GetAccountInfo(M365Tenant tenant)
		{
			var connector = GetDirectoryConnector();
			var context = CreateConnectorOperationContext();
			return connector.UserOperations.M365Operations.GetAccountInfo(
				ObjectInfo.Path,
				tenant,
				context);
		}

		void IM365Account.SetProperties(AdmM365AccountProperties properties, M365Tenant tenant)
		{
			var helper = new SaveM365PropertiesHelper(this);
			helper.SaveProperties(properties, tenant);
		}

		#endregion IM365Account implementation

		#region IChangePassword implementation

		public CanChangePasswordResult CanChange()
		{
			return CallConnectorMethod(
				(connector, context) =>
				{
					return connector.UserOperations.PasswordOperations.CanChangePassword(
						ObjectInfo.Path,
						context);
				});
		}

		public ConfirmPasswordResult ConfirmPassword(string password)
		{
			ExceptionHelper.ThrowIfNull(password, nameof(password));

			return CallConnectorMethod(
				(connector, context) =>
				{
					return connector.UserOperations.PasswordOperations.ConfirmPassword(
						ObjectInfo.Path,
						password,
						context);
				});
		}

		#endregion IChangePassword implementation

		#region IAdmResetMfa

		///<inheritdoc cref="Interop.Adsi.IAdmResetMfa"/>
		public void ResetMfa(ADM_TOTPENROLLMENTAPPLICATION_ENUM[] adaxesTotpAppsArg, bool resetM365Arg)
		{
			// The M365 reset is attempted only when the user has a cloud object id. Reading
			// M365ObjectId goes through the connector.
			if (resetM365Arg && M365ObjectId != Guid.Empty)
			{
				CallConnectorMethod(
					(connector, context) =>
					{
						connector.UserOperations.M365Operations.ResetM365Mfa(
							ObjectInfo.Path,
							GetAssociatedM365Tenant,
							context);
					});
			}

			// A null list skips the local authenticator-app reset, while an empty list reaches
			// DisenrollTotp and removes nothing.
			if (adaxesTotpAppsArg != null)
			{
				DisenrollTotp(adaxesTotpAppsArg);
			}
		}

		#endregion

		#region IAccountTokenOps

		public string CreateToken(string name, string description, DateTime? expiresAt)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
			return AccountTokenManager.CreateToken(this, name, description, expiresAt);
		}

		public AccountToken GetToken(string name)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
			return AccountTokenManager.GetToken(this, name);
		}

		public AccountToken[] GetAllTokens()
		{
			return AccountTokenManager.GetAllTokens(this);
		}

		public void DeleteToken(string name)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
			AccountTokenManager.DeleteToken(this, name);
		}

		public void DeleteAllTokens()
		{
			AccountTokenManager.DeleteAllTokens(this);
		}

		#endregion

		#region IAuthTicketRevocationChecker

		AuthTicketRevokeReason? IAuthTicketRevocationChecker.GetTicketRevokeReason(AuthenticationTicketInfo ticket)
		{
			return CallConnectorMethod(
				(connector, context) =>
				{
					return connector.UserOperations.GetAuthTicketRevokeReason(
						ObjectInfo.Path,
						ticket,
						context);
				});
		}

		#endregion IAuthTicketRevocationChecker

		// This resets the password and then pushes the new password to external synchronizers.
		// Synchronizer failures become warnings and do not become exceptions.
		private void SetPassword(string newPassword, bool? mustChangePwdAtNextLogon, bool enforcePwdHistoryAndAgePolicies)
		{
			CallConnectorMethod(
				(connector, context) =>
				{
					connector.UserOperations.PasswordOperations.ResetPassword(
						ObjectInfo.Path,
						newPassword,
						mustChangePwdAtNextLogon,
						enforcePwdHistoryAndAgePolicies,
						context);
				});

			// Only an explicit true forwards the must-change flag. Null and false are synchronized
			// the same way.
			if (mustChangePwdAtNextLogon.HasValue && mustChangePwdAtNextLogon.Value)
			{
				SynchronizePassword(newPassword, mustChangePwdAtNextLogon: true);
			}
			else
			{
				SynchronizePassword(newPassword);
			}
		}

		// A missing userParameters attribute or an unparsable value both yield empty settings, so
		// any setter then writes a fresh blob, and the unparsable old contents are replaced.
		private UserParamsValue GetTerminalServicesSettings()
		{
			object value = null;
			try
			{
				value = Get("userParameters");
			}
			catch (COMException e)
			{
				if (e.ErrorCode != ComHresult.ADS_PROPERTY_NOT_FOUND)
				{
					throw;
				}
			}

			try
			{
				return UserParamsValue.CreateFromLdapValue(value);
			}
			catch (Exception)
			{
				return new UserParamsValue();
			}
		}

		protected override void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> handlers)
		{
			base.AddCustomPropertyHandlers(handlers);
			handlers.Add(customPropertyHandlers);
		}

		// Each synchronizer runs independently. One failure adds a warning and does not stop the
		// others.
		private void SynchronizePassword(string newPassword, bool mustChangePwdAtNextLogon = false)
		{
			IExternalPasswordSynchronizer[] synchronizers =
			{
				new M365PasswordSynchronizer(),
			};

			var syncContext = new SynchronizePasswordContext { Object = this };
			if (mustChangePwdAtNextLogon)
			{
				syncContext.Options |= SynchronizePasswordOptions.MustChangePwdAtNextLogon;
			}

			foreach (var synchronizer in synchronizers)
			{
				try
				{
					synchronizer.ResetPassword(newPassword, syncContext);
				}
				catch (Exception e)
				{
					syncContext.Warnings.Add(e.Message);
				}
			}

			foreach (var warning in syncContext.Warnings)
			{
				var executionLogEntry = new AdmExecutionLogEntry(errorCode: 1, MessageType.Warning, warning);
				OnExecutionEventOccur(new ExecutionEventOccurEventArgs(executionLogEntry));
			}
		}

		private static string ExtractPasswordFromModification(PropertyModification unicodePwdModification)
		{
			if (unicodePwdModification == null)
			{
				throw new ArgumentNullException(nameof(unicodePwdModification));
			}

			// During creation the password is held back here, not written with the object, and is
			// set only after the object exists in the directory. A clear or an empty modification
			// yields null, and then no password is set after creation.
			if (unicodePwdModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ||
				unicodePwdModification.Values.Count == 0)
			{
				return null;
			}

			var unicodePwd = unicodePwdModification.Values[0] as byte[];
			if (unicodePwd != null)
			{
				return AdsiConvert.ConvertPasswordFromUnicodePwd(unicodePwd);
			}

			return unicodePwdModification.Values[0] as string;
		}

		private bool IsNormalUserAccount()
		{
			var samAccountType = AdsiHelper.GetAttributeValue<int>(this, "sAMAccountType", 0, false);
			return samAccountType == samNormalUserAccount;
		}

		// With throwExceptionOnError false, a missing tenant or missing credentials both give
		// null. With it true, each case has its own error.
		private M365Tenant GetAssociatedM365Tenant(bool throwExceptionOnError)
		{
			var tenant = M365TenantManager.Instance.GetAssociatedTenant(this);
			if (throwExceptionOnError)
			{
				if (tenant == null)
				{
					throw new UnwillingToPerformException(Microsoft365Strings.ErrorNoTenantAssociatedWithUser);
				}

				if (tenant.Credential == null)
				{
					var message = string.Format(
						CultureInfo.CurrentCulture,
						Microsoft365Strings.ErrorNoCredentialsForAssociatedTenantTemplate,
						tenant.Name);
					throw new UnwillingToPerformException(message);
				}
			}
			else if (tenant == null || tenant.Credential == null)
			{
				return null;
			}

			return tenant;
		}

		private sealed class CanNotChangePasswordPropertyHandler : SingleCustomPropertyHandler
		{
			public CanNotChangePasswordPropertyHandler()
				: base("adm-CanNotChangePassword", false, ADSTYPEENUM.ADSTYPE_BOOLEAN)
			{
			}

			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				// An unbound object (not yet created) has no stored value, so nothing is returned.
				// A connector that does not support the setting also gives no value.
				if (!context.TargetObject.ObjectInfo.Bound)
				{
					return null;
				}

				var connector = context.TargetObject.GetDirectoryConnector();
				var connectorContext = context.TargetObject.CreateConnectorOperationContext();

				try
				{
					var value = connector.UserOperations.PasswordOperations.GetCanNotChangePassword(
						context.TargetObject.ObjectInfo.Path,
						connectorContext);
					return new object[] { value };
				}
				catch (NotSupportedException) {}

				return null;
			}

			protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
			{
				if (propertyModification == null)
				{
					throw new ArgumentNullException(nameof(propertyModification));
				}
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				base.WriteProperty(propertyModification, context);

				bool newValue;
				// Clear and delete both mean false. Any other operation must carry exactly one
				// boolean value.
				if (propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ||
					propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
				{
					newValue = false;
				}
				else if (propertyModification.Values.Count != 1 ||
						propertyModification.Values[0].GetType() != typeof(bool))
				{
					throw (new ComExceptionBuilder(ComHresult.FromWin32(ComErrorCode.ERROR_DS_UNWILLING_TO_PERFORM)))
						.CreateException();
				}
				else
				{
					newValue = (bool)propertyModification.Values[0];
				}

				// A new object starts with false, so writing false during creation is skipped.
				if (context.IsObjectBeingCreated && !newValue)
				{
					// Nothing to do - CanNotChangePassword is false anyway.
					return;
				}

				var connector = context.TargetObject.GetDirectoryConnector();
				var connectorContext = context.TargetObject.CreateConnectorOperationContext();

				var currentValue = connector.UserOperations.PasswordOperations.GetCanNotChangePassword(
						context.TargetObject.ObjectInfo.Path,
						connectorContext);

				// The call to the connector is skipped when the value would not change.
				if (currentValue == newValue)
				{
					return;
				}

				connector.UserOperations.PasswordOperations.SetCanNotChangePassword(
					context.TargetObject.ObjectInfo.Path,
					newValue,
					connectorContext);
			}
		}

		private sealed class UserOrGroupThatCanJoinComputerToDomainPropertyHandler : SingleCustomPropertyHandler
		{
			public UserOrGroupThatCanJoinComputerToDomainPropertyHandler()
				: base(
					"adm-UserOrGroupThatCanJoinComputerToDomain",
					isReadOnly: false,
					adsPropertyType: ADSTYPEENUM.ADSTYPE_BOOLEAN)
			{ }

			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				// The value is write-only.
				return null;
			}

			protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
			{
				if (propertyModification == null)
				{
					throw new ArgumentNullException(nameof(propertyModification));
				}
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				base.WriteProperty(propertyModification, context);

				try
				{
					// Only append and update set a principal. Clear and delete do nothing here.
					if (propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND ||
						propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
					{
						if (propertyModification.PropertyType != ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING &&
							propertyModification.PropertyType != ADSTYPEENUM.ADSTYPE_OCTET_STRING)
						{
							var message = ExceptionHelper.FormatMessage(
								AdsiStrings.ErrorPropertyAdsTypeIncorrectTwoTypesTemplate,
								"adm-UserOrGroupThatCanJoinComputerToDomain",
								ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
								ADSTYPEENUM.ADSTYPE_OCTET_STRING);

							throw new DirectoryComException(
								message,
								ComHresult.FromWin32(ComErrorCode.ERROR_DS_UNWILLING_TO_PERFORM));
						}

						var sid = ConvertToSid(propertyModification.Values[index: 0]);

						var connector = context.TargetObject.GetDirectoryConnector();
						var connectorContext = context.TargetObject.CreateConnectorOperationContext();

						connector.UserOperations.SetUserOrGroupThatCanJoinComputerToDomain(
							context.TargetObject.ObjectInfo.Path,
							sid,
							connectorContext);
					}
				}
				catch (COMException e)
				{
					// Failure is not fatal for the account creation process. We log it and pass on.
					if (context.IsObjectBeingCreated)
					{
						var errorMessage = ExceptionHelper.FormatMessage(
							AdsiStrings.ErrorPropertyWasNotSetTemplate,
							PropertyName,
							e.Message);

						var executionLogEntry = new AdmExecutionLogEntry(e.ErrorCode, MessageType.Warning, errorMessage);
						context.TargetObject.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(executionLogEntry));
					}
					else
					{
						throw;
					}
				}
			}

			/// <summary>
			/// The value may be a binary SID, a SID string, or a path or DN whose objectSid is
			/// read.
			/// </summary>
			private static Sid ConvertToSid(Object value)
			{
				var octetString = value as byte[];
				if (octetString != null)
				{
					return new Sid(octetString, 0);
				}

				var str = value as string;
				if (str == null)
				{
					var message = ExceptionHelper.FormatMessage(
						AdsiStrings.ErrorPropertyAdsTypeIncorrectTwoTypesTemplate,
						"adm-UserOrGroupThatCanJoinComputerToDomain",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
						ADSTYPEENUM.ADSTYPE_OCTET_STRING);

					throw new DirectoryComException(
						message,
						ComHresult.FromWin32(ComErrorCode.ERROR_DS_UNWILLING_TO_PERFORM));
				}

				Sid sid;
				if (Sid.TryParse(str, out sid))
				{
					return sid;
				}

				// Seems to be an NT relative path or DN. We try to get 
				// the object_sid attribute and use in this case.
				var objectSidArray = AdsiHelper.GetAttributeValue<byte[]>(
					(IADsPropertyList)AdmObjectBinder.BindToObject(new AdsPath(null, str), null, false, [AdsiNames.objectSid]),
					AdsiNames.objectSid,
					null);

				if (objectSidArray == null)
				{
					throw new DirectoryComException(
						string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorConvertToSecurityIdentifierTemplate, str),
						ComHresult.FromWin32(ComErrorCode.ERROR_DS_UNWILLING_TO_PERFORM));
				}

				return new Sid(objectSidArray, 0);
			}
		}

		private sealed class AccountOptionsAndPasswordPropertyHandler : CustomPropertyHandler
		{
			/// <summary>
			/// This is the high bit of userAccountControl, 0x80000000, written as int.MinValue
			/// because the enum is signed.
			/// </summary>
			private const ADS_USER_FLAG_ENUM expiredPasswordBit = unchecked((ADS_USER_FLAG_ENUM)int.MinValue);

			private static readonly string[] properties =
				[
					AdsiNames.unicodePwd,
					AdsiNames.userAccountControl,
				];

			public override IEnumerable<string> GetPropertyNames()
			{
				return properties;
			}

			public override void PrepareRead(ReadPropertiesContext context)
			{}

			public override void ReadProperties(ReadPropertiesContext context)
			{}

			/// <summary>
			/// Provides processing of 'password' and 'userAccountControl' properties.
			/// </summary>
			/// <param name="context">
			/// Context of the update operation,
			/// See <see cref="WritePropertiesContext"/> class for details.
			/// </param>
			public override void PrepareWrite(WritePropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				// On an existing object, the password goes through the reset operation rather than
				// being written as an attribute, so it is pulled out of the write set here.
				if (!context.IsObjectBeingCreated)
				{
					// Password can be changed immediately.
					if (context.PropertiesToWrite.ContainsKey(AdsiNames.unicodePwd))
					{
						ResetPassword(context);
					}
					return;
				}


				if (context.TargetObject.DirectoryType == DirectoryType.OnPremise)
				{
					string postponedPassword = null;
					PropertyModification postponedUserAccountControl = null;

					if (context.PropertiesToWrite.ContainsKey(AdsiNames.unicodePwd))
					{
						postponedPassword = ExtractPasswordFromModification(
							context.PropertiesToWrite[AdsiNames.unicodePwd]);
						context.PropertiesToWrite.Remove(AdsiNames.unicodePwd);
					}

					if (context.PropertiesToWrite.ContainsKey(AdsiNames.userAccountControl))
					{
						var modification = context.PropertiesToWrite[AdsiNames.userAccountControl];

						if (modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE
						 || modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
						{
							var uacValue = modification.GetValue<int>();

							// A workstation or server trust flag has to go out with the create
							// request itself. So the create request carries only those two bits,
							// and the full value is written again once the object exists.
							if ((uacValue & (int)ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT) != 0 ||
								(uacValue & (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0)
							{
								// To fix a corruption of userAccountControl setting
								// passed with password - we have to set these flags 
								// only.
								var newUacValue = uacValue &
									((int)ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT
									| (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT);

								var newMod = new PropertyModification(
									modification.PropertyName,
									modification.PropertyType,
									modification.ControlCode,
									newUacValue);
								context.PropertiesToWrite[newMod.PropertyName] = newMod;
								postponedUserAccountControl = modification;
							}
							else
							{
								// For an ordinary account, userAccountControl is taken out of the
								// create request entirely and is applied only after the object
								// exists.
								context.PropertiesToWrite.Remove(AdsiNames.userAccountControl);

								// Setting account options for the new user, such as preventing
								// user from changing the password.
								postponedUserAccountControl = modification;

								// An enabled account without a password is marked as not requiring one
								// when the password policy does not allow empty passwords.
								var isAccountEnabled = ((uacValue & (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) == 0);
								// This flag is added only when the account is enabled, no password
								// was supplied and the policy has a nonzero minimum length.
								// Without it the post-creation userAccountControl write would be
								// refused for an enabled account with no password.
								if (String.IsNullOrEmpty(postponedPassword) &&
									isAccountEnabled &&
									DoesPolicyDenyEmptyPassword(context))
								{
									var uacValue2 = uacValue |
										(int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD;

									postponedUserAccountControl = new PropertyModification(
										modification.PropertyName,
										modification.PropertyType,
										modification.ControlCode,
										uacValue2);
								}
							}
						}
					}

					// State is saved only when something was postponed. WriteProperties treats a
					// null state as nothing to do.
					if (postponedPassword != null || postponedUserAccountControl != null)
					{
						var state = new WritePropertiesState(
							postponedPassword,
							postponedUserAccountControl);

						context.SaveCustomPropertyHandlerState(this, state);
					}
				}
			}

			public override void WriteProperties(WritePropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				// WriteProperties runs after the object has been created. A failure in either
				// postponed step is logged as a warning and does not undo the creation.
				var state = (WritePropertiesState)context.LoadCustomPropertyHandlerState(this);
				if (state == null)
				{
					return;
				}

				var targetObj = (AdmUser)context.TargetObject;

				// Setting password for the new user				
				if (String.IsNullOrEmpty(state.PasswordToSetAfterCreation) == false)
				{
					try
					{
						targetObj.SetPassword(state.PasswordToSetAfterCreation);
					}
					catch (COMException e)
					{
						var message = ExceptionHelper.FormatMessage(
							AdsiStrings.ErrorPasswordWasNotSetTemplate,
							e.Message);

						var executionLogEntry = new AdmExecutionLogEntry(e.ErrorCode, MessageType.Warning, message);
						targetObj.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(executionLogEntry));
					}
				}

                if (state.UserAccountControlEntryToSetAfterCreation != null)
				{
					try
					{
                        targetObj.ModifyObjectInDirectory([state.UserAccountControlEntryToSetAfterCreation]);
                    }
					catch (COMException e)
					{
						var message = ExceptionHelper.FormatMessage(
							AdsiStrings.ErrorPropertyWasNotSetTemplate,
							AdsiNames.userAccountControl,
							e.Message);

						var executionLogEntry = new AdmExecutionLogEntry(e.ErrorCode, MessageType.Warning, message);
						targetObj.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(executionLogEntry));
					}
				}
			}

			/// <summary>
			/// This removes unicodePwd from the write set and performs a reset. A clear or delete
			/// is treated as setting an empty password.
			/// </summary>
			private static void ResetPassword(WritePropertiesContext context)
			{
				PropertyModification passwordModification;
				if (!context.PropertiesToWrite.TryGetValue(AdsiNames.unicodePwd, out passwordModification))
				{
					return;
				}

				context.PropertiesToWrite.Remove(AdsiNames.unicodePwd);

				string password;
				var controlCode = passwordModification.ControlCode;
				if (controlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE
				 || controlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
				{
					if (passwordModification.PropertyType != ADSTYPEENUM.ADSTYPE_OCTET_STRING &&
						passwordModification.PropertyType != ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING)
					{
						var message = ExceptionHelper.FormatMessage(
							AdsiStrings.ErrorPropertyAdsTypeIsNotExpectedTypesTemplate,
							AdsiNames.unicodePwd,
							ADSTYPEENUM.ADSTYPE_OCTET_STRING,
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING);

						throw new DirectoryComException(
							message,
							ComHresult.FromWin32(ComErrorCode.ERROR_DS_UNWILLING_TO_PERFORM));
					}

					// A value that is neither a byte array nor a string gives null here, and null
					// is refused with the same type error as a wrong ADS type.
					password = ExtractPasswordFromModification(passwordModification);
					if (password == null)
					{
						var message = ExceptionHelper.FormatMessage(
							AdsiStrings.ErrorPropertyAdsTypeIsNotExpectedTypesTemplate,
							AdsiNames.unicodePwd,
							ADSTYPEENUM.ADSTYPE_OCTET_STRING,
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING);

						throw new DirectoryComException(
							message,
							ComHresult.FromWin32(ComErrorCode.ERROR_DS_UNWILLING_TO_PERFORM));
					}
				}
				else //Clear, Delete
				{
					password = string.Empty;					
				}

				bool? mustChangePwdAtNextLogon = null;
				PropertyModification pwdLastSetModification;

				// A pwdLastSet of 0 (unspecified) means the user must change the password at next
				// logon, and -1 means not. Either value is consumed here and turned into a reset
				// option. Any other value is left in place to be written normally.
				if (context.PropertiesToWrite.TryGetValue(AdsiNames.pwdLastSet, out pwdLastSetModification))
				{
					if (pwdLastSetModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
					{
						var value = AdsLargeInteger.ToInt64(pwdLastSetModification.GetValue<IADsLargeInteger>());

						if (AdsLargeInteger.IsUnspecified(value))
						{
							mustChangePwdAtNextLogon = true;							
							context.PropertiesToWrite.Remove(AdsiNames.pwdLastSet);
						}
						else if (value == -1)
						{
							mustChangePwdAtNextLogon = false;						
							context.PropertiesToWrite.Remove(AdsiNames.pwdLastSet);
						}

						PropertyModification userAccountControlModification;
						// The expired-password bit in a userAccountControl update being written in
						// the same request is kept in step with the pwdLastSet choice. Otherwise
						// that write could contradict it.
						if (mustChangePwdAtNextLogon != null &&
                            context.PropertiesToWrite.TryGetValue(AdsiNames.userAccountControl, out userAccountControlModification))
						{                                                        
							if (userAccountControlModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
							{
								var uac = (ADS_USER_FLAG_ENUM)userAccountControlModification.GetValue<int>();
								if (mustChangePwdAtNextLogon.Value)
								{
									uac |= expiredPasswordBit;
								}
								else
								{
									uac &= ~expiredPasswordBit;
								}

								context.PropertiesToWrite[AdsiNames.userAccountControl] = new PropertyModification(
									AdsiNames.userAccountControl,
									ADSTYPEENUM.ADSTYPE_INTEGER,
									ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                                    [(int)uac]);
                            }
                        }
					}
				}

				((AdmUser)context.TargetObject).SetPassword(password, mustChangePwdAtNextLogon, enforcePwdHistoryAndAgePolicies: false);
			}

			/// <summary>
			/// Any failure to read the policy counts as "allows empty password", so the
			/// not-required flag is then not added.
			/// </summary>
			private static bool DoesPolicyDenyEmptyPassword(WritePropertiesContext context)
			{
				try
				{
					var connector = context.TargetObject.GetDirectoryConnector();
					var connectorContext = context.TargetObject.CreateConnectorOperationContext();

					var result = connector.UserOperations.PasswordOperations.GetPasswordPolicy(
						context.TargetObject.ObjectInfo.Path,
						isNewObject: true,
						connectorContext);

					// A minimum length of 0 is the only value taken to mean that empty passwords
					// are allowed.
					return result.MinPasswordLength != 0;
				}
				catch (Exception)
				{
					return false;
				}
			}

			private sealed class WritePropertiesState
			{
				private readonly string passwordToSetAfterCreation;
				private readonly PropertyModification userAccountControlEntryToSetAfterCreation;

				public WritePropertiesState(
					string                      passwordToSetAfterCreation,
					PropertyModification       userAccountControlEntryToSetAfterCreation)
				{
					this.passwordToSetAfterCreation = passwordToSetAfterCreation;
					this.userAccountControlEntryToSetAfterCreation = userAccountControlEntryToSetAfterCreation;
				}

				public string PasswordToSetAfterCreation
				{
					get { return passwordToSetAfterCreation; }
				}
				public PropertyModification UserAccountControlEntryToSetAfterCreation { get => userAccountControlEntryToSetAfterCreation; }
            }
		}

		private sealed class PostponeSetPropertyAfterCreationPropertyHandler : CustomPropertyHandler
		{
			private readonly string[] properties;

			public PostponeSetPropertyAfterCreationPropertyHandler(string propertyName)
			{
				ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

				properties = new string[] { propertyName };
			}

			public override IEnumerable<string> GetPropertyNames()
			{
				return properties;
			}

			public override void PrepareRead(ReadPropertiesContext context)
			{}

			public override void ReadProperties(ReadPropertiesContext context)
			{}

			public override void PrepareWrite(WritePropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				// pwdLastSet and localPolicyFlags are only deferred during creation. On an
				// existing object they pass through to the normal write.
				if (context.IsObjectBeingCreated &&
					context.PropertiesToWrite.TryGetValue(PropertyName, out PropertyModification modification))
				{
					context.SaveCustomPropertyHandlerState(this, modification);
					context.PropertiesToWrite.Remove(PropertyName);
				}
			}

			public override void WriteProperties(WritePropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				// A deferred write that fails is reported as a warning, so the created object
				// stays in place.
				var modification = (PropertyModification)context.LoadCustomPropertyHandlerState(this);
				if (modification != null)
				{
					try
					{
                        context.TargetObject.ModifyObjectInDirectory([modification]);
                    }
					catch (COMException e)
					{
						var message = ExceptionHelper.FormatMessage(
							AdsiStrings.ErrorPropertyWasNotSetTemplate,
							PropertyName,
							e.Message);

						var executionLogEntry = new AdmExecutionLogEntry(e.ErrorCode, MessageType.Warning, message);
						context.TargetObject.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(executionLogEntry));
					}
				}
			}

			private string PropertyName
			{
				get
				{
					return properties[0];
				}
			}
		}

		private sealed class AdmPasswordExpiresPropertyHandler : SingleCustomPropertyHandler
		{
			public AdmPasswordExpiresPropertyHandler()
				: base("adm-PasswordExpires",
					   true,
					   ADSTYPEENUM.ADSTYPE_LARGE_INTEGER)
			{ }

			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}
				
				try
				{
					var timestamp = context.TargetObject.GetDirectoryConnector().UserOperations.PasswordOperations.GetPasswordExpiresTimestamp(
						context.TargetObject.ObjectInfo.Path,
						context.TargetObject.CreateConnectorOperationContext());

					// Connectors without support give no value. Any other error is logged and also
					// gives no value, so a read never fails because of this property.
					return [new AdsLargeInteger(timestamp)];
				}
				catch (NotSupportedException) { }
				catch (Exception e)
				{
					var objName = ObjectNameHelper.GetObjectNameForErrorMessage(context.TargetObject);
					Logger.Log(
						1113,
						objName,
						new LogMessageOptions { Exception = e });
				}

				return null;
			}
		}

		private abstract class ExpirationPropertyDaysLeftHandler : SingleCustomPropertyHandler
		{
			protected ExpirationPropertyDaysLeftHandler(string propertyName)
				: base(propertyName, true, ADSTYPEENUM.ADSTYPE_INTEGER)
			{ }

			/// <summary>
			/// "Never" and unspecified give no value, and a past date gives 0. Partial days are cut
			/// off, so 2.9 days left reads as 2.
			/// </summary>
			protected static int? ConvertTimestampToValue(long timestamp)
			{
				if(AdsLargeInteger.IsNever(timestamp) ||
				   AdsLargeInteger.IsUnspecified(timestamp))
				{
					return null;
				}

				DateTime time;
				try
				{
					time = AdsiConvert.ToDateTime(timestamp);
				}
				catch(ArgumentOutOfRangeException)
				{
					return null;
				}

				var now = DateTime.Now;
				int daysLeft = time < now ? 0 : (int)time.Subtract(now).TotalDays;
				
				return daysLeft;
			}
		}

		private sealed class AdmAccountExpiresDaysLeftPropertyHandler : ExpirationPropertyDaysLeftHandler
		{
			public AdmAccountExpiresDaysLeftPropertyHandler()
				: base("adm-AccountExpiresDaysLeft")
			{ }

			protected override void OnPropertyRequesting(ReadPropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}
				
				base.OnPropertyRequesting(context);
				// accountExpires is added to the same search so that the value can be computed
				// without another read.
				if(!context.TargetObjectRequestedProperties.ContainsKey("accountExpires"))
				{
					context.TargetObjectRequestedProperties.Add("accountExpires", "accountExpires");
				}
			}

			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				// A missing accountExpires is read as 0 (unspecified), which gives no value.
				long accountExpires = 0;
				if(context.TargetObjectSearchResult.Properties.Contains("accountExpires"))
				{
					accountExpires = (long)context.TargetObjectSearchResult.Properties["accountExpires"].Value;
				}
				
				int? result = ConvertTimestampToValue(accountExpires);
				if (result == null)
				{
					return null;
				}
				
				return [result.Value];
			}
		}

		private sealed class AdmPasswordExpiresDaysLeftPropertyHandler : ExpirationPropertyDaysLeftHandler
		{
			public AdmPasswordExpiresDaysLeftPropertyHandler()
				: base("adm-PasswordExpiresDaysLeft")
			{ }

			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				if (!context.TargetObject.ObjectInfo.Bound)
				{
					return null;
				}

				// This reads through a clone, so that fetching adm-PasswordExpires does not reload
				// properties on the object being read.
				var unbound = (IAdmObject)context.TargetObject.Clone();
				var requestedProperties = new[] { "adm-PasswordExpires" };
				unbound.GetInfoEx(requestedProperties, 0);

				IADsLargeInteger passwordExpires = AdsiHelper.GetAttributeValue<IADsLargeInteger>(
					(IADsPropertyList)unbound,
					"adm-PasswordExpires",
					defaultValue: null);

				if (passwordExpires == null)
				{
					return null;
				}

				int? result = ConvertTimestampToValue(AdsLargeInteger.ToInt64(passwordExpires));
				if (result == null)
				{
					return null;
				}

				return[result.Value];
			}
		}

		private sealed class InactivityDurationPropertyHandler : SingleCustomPropertyHandler
		{
			public InactivityDurationPropertyHandler()
				: base("adm-InactivityDuration", true, ADSTYPEENUM.ADSTYPE_INTEGER)
			{ }

			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				if (!context.TargetObject.ObjectInfo.Bound)
				{
					return null;
				}

				var duration = context.TargetObject.GetDirectoryConnector().UserOperations.GetApproximateInactiveAccountDuration(
					context.TargetObject.ObjectInfo.Path,
					context.TargetObject.CreateConnectorOperationContext());

				// Whole days, cut off. For example, 10.8 days gives 10.
				var value = (int)duration.TotalDays;
				return [value];
			}
		}

		private sealed class AdmWhenMarkedInactivePropertyHandler : ExtendingObjectPropertyHandler
		{
			public AdmWhenMarkedInactivePropertyHandler()
				: base(
					"adm-WhenMarkedInactive",
					isReadOnly: false,
					adsPropertyType: ADSTYPEENUM.ADSTYPE_UTC_TIME)
			{}

			protected override void OnPropertyRequesting(ReadPropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				base.OnPropertyRequesting(context);
				context.TargetObjectRequestedProperties[AdsiNames.userAccountControl] = AdsiNames.userAccountControl;
			}

			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				object[] valuesFromExtendingObject = base.FetchPropertyValues(context);

				if (valuesFromExtendingObject == null)
				{
					return null; 
				}

				// Reading the value on an enabled account clears the stored mark as a side effect
				// and returns nothing. The mark is kept only while the account is disabled.
				if (context.TargetObjectSearchResult.Properties.Contains(AdsiNames.userAccountControl) 
					&& ((int)context.TargetObjectSearchResult.Properties[AdsiNames.userAccountControl].Value &
						(int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) == 0)
				{
					var modification = new PropertyModification(
						"adm-WhenMarkedInactive",
						ADSTYPEENUM.ADSTYPE_UTC_TIME,
						ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR);
					context.ExtendingObject.ModifyObjectInDirectory([modification]);

					valuesFromExtendingObject = null;
				}

				return valuesFromExtendingObject;
			}
		}

		private sealed class AdmPasswordSelfServiceUnblockTimestampPropertyHandler : ExtendingObjectPropertyHandler
		{
			public AdmPasswordSelfServiceUnblockTimestampPropertyHandler()
				: base(
					"adm-PasswordSelfServiceUnblockTimestamp",
					isReadOnly: false,
					adsPropertyType: ADSTYPEENUM.ADSTYPE_LARGE_INTEGER)
			{ }

			protected override void WriteProperty(
				PropertyModification propertyModification,
				WritePropertiesContext context)
			{
				if (propertyModification == null)
				{
					throw new ArgumentNullException(nameof(propertyModification));
				}
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				// Special handling for "clear" operation
				if (propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
				{
					var pssUser = new PssUserDecorator(context.TargetObject, context.ExtendingObject);
					pssUser.Unblock();
				}
				else
				{
					base.WriteProperty(propertyModification, context);
				}
			}
		}

		/// <summary>
		/// This property handler synchronizes the userParameters attribute with the
		/// msNPAllowDialin/msRADIUSServiceType/msRADIUSCallbackNumber properties.
		/// </summary>
		private sealed class DialIn2UserParametersSyncPropertyHandler : CustomPropertyHandler
		{
			private static readonly string[] properties =
				[
					"msNPAllowDialin",
					"msRADIUSServiceType",
					"msRADIUSCallbackNumber",
				];

			public override IEnumerable<string> GetPropertyNames()
			{
				return properties;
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
				{
					throw new ArgumentNullException(nameof(context));
				}

				// if the msNPAllowDialin/msRADIUSServiceType/msRADIUSCallbackNumber attributes
				// are a subject of the modification operation then we have to synchronize the
				// userParameters attribute.
				var attr = properties.FirstOrDefault(
					propertyName => context.PropertiesToWrite.ContainsKey(propertyName));
				if (attr != null)
				{
                    context.SaveCustomPropertyHandlerState(this, true);
                }
			}

			public override void WriteProperties(WritePropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				var state = context.LoadCustomPropertyHandlerState(this);
				if (state == null)
				{
					return;
				}

				// Request values of the msNPAllowDialin/msRADIUSServiceType/msRADIUSCallbackNumber 
				// and userParameters attributes
				var requestedProperties = new List<string>(properties) { "userParameters" };
				// Values are read again after the main write, so the bitmap reflects what the
				// directory now holds and not only what this request sent.
				context.TargetObject.GetInfoEx(requestedProperties.ToArray(), 0);

				// Get actual values of the msNPAllowDialin/msRADIUSServiceType/msRADIUSCallbackNumber attributes.
				var msNPAllowDialin = (bool?)AdsiHelper.GetAttributeValue<bool?>(
					context.TargetObject.PropertyList,
					"msNPAllowDialin",
					null);

				var dialInType = AdsiHelper.GetAttributeValue<int?>(
					context.TargetObject.PropertyList,
					"msRADIUSServiceType",
					null);

				var callbackNumber = AdsiHelper.GetAttributeValue<string>(
					context.TargetObject.PropertyList,
					"msRADIUSCallbackNumber",
					null);

				// Get actual value of the userParameters attribute.
				UserParamsValue userParameters;
				try
				{
					userParameters = UserParamsValue.CreateFromLdapValue(
						AdsiHelper.GetAttributeValue<object>(
							context.TargetObject.PropertyList,
							"userParameters",
							null));
				}
				catch (Exception)
				{
					// The attribute is not set in the directory yet								
					userParameters = new UserParamsValue();
				}

				// Calculate a bitmap according to the source attributes values.
				short privilegeBitmap = 0;

				if ((msNPAllowDialin.HasValue) && msNPAllowDialin.Value)
				{
					privilegeBitmap += 8;
				}

				if (dialInType == 4)
				{
					// Callback is enabled
					if (string.IsNullOrEmpty(callbackNumber))
					{
						// Set by caller
						privilegeBitmap += 2;
					}
					else
					{
						// Set by user
						privilegeBitmap += 4;
					}
				}
				else
				{
					// No Callback
					privilegeBitmap += 1;
				}

				// Update the userParameters attribute
				UserParametersCallbackConfigurationOptions configOptions = userParameters.ReservedData as UserParametersCallbackConfigurationOptions;
				// Existing callback options are reused so that their other fields are kept. Only
				// UserPrivilege is overwritten.
				if (configOptions == null)
				{
					configOptions = new UserParametersCallbackConfigurationOptions();
				}

				configOptions.UserPrivilege = privilegeBitmap;
				userParameters.ReservedData = configOptions;

				var pm = new PropertyModification(
					"userParameters",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                    [userParameters.ToLdapValue()]);

                context.TargetObject.ModifyObjectInDirectory([pm]);
            }
        }

		private sealed class SubordinatesGuidPropertyHandler : SingleCustomPropertyHandler
		{
			private readonly bool directOnly;

			public SubordinatesGuidPropertyHandler(string propertyName, bool directOnly)
				: base(propertyName, true, ADSTYPEENUM.ADSTYPE_OCTET_STRING)
			{
				this.directOnly = directOnly;
			}

			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				if (!context.TargetObject.ObjectInfo.Bound)
				{
					return null;
				}

				var criteria = new Criteria(
					new SimpleCriteriaItem
					{
						Property = directOnly ? "manager" : "adm-SearchAttrAllManagers",
						Operator = "eq",
						Values = { context.TargetObject.ObjectInfo.Path.DN },
					},
					"*");

				var managedForests = new List<ManagedForest>();

				var domain = ManagedDomainServices.GetManagedDomainFor(context.TargetObject);
				if (domain == null)
				{
					return null;
				}

				managedForests.Add(ManagedDomainServices.GetManagedForest(domain.ForestName));

				// For an on-premises user the search also covers all cloud forests, so
				// subordinates held there are found.
				if (domain.DirectoryType == DirectoryType.OnPremise)
				{
					managedForests.AddRange(
						ManagedDomainServices.GetManagedForests(DirectoryType.AzureAD));
				}

				var results = InterForestQueries.FindObjects(managedForests, criteria, false, [AdsiNames.objectGuid]);

				if (results.Count == 0)
				{
					return null;
				}

				var list = new List<object>(results.Count);
				foreach (var result in results)
				{
					var guid = result.GetValue<byte[]>(AdsiNames.objectGuid);
					if (guid != null)
					{
						list.Add(guid);
					}
				}

				if (list.Count == 0)
				{
					return null;
				}

				return list.ToArray();
			}
		}

		private class AdmAuthenticatorAppHandler : SingleCustomPropertyHandler
		{
			public AdmAuthenticatorAppHandler()
				: base(
					"adm-AuthenticatorApp",
					isReadOnly: true,
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING)
			{}

			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				ExceptionHelper.ThrowIfNull(context, nameof(context));

				if (!context.TargetObject.ObjectInfo.Bound)
				{
					return null;
				}

				var totpOps = context.TargetObject as IAdmTotpEnrollmentOps;
				if (totpOps == null)
				{
					return null;
				}

				var apps = totpOps.GetApplicationsUserEnrolledIn();
				if (apps.IsNullOrEmpty())
				{
					return null;
				}

				// The list is sorted so that the property value comes out in a stable order.
				Array.Sort(apps);
				int len = apps.Length;
				var res = new object[len];
				for (int i = 0; i < len; i++)
				{
					var app = apps[i];
					res[i] = TotpApplicationNameHelper.GetApplicationName(app);
				}

				return res;
			}
		}

		private class AuthenticatorAppActivationDateHandler : SingleCustomPropertyHandler
		{
			public AuthenticatorAppActivationDateHandler()
				: base(
					"adm-LastAuthenticatorAppActivationDate",
					isReadOnly: true,
					ADSTYPEENUM.ADSTYPE_LARGE_INTEGER)
			{}

			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				ExceptionHelper.ThrowIfNull(context, nameof(context));

				if (!context.TargetObject.ObjectInfo.Bound)
				{
					return null;
				}

				var totpOps = context.TargetObject as IAdmTotpEnrollmentOps;
				if (totpOps == null)
				{
					return null;
				}

				var time = totpOps.GetLastActivationTime();
				if (time == DateTime.MinValue)
				{
					return null;
				}
				var largeInteger = AdsiConvert.ToAdsLargeInteger(time) ;
				return [largeInteger];
			}
		}

		private class SaveM365PropertiesHelper
		{
			private readonly AdmUser user;

			public SaveM365PropertiesHelper(AdmUser user)
			{
				this.user = user;
			}

			public void SaveProperties(AdmM365AccountProperties properties, M365Tenant tenant)
			{
				var result = user.CallConnectorMethod(
					(connector, context) =>
					{
						return connector.UserOperations.M365Operations.SetProperties(
							user.ObjectInfo.Path,
							properties,
							tenant,
							context);
					});

				// Follow-up work runs only when the licenses changed. The tenant refresh is
				// started without waiting for it.
				if (result.AreLicensesChanged)
				{
					user.ResetRecipientInfo();

					var updateTenantInfoTask = new UpdateM365TenantInfoTask(tenant);
					TaskManager.Instance.ExecuteTaskAsync(updateTenantInfoTask);

					EnsureRemoteMailboxIsUpdated(properties, tenant);
				}
			}

			private void EnsureRemoteMailboxIsUpdated(AdmM365AccountProperties properties, M365Tenant tenant)
			{
				var exchState = properties.GetExchangeOnlineServiceNewState(tenant);
				if (!exchState.HasValue)
				{
					return;
				}

				// A false value removes the remote mailbox and true enables one. Null (no Exchange
				// change) does nothing.
				if (exchState != true)
				{
					EnsureRemoteMailboxRemoved(tenant);
				}
				else
				{
					EnsureRemoteMailboxEnabled(tenant);
				}
			}

			private void EnsureRemoteMailboxRemoved(M365Tenant tenant)
			{
				// Method "GetRemoteMailboxHolder" may return null if user is synced
				// with M365, but is not synced with on-premises.
				var itemWithRemoteMailbox = GetRemoteMailboxHolder(Microsoft365Strings.ErrorDisableRemoteMailboxTemplate);
				if (itemWithRemoteMailbox == null)
				{
					return;
				}

				ExchangeConfiguration exchConfig = ExchangeConfigurationCache.Instance.ExchangeConfiguration;
				OnPremiseExchangeOrganization exchOrg;
				if (!exchConfig.Queries.TryGetOnPremiseOrganization(itemWithRemoteMailbox, out exchOrg))
				{
					return;
				}

				// First check R-t-M setting in the tenant.
				//
				if (tenant.DisableRemoteMailboxes.HasValue)
				{
					if (!tenant.DisableRemoteMailboxes.Value)
					{
						return;
					}
				}
				// in case R-t-M setting in the tenant is NULL (that means "Automatic") check HCW.
				else if (!exchOrg.HasHybridConfiguration)
				{
					return;
				}

				try
				{
					var account = ((IM365Account)user).GetAccountInfo(tenant);
					// These licenses are exchange online licenses,
					// therefore mailbox is associated to cloud based mailbox
					//
					if (account.HasLicenseWithExchange())
					{
						return;
					}
				}
				catch (Exception)
				{
					//Ignore if cannot read licenses
				}

				var mailboxType = AdsiHelper.GetLargeIntegerValue(itemWithRemoteMailbox, AdsiNames.msExchRecipientTypeDetails);
				// Only a remote user mailbox is disabled. Other recipient types are left as they
				// are.
				if (mailboxType != (long)ADS_RECIPIENTTYPE_ENUM.ADS_RECIPIENT_TYPE_REMOTE_USER_MAILBOX)
				{
					return;
				}

				// The operation runs on a clone, so the holder object's state is left alone.
				var itemForRemoteMailboxDisabling = (IAdmObject)((ICloneable)itemWithRemoteMailbox).Clone();

				try
				{
                    ((IAdmExchangeRemoteMailboxOps)(IAdmExchangeRemoteMailboxOps3)itemForRemoteMailboxDisabling).DisableRemoteMailbox();
                }
				catch (Exception e)
				{
					var message = string.Format(
						CultureInfo.CurrentCulture,
						Microsoft365Strings.ErrorDisableRemoteMailboxTemplate,
						e.Message);

					var executionLogEntry = new AdmExecutionLogEntry(errorCode: 1, MessageType.Warning, message);
					user.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(executionLogEntry));
				}
			}

			private void EnsureRemoteMailboxEnabled(M365Tenant tenant)
			{
				// Method "GetRemoteMailboxHolder" may return null if user is synced
				// with M365, but is not synced with on-premises.
				//
				var itemWithoutRemoteMailbox = GetRemoteMailboxHolder(Microsoft365Strings.ErrorEnableRemoteMailboxTemplate);
				if (itemWithoutRemoteMailbox == null)
				{
					return;
				}

				ExchangeConfiguration exchConfig = ExchangeConfigurationCache.Instance.ExchangeConfiguration;
				OnPremiseExchangeOrganization exchOrg;
				if (!exchConfig.Queries.TryGetOnPremiseOrganization(itemWithoutRemoteMailbox, out exchOrg))
				{
					return;
				}

				// First check R-t-M setting in the tenant.
				//
				if (tenant.EnableRemoteMailboxes.HasValue)
				{
					if (!tenant.EnableRemoteMailboxes.Value)
					{
						return;
					}
				}
				// in case R-t-M setting in the tenant is NULL (that means "Automatic") check HCW.
				else if (!exchOrg.HasHybridConfiguration)
				{
					return;
				}

				// Only an object without any mailbox gets a remote mailbox.
				var mailboxType = AdsiHelper.GetLargeIntegerValue(itemWithoutRemoteMailbox, AdsiNames.msExchRecipientTypeDetails);
				// Zero recipient type details means no mailbox of any kind.
				if (mailboxType != 0)
				{
					return;
				}

				var itemForEnablingRemoteMailbox = (IAdmObject)((ICloneable)itemWithoutRemoteMailbox).Clone();

				string remoteRoutingAddress = null;
				if (!string.IsNullOrEmpty(tenant.RemoteMailboxesRemoteRoutingAddress))
				{
					var valRefResolver = new ValueReferencesHelper(
						Microsoft365Strings.WarningRemoteRoutingAddrValRefTemplate,
						Microsoft365Strings.WarningRemoteRoutingAddrValRefsTemplate,
						Microsoft365Strings.WarningRemoteRoutingAddrEmptyStrTemplate);

					remoteRoutingAddress = valRefResolver.ResolveValueReference(
						tenant.RemoteMailboxesRemoteRoutingAddress,
						itemForEnablingRemoteMailbox);

					var warnings = valRefResolver.Warnings;
					if (warnings.Length > 0)
					{
						foreach (var warning in warnings)
						{
							var log = new AdmExecutionLogEntry(
								errorCode: 1,
								MessageType.Warning,
								warning);

							user.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(log));
						}
					}

					// Invalid SMTP characters are removed from the resolved address. An empty
					// setting leaves the address null.
					remoteRoutingAddress = ValidationHelper.RemoveInvalidCharsFromSmtpAddress(
						remoteRoutingAddress);
				}

				try
				{
                    ((IAdmExchangeRemoteMailboxOps)(IAdmExchangeRemoteMailboxOps3)itemForEnablingRemoteMailbox).EnableRemoteMailbox(remoteRoutingAddress);
                }
				catch (Exception e)
				{
					var message = string.Format(
						CultureInfo.CurrentCulture,
						Microsoft365Strings.ErrorEnableRemoteMailboxTemplate,
						e.Message);

					var executionLogEntry = new AdmExecutionLogEntry(errorCode: 1, MessageType.Warning, message);
					user.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(executionLogEntry));
				}
			}

			private IAdmObject GetRemoteMailboxHolder(string warningMessagedTemplate)
			{
				IAdmObject holder;
				if (user.DirectoryType == DirectoryType.AzureAD)
				{
					try
					{
						// For a cloud user, the on-premises source holds the mailbox. A failure to
						// find it is logged, and the caller then skips the mailbox step.
						holder = user.GetOnPremiseSyncSource(true);
					}
					catch (Exception e)
					{
						var message = string.Format(
							CultureInfo.CurrentCulture,
							warningMessagedTemplate,
							e.Message);

						var executionLogEntry = new AdmExecutionLogEntry(errorCode: 1, MessageType.Warning, message);
						user.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(executionLogEntry));

						holder = null;
					}
				}
				else
				{
					holder = user;
				}
				return holder;
			}

			private static bool? GetExchangeServiceModification(
				IAdmM365License license,
				M365Tenant tenant)
			{
				var ignoreExchangeServices = M365ConfigurationSettings.Instance.IgnoreExchangeServices;

				// For an assigned license with no explicit service changes, the state comes from
				// the tenant SKU defaults. Otherwise the first Exchange service that was
				// explicitly changed decides. An unassigned license that has an Exchange service
				// gives false.
				if (license.Assigned)
				{																	
					bool noneAssignedWithState = !license.Services.Any(
						srv => srv.AssignedModificationEnabled);

					foreach (var serviceAssignment in license.Services)
					{
						var admService = AdmM365Service.ToAdmService(serviceAssignment.Service);
						if (admService.IsExchangeService(ignoreExchangeServices))
						{
							if (noneAssignedWithState)
							{										
								var licenseSkuId = new Guid(license.Sku.SkuId);

								var sku = tenant.Skus.FirstOrDefault(
									sku => sku.SkuId == licenseSkuId);

								if (sku != null)
								{
									var skuService =  sku.Services.FirstOrDefault(
                                        service => StringComparer.OrdinalIgnoreCase.Equals(service.ServiceName, admService.ServiceName));

									if (skuService != null)
									{
										return skuService.Enabled;
									}
								}								
							}
							else
							{
								if (serviceAssignment.AssignedModificationEnabled)
								{
									return serviceAssignment.Assigned;
								}
							}
						}
					}
				}
				else
				{
					foreach (var serviceAssignment in license.Services)
					{
						var admService = AdmM365Service.ToAdmService(serviceAssignment.Service);
						if (admService.IsExchangeService(ignoreExchangeServices))
						{
							return false;
						}
					}
				}
				
				return null;
			}
		}
		#endregion PropertyHandlers
	}
}
