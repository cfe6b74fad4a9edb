/*
 * Builds web-facing DTOs for directory and configuration objects from either a search result or an
 * object snapshot. Both public CreateObject overloads wrap their input in a private
 * properties-source adapter. The shared private CreateObject then reads the DN, classes, GUID and
 * attribute values through one interface whatever the origin. It maps the object's classes to a
 * type code and dispatches to a type-specific builder, such as users, groups, mailboxes, approval
 * requests or configuration objects. It then attaches deletion info, copies requested extra
 * properties and runs the registered creation hooks. The per-instance max-password-age cache is
 * the only state kept between calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using PersistentObjects = Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Models.ServiceConfiguration;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Models.ServiceConfiguration.BusinessUnits;
using Daldalio.Adaxes.Models.ServiceConfiguration.Reports;
using Daldalio.Adaxes.Models.ServiceConfiguration.SecurityRoles;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;
using DirectoryObjectTypeCode = Daldalio.Adaxes.Models.Directory.DirectoryObjectTypeCode;
using TimestampKind = Daldalio.Adaxes.Models.Directory.TimestampKind;
using DeletedObjectInfo = Daldalio.Adaxes.Models.Directory.DeletedObjectInfo;
using DirectoryGroupType = Daldalio.Adaxes.Models.DirectoryGroupType;
using DirectoryGroupScope = Daldalio.Adaxes.Models.DirectoryGroupScope;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
	/// <summary>
	/// The factory that creates <see cref="DirectoryObjectDto"/> instances from their <see cref="AdmSearchResult"/>
	/// instances and other sources.
	/// </summary>
	[ServiceRegistration(typeof(IDirectoryObjectDtoFactory))]
	public class DirectoryObjectDtoFactory: IDirectoryObjectDtoFactory
	{
		/// <summary>
		/// Injected dependencies read by most builders: value converter, format and binary
		/// utilities, service access (managed domains, well-known paths, service context), object
		/// provider, properties preparer and creation hooks.
		/// </summary>
		private readonly DirectoryObjectDtoFactoryContext context;

		/// <summary>
		/// Per-instance cache of each domain's maxPwdAge, keyed by domain name ignoring case.
		/// GetPasswordExpirationDate fills it only after reading a running managed domain below the
		/// 2016 level, so lookups that return early leave no entry.
		/// </summary>
		private readonly IDictionary<string, long> defaultMaxPwdAgeCache =
			new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Case-insensitive map from objectClass name to the coarse type code that picks a builder.
		/// Several classes share a code: user and inetOrgPerson both give User, and the three
		/// managed service account classes give ManagedServiceAccount. Any class not listed
		/// resolves to General.
		/// </summary>
		private static readonly Dictionary<string, DirectoryObjectTypeCode> objectTypesMap =
			new Dictionary<string, DirectoryObjectTypeCode>(StringComparer.OrdinalIgnoreCase)
			{
				{ "user", DirectoryObjectTypeCode.User },
				{ "inetOrgPerson", DirectoryObjectTypeCode.User },
				{ "computer", DirectoryObjectTypeCode.Computer },
				{ "contact", DirectoryObjectTypeCode.Contact },
				{ "group", DirectoryObjectTypeCode.Group },
				{ "domainDns", DirectoryObjectTypeCode.DomainDns },
				{ "msDS-ManagedServiceAccount", DirectoryObjectTypeCode.ManagedServiceAccount },
				{ "msDS-GroupManagedServiceAccount", DirectoryObjectTypeCode.ManagedServiceAccount },
				{ "msDS-DelegatedManagedServiceAccount", DirectoryObjectTypeCode.ManagedServiceAccount },
				{ "adm-BusinessUnit", DirectoryObjectTypeCode.BusinessUnit },
				{ "adm-Role", DirectoryObjectTypeCode.SecurityRole },
				{ "adm-RoomMailbox", DirectoryObjectTypeCode.ResourceMailbox },
				{ "adm-EquipmentMailbox", DirectoryObjectTypeCode.ResourceMailbox },
				{ "adm-LinkedMailbox", DirectoryObjectTypeCode.LinkedMailbox },
				{ "adm-PublicFolderMailbox", DirectoryObjectTypeCode.PublicFolderMailbox },
				{ "adm-SystemMailbox", DirectoryObjectTypeCode.SystemMailbox },
				{ "adm-ManagedDomain", DirectoryObjectTypeCode.ManagedDomain },
				{ "adm-Report", DirectoryObjectTypeCode.Report },
				{ "adm-ReportOverview", DirectoryObjectTypeCode.ReportOverview },
				{ "adm-ReportScheduledTask", DirectoryObjectTypeCode.ReportSchedule },
				{ "adm-ApprovalRequest", DirectoryObjectTypeCode.ApprovalRequest },
				{ "adm-BusinessRule", DirectoryObjectTypeCode.BusinessRule },
				{ "adm-PropertyPattern", DirectoryObjectTypeCode.PropertyPattern },
				{ "adm-CustomCommand", DirectoryObjectTypeCode.CustomCommand },
				{ "adm-ScheduledTask", DirectoryObjectTypeCode.ScheduledTask },
				{ "adm-WebUITypeConfiguration", DirectoryObjectTypeCode.WebConfig },
				{ "adm-WebUICommonSignInConfiguration", DirectoryObjectTypeCode.WebConfig },
				{ "adm-RestApiClientApp", DirectoryObjectTypeCode.WebConfig }
			};

		/// <summary>
		/// Context that contains all required dependencies.
		/// </summary>
		/// <param name="context">Context that contains all required dependencies.</param>
		public DirectoryObjectDtoFactory(DirectoryObjectDtoFactoryContext context)
		{
			// Fails at construction rather than on first use, since most builders read services
			// from this context.
			ExceptionHelper.ThrowIfNull(context, nameof(context));
			this.context = context;
		}

		/// <summary>
		/// Creates a directory object DTO of class <see cref="DirectoryObjectDto"/> filled with data from
		/// <paramref name="searchResult"/>.
		/// </summary>
		/// <param name="searchResult">The search result based on which the directory object DTO is created.
		/// </param>
		/// <param name="createObjectParams">Parameters for creating the DTO.</param>
		/// <exception cref="ArgumentNullException"><paramref name="searchResult"/> or
		/// <paramref name="createObjectParams"/> is null.</exception>
		/// <remarks>
		/// Directory object DTO has two special dictionary items.
		/// "objectGuid" item is always filled in. If it is not found among search result properties an empty GUID
		/// is used.
		/// "objectClass" item is filled with object classes from search result. If it is not found the object type
		/// is used as the single object class.
		/// </remarks>
		public DirectoryObjectDto CreateObject(
			AdmSearchResult searchResult,
			CreateDirectoryObjectDtoParameters createObjectParams)
		{
			if (searchResult == null)
				throw new ArgumentNullException(nameof(searchResult));
			if (createObjectParams == null)
				throw new ArgumentNullException(nameof(createObjectParams));
			// The adapter runs every value it returns through the shared value converter before
			// any builder reads it.
			DirectoryObjectPropertiesSource propertiesSource =
				new DirectoryObjectPropertiesSearchSource(searchResult, context.PropertyValueConverter);
			return CreateObject(propertiesSource, createObjectParams);
		}

		/// <summary>
		/// Creates a directory object DTO of class <see cref="DirectoryObjectDto"/> filled with data from
		/// <paramref name="objectSnapshot"/>.
		/// </summary>
		/// <param name="objectSnapshot">The snapshot of a directory object based on which the directory object DTO is
		/// created.
		/// </param>
		/// <param name="createObjectParams">Parameters for creating the DTO.</param>
		/// <exception cref="ArgumentNullException"><paramref name="objectSnapshot"/> or
		/// <paramref name="createObjectParams"/> is null.</exception>
		/// <remarks>
		/// Directory object DTO has two special dictionary items.
		/// "objectGuid" item is always filled in. If it is not found among search result properties an empty GUID
		/// is used.
		/// "objectClass" item is filled with object classes from search result. If it is not found the object type
		/// is used as the single object class.
		/// </remarks>
		public DirectoryObjectDto CreateObject(
			IAdmObjectSnapshot objectSnapshot,
			CreateDirectoryObjectDtoParameters createObjectParams)
		{
			if (objectSnapshot == null)
				throw new ArgumentNullException(nameof(objectSnapshot));
			if (createObjectParams == null)
				throw new ArgumentNullException(nameof(createObjectParams));
			// Same pipeline as the search-result overload; the snapshot adapter reads the DN,
			// class and property entries once in its constructor.
			DirectoryObjectPropertiesSource propertiesSource =
				new DirectoryObjectPropertiesSnapshotSource(objectSnapshot, context.PropertyValueConverter);
			return CreateObject(propertiesSource, createObjectParams);
		}

		/// <summary>
		/// Gets the <see cref="DirectoryObjectTypeCode"/> enumeration value that describes general type of the
		/// directory object with the specified object class name.
		/// </summary>
		/// <param name="objectClassName">Directory object class name.</param>
		/// <returns>The <see cref="DirectoryObjectTypeCode"/> enumeration value that describes general type of the
		/// directory object with the specified object class name.
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="objectClassName"/> is <b>null</b> or empty
		/// string.</exception>
		public DirectoryObjectTypeCode GetObjectTypeCode(string objectClassName)
		{
			// Null or empty names throw rather than map to General. Listed names match ignoring
			// case, so "GROUP" gives Group, while "organizationalUnit" gives General.
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassName, nameof(objectClassName));
			if (objectTypesMap.TryGetValue(objectClassName, out var result))
				return result;
			return DirectoryObjectTypeCode.General;
		}

		/// <summary>
		/// Core pipeline: read common values, pick a builder from the object classes, fall back to
		/// the configuration-container check and then to a plain General DTO, attach deletion info,
		/// copy requested properties and let the hooks replace the result.
		/// </summary>
		private DirectoryObjectDto CreateObject(
			DirectoryObjectPropertiesSource propertiesSource,
			CreateDirectoryObjectDtoParameters createObjectParams)
		{
			if (propertiesSource == null)
				throw new ArgumentNullException(nameof(propertiesSource));
			if (createObjectParams == null)
				throw new ArgumentNullException(nameof(createObjectParams));

			// A non-DN path gives a null DN from the adapter. The empty string substituted here is
			// what DN parsing and the DTO constructors below receive instead.
			string objectDNStr = propertiesSource.DN ?? string.Empty;
			// An absent objectGuid comes back as null here and is replaced by Guid.Empty, so
			// objectGuid.Value never throws in the builder calls below.
			Guid? objectGuid = propertiesSource.GetPropertyValue<Guid?>("objectGuid");
			if (!objectGuid.HasValue)
				objectGuid = Guid.Empty;

			// Without objectClass values, the single ObjectType stands in, so the dispatch loop
			// still has one class to try.
			object[] objectClasses = propertiesSource.GetPropertyValues("objectClass");
			if (objectClasses == null || objectClasses.Length == 0)
				objectClasses = new object[] { propertiesSource.ObjectType };

			// Configured properties are tried in order and the first non-null value wins, via
			// ToString. E.g. with ["displayName", "name"], an absent displayName and a name of
			// "Sales", displayName becomes "Sales". Null here makes each builder fall back to a
			// name derived from the DN.
			string displayName = null;
			foreach (string displayNameProp in createObjectParams.DisplayNameProperties)
			{
				object objDisplayName = propertiesSource.GetPropertyValue<object>(displayNameProp);
				if (objDisplayName != null)
				{
					displayName = objDisplayName.ToString();
					break;
				}
			}

			bool isDeleted = false;
			string lastKnownParentDN = null;
			string lastKnownRDN = null;
			// Deleted objects get a DN-based display name when none was found, plus their last
			// known parent and RDN for the DeletedObjectInfo attached after the DTO is built.
			if (propertiesSource.IsDeleted)
			{
				isDeleted = true;

				if (string.IsNullOrEmpty(displayName))
					displayName = context.FormatUtils.ToDisplayString(new DN(objectDNStr), false);

				object lastKnownParent = propertiesSource.GetPropertyValue<object>("lastKnownParent");
				if (lastKnownParent != null)
					lastKnownParentDN = lastKnownParent.ToString();

				// When msDS-LastKnownRDN is absent, the RDN is formatted from the current DN with
				// the same call used for the display-name fallback.
				object lastKnownRDNVal = propertiesSource.GetPropertyValue<object>("msDS-LastKnownRDN");
				if (lastKnownRDNVal != null)
					lastKnownRDN = lastKnownRDNVal.ToString();
				else
					lastKnownRDN = context.FormatUtils.ToDisplayString(new DN(objectDNStr), false);
			}

			DirectoryType directoryType = DirectoryType.None;
			// The boxed value is cast straight to DirectoryType, so the converter must return that
			// enum. When the attribute is absent the type stays None, which is the only case the
			// configuration-container check accepts.
			object typeVal = propertiesSource.GetPropertyValue<object>("adm-DirectoryType");
			if (typeVal != null)
				directoryType = (DirectoryType)typeVal;

			DirectoryObjectDto directoryObjectDto = null;
			// Classes are tried from last to first, and the first one with a handled code wins.
			// With the usual ordering that lists the most specific class last, [top, person,
			// organizationalPerson, user, computer] checks computer first and so builds a computer
			// DTO, not a user DTO.
			for (int objClassIndex = objectClasses.Length - 1; objClassIndex >= 0; --objClassIndex)
			{
				var objectClass = (string)objectClasses[objClassIndex];
				var objectTypeCode = GetObjectTypeCode(objectClass);
				switch (objectTypeCode)
				{
				// Codes without a case here, such as General, fall to default and leave the DTO
				// null, so the loop moves on to the previous class.
				case DirectoryObjectTypeCode.Contact:
					directoryObjectDto = CreateContact(
						objectGuid.Value,
						objectDNStr,
						propertiesSource.ObjectType,
						displayName,
						directoryType,
						createObjectParams,
						propertiesSource);
					break;
				case DirectoryObjectTypeCode.User:
					directoryObjectDto = CreateUser(
						objectGuid.Value,
						objectDNStr,
						propertiesSource.ObjectType,
						displayName,
						directoryType,
						createObjectParams,
						propertiesSource);
					break;
				case DirectoryObjectTypeCode.Group:
					directoryObjectDto = CreateGroup(
						objectGuid.Value,
						objectDNStr,
						displayName,
						directoryType,
						propertiesSource);
					break;
				case DirectoryObjectTypeCode.Computer:
					directoryObjectDto = CreateComputer(
						objectGuid.Value,
						objectDNStr,
						displayName,
						directoryType,
						propertiesSource);
					break;
				case DirectoryObjectTypeCode.DomainDns:
					directoryObjectDto = CreateDomainDns(
						objectGuid.Value,
						objectDNStr,
						displayName,
						directoryType);
					break;
				case DirectoryObjectTypeCode.ResourceMailbox:
					// Each mailbox kind supplies only its constructor through the factory
					// delegate; CreateMailbox fills the shared display name, status and photo
					// fields the same way for all four kinds.
					directoryObjectDto = CreateMailbox(
						factory: () => new DirectoryResourceMailboxDto(
							objectGuid.Value,
							objectDNStr,
							propertiesSource.ObjectType),
						displayName,
						directoryType,
						propertiesSource,
						createObjectParams);
					break;
				case DirectoryObjectTypeCode.LinkedMailbox:
					directoryObjectDto = CreateMailbox(
						factory: () => new DirectoryLinkedMailboxDto(
							objectGuid.Value,
							objectDNStr,
							propertiesSource.ObjectType),
						displayName,
						directoryType,
						propertiesSource,
						createObjectParams);
					break;
				case DirectoryObjectTypeCode.PublicFolderMailbox:
					directoryObjectDto = CreateMailbox(
						factory: () => new DirectoryPublicFolderMailboxDto(
							objectGuid.Value,
							objectDNStr,
							propertiesSource.ObjectType),
						displayName,
						directoryType,
						propertiesSource,
						createObjectParams);
					break;
				case DirectoryObjectTypeCode.SystemMailbox:
					directoryObjectDto = CreateMailbox(
						factory: () => new DirectorySystemMailboxDto(
							objectGuid.Value,
							objectDNStr,
							propertiesSource.ObjectType),
						displayName,
						directoryType,
						propertiesSource,
						createObjectParams);
					break;
				case DirectoryObjectTypeCode.ManagedServiceAccount:
					directoryObjectDto = CreateServiceAccount(
						objectGuid.Value,
						objectDNStr,
						displayName,
						directoryType,
						propertiesSource);
					break;
				case DirectoryObjectTypeCode.BusinessUnit:
					directoryObjectDto = CreateBusinessUnit(
						objectGuid.Value,
						objectDNStr,
						displayName,
						propertiesSource);
					break;
				case DirectoryObjectTypeCode.SecurityRole:
					directoryObjectDto = CreateSecurityRole(
						objectGuid.Value,
						objectDNStr,
						displayName,
						propertiesSource);
					break;
				case DirectoryObjectTypeCode.ManagedDomain:
					directoryObjectDto = CreateManagedDomain(
						objectGuid.Value,
						objectDNStr,
						propertiesSource.ObjectType,
						displayName);
					break;
				case DirectoryObjectTypeCode.Report:
					// Reports and report overviews are built inline because they need only the
					// enabled state, display name and built-in flag.
					directoryObjectDto = new ReportDto(objectGuid.Value, objectDNStr)
					{
						Enabled = GetEnabledProperty(propertiesSource),
						DisplayName = GetDisplayName(objectDNStr, displayName),
						CanRestoreDefaults = IsBuiltInObject(propertiesSource),
					};
					break;
				case DirectoryObjectTypeCode.ReportOverview:
					directoryObjectDto = new ReportOverviewDto(objectGuid.Value, objectDNStr)
					{
						Enabled = GetEnabledProperty(propertiesSource),
						DisplayName = GetDisplayName(objectDNStr, displayName),
						CanRestoreDefaults = IsBuiltInObject(propertiesSource),
					};
					break;
				case DirectoryObjectTypeCode.ReportSchedule:
					directoryObjectDto = CreateReportSchedule(
						objectGuid.Value,
						objectDNStr,
						displayName,
						propertiesSource);
					break;
				case DirectoryObjectTypeCode.ApprovalRequest:
					directoryObjectDto = CreateApprovalRequest(objectGuid.Value, objectDNStr, propertiesSource);
					break;
				case DirectoryObjectTypeCode.WebConfig:
					directoryObjectDto = CreateWebConfig(objectGuid.Value, objectDNStr, propertiesSource);
					break;
				case DirectoryObjectTypeCode.BusinessRule:
					directoryObjectDto = CreateBusinessRule(
						objectGuid.Value,
						objectDNStr,
						displayName,
						propertiesSource);
					break;
				case DirectoryObjectTypeCode.PropertyPattern:
					directoryObjectDto = CreatePropertyPattern(
						objectGuid.Value,
						objectDNStr,
						displayName,
						propertiesSource);
					break;
				case DirectoryObjectTypeCode.CustomCommand:
					directoryObjectDto = CreateCustomCommand(
						objectGuid.Value,
						objectDNStr,
						displayName,
						propertiesSource);
					break;
				case DirectoryObjectTypeCode.ScheduledTask:
					directoryObjectDto = CreateScheduledTask(
						objectGuid.Value,
						objectDNStr,
						displayName,
						propertiesSource);
					break;
				default:
					break;
				}
				// Every case above assigns a new DTO, so the loop ends at the first handled class;
				// only default-case classes keep it going.
				if (directoryObjectDto != null)
					break;
			}

			if (directoryObjectDto == null)
			{
				// Objects that match no handled class get a chance to be recognised as a
				// well-known configuration container before the generic fallback.
				directoryObjectDto = TryCreateAdaxesConfigurationContainer(
					objectGuid.Value,
					objectDNStr,
					propertiesSource.ObjectType,
					displayName,
					directoryType);
			}

			if (directoryObjectDto == null)
			{
				// The generic fallback keeps the object's own ObjectType and uses a DN-derived
				// display name when none was found.
				directoryObjectDto = new DirectoryObjectDto(
					objectGuid.Value,
					objectDNStr,
					propertiesSource.ObjectType,
					DirectoryObjectTypeCode.General);
				directoryObjectDto.DisplayName = GetDisplayName(objectDNStr, displayName);
				directoryObjectDto.DirectoryType = directoryType;
			}

			if (isDeleted)
			{
				// Attached after building so any DTO type can carry it. The third argument is true
				// when the built DTO has no domain name.
				directoryObjectDto.DeletedObjectInfo = new DeletedObjectInfo(
					lastKnownParentDN,
					lastKnownRDN,
					string.IsNullOrEmpty(directoryObjectDto.DomainName));
			}

			// A requested property is added only when the builder has not already put it in
			// Properties, so builder-set values win. Values are taken from the source as
			// converted, except userAccountControl.
			if (createObjectParams.PropertiesToCopy.Count > 0)
			{
				foreach (string propName in createObjectParams.PropertiesToCopy)
				{
					if (!directoryObjectDto.Properties.ContainsKey(propName))
					{
						object[] propValues = GetPropertyValues(propName, propertiesSource);
						directoryObjectDto.Properties.Add(propName, propValues);
					}
				}
				// Preparation runs once over the whole dictionary after every copy is added, and
				// receives the DTO and the requested names through its context.
				context.PropertiesPreparer.Prepare(
					directoryObjectDto.Properties,
					DirectoryPropertiesClientPrepareContext.Create(
						directoryObjectDto,
						createObjectParams.PropertiesToCopy));
			}

			// Hooks run in the order CreationHooks enumerates them. Each one receives the previous
			// hook's result and may return a different DTO instance.
			foreach (IDirectoryObjectDtoCreationHook hook in context.CreationHooks)
			{
				directoryObjectDto = hook.OnCreated(directoryObjectDto);
			}

			return directoryObjectDto;
		}

		private object[] GetPropertyValues(string propertyName, DirectoryObjectPropertiesSource propertiesSource)
		{
			// userAccountControl, matched ignoring case, is returned as one value computed by
			// UserAccountControlHelper instead of the stored values.
			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "userAccountControl"))
			{
				return new object[] { GetUserAccountControlValue(propertiesSource) };
			}
			return propertiesSource.GetPropertyValues(propertyName);
		}

		private int GetUserAccountControlValue(DirectoryObjectPropertiesSource propertiesSource)
		{
			// The helper gets the source's GetPropertyValue<object> as a lookup delegate, so it
			// reads whichever attributes it needs from the same source. Its result is cast to int.
			var uacValue = UserAccountControlHelper.LoadValueFromDto(propertiesSource.GetPropertyValue<object>);
			return (int)uacValue;
		}

		private DirectoryUserDto CreateUser(
			Guid guid,
			string dn,
			string objectType,
			string displayName,
			DirectoryType directoryType,
			CreateDirectoryObjectDtoParameters createObjectParams,
			DirectoryObjectPropertiesSource properties)
		{
			// Users share the account and password status logic with computers, service accounts
			// and mailboxes.
			DirectoryAccountStatusDto accountStatus = GetAccountStatus(properties);
			DirectoryPasswordStatusDto passwordStatus = GetPasswordStatus(properties);
			var result = new DirectoryUserDto(guid, dn, objectType)
			{
				DisplayName = GetDisplayName(dn, displayName),
				DirectoryType = directoryType,
				AccountStatus = accountStatus,
				PasswordStatus = passwordStatus
			};
			// The photo is loaded only when the caller asked for thumbnails, and it is then
			// resized to the requested bounds.
			if (createObjectParams.ThumbnailPhoto != null)
			{
				result.ThumbnailPhoto = GetThumbnailPhoto(properties, createObjectParams.ThumbnailPhoto);
			}
			return result;
		}

		private DirectoryGroupDto CreateGroup(
			Guid guid,
			string dn,
			string displayName,
			DirectoryType directoryType,
			DirectoryObjectPropertiesSource properties)
		{
			DirectoryGroupType groupType;
			DirectoryGroupScope groupScope;
			bool isSystem;
			AzureADGroupType azureGroupType = default;
			// AzureAD groups take their type from adm-AzureSecurityEnabled: true gives Security,
			// and false or absent gives Distribution. Their scope is Unknown and they are never
			// system groups. Other groups decode type, scope and system flag from the groupType
			// bit field.
			if (directoryType == DirectoryType.AzureAD)
			{
				groupType = properties.GetPropertyValue<bool>("adm-AzureSecurityEnabled") ?
					DirectoryGroupType.Security :
					DirectoryGroupType.Distribution;
				groupScope = DirectoryGroupScope.Unknown;
				isSystem = false;
				azureGroupType = properties.GetPropertyValue<AzureADGroupType>("adm-AzureGroupType");
			}
			else
			{
				int rawGroupType = properties.GetPropertyValue<int>("groupType");
				groupType = context.AdsiConvert.ExtractGroupType(rawGroupType);
				groupScope = context.AdsiConvert.ExtractGroupScope(rawGroupType);
				isSystem = context.AdsiConvert.IsSystemGroupType(rawGroupType);
			}

			// An absent adm-GroupMembershipType reads as 0 and is cast to GroupMembershipType as
			// is.
			var groupMembershipType = (GroupMembershipType)properties.GetPropertyValue<int>("adm-GroupMembershipType");
			var result = new DirectoryGroupDto(guid, dn)
			{
				DisplayName = GetDisplayName(dn, displayName),
				DirectoryType = directoryType,
				GroupType = groupType,
				GroupScope = groupScope,
				MembershipType = groupMembershipType,
				IsSystem = isSystem,
				AzureGroupType = azureGroupType
			};
			return result;
		}

		private DirectoryContactDto CreateContact(
			Guid guid,
			string dn,
			string objectType,
			string displayName,
			DirectoryType directoryType,
			CreateDirectoryObjectDtoParameters createObjectParams,
			DirectoryObjectPropertiesSource properties)
		{
			var result = new DirectoryContactDto(guid, dn, objectType)
			{
				DisplayName = GetDisplayName(dn, displayName),
				DirectoryType = directoryType
			};
			if (createObjectParams.ThumbnailPhoto != null)
			{
				result.ThumbnailPhoto = GetThumbnailPhoto(properties, createObjectParams.ThumbnailPhoto);
			}
			return result;
		}

		private DirectoryComputerDto CreateComputer(
			Guid guid,
			string dn,
			string displayName,
			DirectoryType directoryType,
			DirectoryObjectPropertiesSource properties)
		{
			DirectoryComputerType computerType = DirectoryComputerType.WorkstationOrServer;
			// An absent userAccountControl reads as 0, so the computer stays a workstation or
			// server unless msDS-isRODC is true.
			int rawUpn = properties.GetPropertyValue<int>("userAccountControl");
			const int SERVER_TRUST_ACCOUNT = 0x2000;
			// A single bit test; e.g. 0x3000 & 0x2000 is non-zero, so such a computer is reported
			// as a domain controller.
			bool isServerTrustAccount = (rawUpn & SERVER_TRUST_ACCOUNT) != 0;
			bool isReadOnlyDomainController = properties.GetPropertyValue<bool>("msDS-isRODC");

			if (isServerTrustAccount || isReadOnlyDomainController)
			{
				computerType = DirectoryComputerType.DomainController;
			}

			DirectoryAccountStatusDto accountStatus = GetAccountStatus(properties);
			DirectoryPasswordStatusDto passwordStatus = GetPasswordStatus(properties);

			var result = new DirectoryComputerDto(guid, dn)
			{
				DisplayName = GetDisplayName(dn, displayName),
				DirectoryType = directoryType,
				ComputerType = computerType,
				AccountStatus = accountStatus,
				PasswordStatus = passwordStatus
			};
			return result;
		}

		private DirectoryDomainDnsDto CreateDomainDns(Guid guid, string dn, string displayName, DirectoryType directoryType)
		{
			// The domain name derived from the DN is matched, ignoring case, against the service's
			// managed domains. No match leaves every domain detail unset.
			string objectDomain = Transform.ExtractDomainNameFromDN(new DN(dn));
			ManagedDomainInfo managedDomain = context.Service.ManagedDomains.FirstOrDefault(
				x => StringComparer.OrdinalIgnoreCase.Equals(objectDomain, x.Name));
			// Without a display name, the domain name is built from the DN through the service
			// context.
			if (string.IsNullOrEmpty(displayName))
			{
				IAdmServiceContext serviceContext = context.Service.ServiceContext;
				displayName = DisplayNameBuilder.GetDomainName(dn, serviceContext);
			}
			var result = new DirectoryDomainDnsDto(guid, dn)
			{
				DisplayName = displayName,
				DirectoryType = directoryType
			};
			if (managedDomain != null)
			{
				result.ForestName = managedDomain.ForestName;
				result.Status = managedDomain.Status;
				result.AvailableExchangeOrganizationTypes = managedDomain.AvailableExchangeOrganizationTypes;
				result.IsRecycleBinEnabled = managedDomain.IsRecycleBinEnabled;
				result.DefaultUpnSuffix = managedDomain.DefaultUpnSuffix;
				result.UpnSuffixes = managedDomain.UpnSuffixes;
				result.HasAssociatedM365Tenants = managedDomain.HasAssociatedM365Tenants;

				// Mode, NetBIOS name and forest mode are copied only for on-premises objects; the
				// other domain details are copied for any directory type.
				if (directoryType == DirectoryType.OnPremise)
				{
					result.Mode = managedDomain.Mode;
					result.NetbiosName = managedDomain.NetbiosName;
					result.ForestMode = managedDomain.ForestMode;
				}
			}

			return result;
		}

		private ManagedServiceAccountDto CreateServiceAccount(
			Guid guid,
			string dn,
			string displayName,
			DirectoryType directoryType,
			DirectoryObjectPropertiesSource properties)
		{
			DirectoryAccountStatusDto accountStatus = GetAccountStatus(properties);
			DirectoryPasswordStatusDto passwordStatus = GetPasswordStatus(properties);
			var result = new ManagedServiceAccountDto(guid, dn, properties.ObjectType)
			{
				DisplayName = GetDisplayName(dn, displayName),
				DirectoryType = directoryType,
				AccountStatus = accountStatus,
				PasswordStatus = passwordStatus
			};
			return result;
		}

		private BusinessUnitDto CreateBusinessUnit(Guid guid, string dn, string displayName,
			DirectoryObjectPropertiesSource propertiesSource)
		{
			var result = new BusinessUnitDto(guid, dn)
			{
				DisplayName = GetDisplayName(dn, displayName)
			};
			// The stored column settings are XML. Any parse or conversion failure is swallowed and
			// leaves Columns null.
			var columnSettings = propertiesSource.GetPropertyValue<string>("adm-ColumnSettings");
			if (!string.IsNullOrEmpty(columnSettings))
			{
				try
				{
					var settings = AdmColumnSettings.FromXml(columnSettings);
					result.Columns = context.AdsiConvert.FromAdmColumnSettings(settings, true);
				}
				catch (Exception)
				{
				}
			}
			if (result.Columns == null)
			{
				// Default columns, name and description, apply when none were stored or they could
				// not be read.
				result.Columns = new ColumnsDto(new[] { "name", "description" }, null, null);
			}
			return result;
		}

		private SecurityRoleDto CreateSecurityRole(
			Guid guid,
			string dn,
			string displayName,
			DirectoryObjectPropertiesSource properties)
		{
			// A role counts as assigned when adm-RoleAssignments has at least one value.
			Array roleAssignments = properties.GetPropertyValues("adm-RoleAssignments");
			var result = new SecurityRoleDto(guid, dn)
			{
				DisplayName = GetDisplayName(dn, displayName),
				Enabled = GetEnabledProperty(properties),
				Assigned = roleAssignments != null && roleAssignments.Length > 0,
				CanRestoreDefaults = IsBuiltInObject(properties)
			};
			return result;
		}

		private DirectoryObjectDto CreateManagedDomain(Guid guid, string dn, string objectType, string displayName)
		{
			// Without a display name, the leaf RDN's value is treated as an FQDN and turned into a
			// domain name.
			if (string.IsNullOrEmpty(displayName))
			{
				IAdmServiceContext serviceContext = context.Service.ServiceContext;
				var dnObj = new DN(dn);
				displayName = DisplayNameBuilder.GetDomainNameFromFqdn(dnObj.Leaf.Value, serviceContext, false);
			}
			DirectoryObjectDto result = new DirectoryObjectDto(guid, dn, objectType, DirectoryObjectTypeCode.ManagedDomain)
			{
				DisplayName = displayName
			};
			return result;
		}

		private DirectoryObjectDto TryCreateAdaxesConfigurationContainer(
			Guid guid,
			string dn,
			string objectType,
			string displayName,
			DirectoryType directoryType)
		{
			// Only objects with no directory type and at least one RDN in their DN are candidates.
			if (directoryType != DirectoryType.None)
				return null;

			var dnObj = new DN(dn);
			if (dnObj.Rdns.Count == 0)
				return null;
			foreach (string aliasName in ConfigContainerInfo.SupportedAliases)
			{
				// Each supported alias is resolved to its well-known path, and that path is
				// compared with the object's DN; the first match wins.
				var dname = new DN(new AdsPath(context.Service.GetWellKnowObjectPath(aliasName)).DN);
				if (dnObj.Equals(dname))
				{
					// Only a null display name is replaced by the alias's localized name; an empty
					// string is kept as is.
					var result =  new DirectoryObjectDto(guid, dn, objectType, DirectoryObjectTypeCode.General)
					{
						DisplayName = displayName ?? ConfigContainerInfo.GetDisplayName(aliasName, context.ResourceProvider)
					};
					return result;
				}
			}
			return null;
		}

		private ApprovalRequestDto CreateApprovalRequest(Guid objectGuid, string objectDN,
			DirectoryObjectPropertiesSource propertiesSource)
		{
			// Absent attributes fall back to type defaults: state 0 cast to ApprovalRequestState,
			// and an empty initiator GUID.
			var result = new ApprovalRequestDto(objectGuid, objectDN);
			result.State = (ApprovalRequestState)propertiesSource.GetPropertyValue<int>("adm-ApprovalState");
			result.InitiatorId = propertiesSource.GetPropertyValue<Guid>("adm-ApprovalRequestorGuid");
			// When there is no display data, or it cannot be parsed, a placeholder primary item
			// with a "not available" text is used. This means result.Operation.PrimaryItem is
			// never null where its Xml is read.
			result.Operation = GetOperationDisplayData(result.Guid, propertiesSource) ??
			                   new OperationDisplayDataDto
			                   {
				                   PrimaryItem = new OperationItemDto
				                   {
					                   Xml = Strings.NotAvailable
				                   }
			                   };
			if (result.Operation.PrimaryItem == null)
				result.Operation.PrimaryItem = new OperationItemDto { Xml = Strings.NotAvailable };
			// The adm-DescriptionOfOperationToApproveXml2 value is preferred. Otherwise the
			// primary item XML from the display data, or from the placeholder, is used.
			result.DisplayNameXml = propertiesSource.GetPropertyValue<string>("adm-DescriptionOfOperationToApproveXml2") ?? result.Operation.PrimaryItem.Xml;
			result.DisplayName = propertiesSource.GetPropertyValue<string>("adm-DescriptionOfOperationToApprove");
			// An absent creation time becomes DateTime.MinValue and absent operation types become
			// an empty array, so neither is null.
			result.DateCreated = propertiesSource.GetDateTimePropertyValue("adm-ApprovalRequestCreationTime") ?? DateTime.MinValue;
			result.OperationTypes = propertiesSource.GetPropertyValues<string>("adm-TypeNamesOfOperationToApprove") ?? Array.Empty<string>();

			var operationReason = propertiesSource.GetPropertyValue<string>("adm-ReasonOfOperationToApprove");
			if (!string.IsNullOrEmpty(operationReason))
			{
				// The reason is stored as JSON; this deserialization is not wrapped in a catch
				// here, unlike the display data.
				result.OperationReason = JsonSerializationHelper.Deserialize<OperationReasonDto>(operationReason);
			}

			result.DateProcessed = propertiesSource.GetDateTimePropertyValue("adm-ApprovalRequestProcessingTime");
			result.ProcessedById = propertiesSource.GetPropertyValue<Guid?>("adm-ProcessedByGuid");
			result.Reason = propertiesSource.GetPropertyValue<string>("adm-DenialOrCancelingReason");
			// An absent value reads as 0 and is cast to DirectoryType as is.
			result.OperationDirectoryType =
				(DirectoryType)propertiesSource.GetPropertyValue<int>("adm-DirectoryTypeOfOperationToApprove");
			result.TargetObjectType = GetTargetObjectType(propertiesSource);
			return result;
		}

		private OperationDisplayDataDto GetOperationDisplayData(Guid requestId,
			DirectoryObjectPropertiesSource propertiesSource)
		{
			// JSON display data takes precedence. The XML description is parsed only when the JSON
			// is absent or empty.
			var displayDataJson = propertiesSource.GetPropertyValue<string>("adm-DisplayDataOfOperationToApprove");
			if (!string.IsNullOrEmpty(displayDataJson))
			{
				return DeserializeDisplayData(requestId, displayDataJson);
			}

			string descriptionXml = propertiesSource.GetPropertyValue<string>("adm-DescriptionOfOperationToApproveXml");
			// When neither source is present the result is null, which CreateApprovalRequest turns
			// into a placeholder.
			if (descriptionXml is null)
			{
				return null;
			}

			string primaryItemXml;
			OperationDisplayDataDto result;
			try
			{
				// DTDs are ignored while parsing, and CloseInput makes disposing the XmlReader
				// also close the StringReader.
				using (var stringReader = new StringReader(descriptionXml))
				using (var xmlReader = XmlReader.Create(
					stringReader,
					new XmlReaderSettings
					{
						CloseInput = true,
						DtdProcessing = DtdProcessing.Ignore
					}))
				{
					// MoveToContent lands on the root element and Read steps to its first child,
					// so the primary item comes from the root's content. E.g. <message>Delete
					// <b>X</b><additionalData>…</additionalData></message> gives the primary XML
					// "Delete <b>X</b>".
					xmlReader.MoveToContent();
					xmlReader.Read();
					primaryItemXml = ReadPrimaryItemXml(xmlReader);
					// An empty primary part leaves nothing to show, so the whole result is null
					// rather than a DTO without a primary item.
					if (string.IsNullOrEmpty(primaryItemXml))
						return null;
					result = new OperationDisplayDataDto
					{
						PrimaryItem = new OperationItemDto
						{
							Xml = primaryItemXml
						}
					};
					// ReadPrimaryItemXml leaves the reader on additionalData only when it stopped
					// there; otherwise DetailItems stays unset.
					if (xmlReader.LocalName == "additionalData")
					{
						IList<OperationItemGroupDto> groups = ReadAdditionalDetailGroups(xmlReader);
						result.DetailItems = groups.ToArray();
					}

					// Array.IndexOf matches "create" exactly and case-sensitively. A create
					// operation links its parent GUID as Parent; any other operation links its
					// target GUID as TargetObject. An absent GUID adds no related object.
					var typeNames = propertiesSource.GetPropertyValues<string>("adm-TypeNamesOfOperationToApprove");
					if (typeNames != null &&
						Array.IndexOf(typeNames, "create") >= 0)
					{
						Guid? parentGuid = propertiesSource.GetPropertyValue<Guid?>("adm-TargetObjectParentGuid");
						if (parentGuid != null)
						{
							result.RelatedObjects = new[]
							{
								new RelatedObjectDto
								{
									ObjectIds = new DirectoryObjectKey[]
									{
										new GuidDirectoryObjectKey(parentGuid.Value)
									},
									Type = RelatedObjectType.Parent
								}
							};
						}
					}
					else
					{
						Guid? targetGuid = propertiesSource.GetPropertyValue<Guid?>("adm-TargetObjectGuid");
						if (targetGuid != null)
						{
							result.RelatedObjects = new[]
							{
								new RelatedObjectDto
								{
									ObjectIds = new DirectoryObjectKey[]
									{
										new GuidDirectoryObjectKey(targetGuid.Value)
									},
									Type = RelatedObjectType.TargetObject
								}
							};
						}
					}

					return result;
				}
			}
			catch (Exception)
			{
				// Any reader or parsing exception discards the partial result and returns null.
				return null;
			}
		}

		private OperationDisplayDataDto DeserializeDisplayData(Guid requestId, string json)
		{
			try
			{
				// Binary values in the primary item and in every detail item are swapped for
				// previews. Any failure, including malformed JSON, gives null.
				var result = JsonSerializationHelper.Deserialize<OperationDisplayDataDto>(json);
				if (result.PrimaryItem != null)
				{
					result.PrimaryItem.Data = PrepareOperationItemData(requestId, result.PrimaryItem.Data);
				}
				if (result.DetailItems != null)
				{
					foreach (var groupItem in result.DetailItems)
					{
						if (groupItem.Items != null)
						{
							foreach (var item in groupItem.Items)
							{
								item.Data = PrepareOperationItemData(requestId, item.Data);
							}
						}
					}
				}
				return result;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private OperationItemDataDto PrepareOperationItemData(Guid requestId, OperationItemDataDto data)
		{
			// Null data or data with no values is returned unchanged.
			if (data == null || data.Value.IsNullOrEmpty())
			{
				return data;
			}
			// Values are rewritten in place. Each BinaryBlob at index i gets a provider ID built
			// from the request ID, the item's property and i, and is replaced by the preview
			// BinaryUtils makes with that ID.
			for (var i = 0; i < data.Value.Length; ++i)
			{
				if (data.Value[i].Type == DirectoryValueType.BinaryBlob)
				{
					var binaryBlobDto = (BinaryBlobDto)data.Value[i].Value;
					BinaryDataProviderId provider = BinaryDataSourceApprovalValue.CreateProviderId(requestId, data.Property, i);
					data.Value[i].Value = context.BinaryUtils.CreateBlobPreview(binaryBlobDto, provider);
				}
			}
			return data;
		}

		private static string ReadPrimaryItemXml(XmlReader reader)
		{
			// Collects the outer XML of each element and the value of each other node. It stops at
			// an additionalData element, leaving the reader on it, or at the end tag of message.
			// ReadOuterXml moves past the element it reads, so only non-element nodes need an
			// explicit Read.
			var result = new StringBuilder();
			while (!reader.EOF)
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.LocalName == "additionalData")
					{
						break;
					}
					result.Append(reader.ReadOuterXml());
				}
				else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "message")
				{
					break;
				}
				else
				{
					result.Append(reader.Value);
					reader.Read();
				}
			}
			return result.ToString();
		}

		private static IList<OperationItemGroupDto> ReadAdditionalDetailGroups(XmlReader reader)
		{
			// An empty additionalData element has no children to read, so it yields no groups.
			if (reader.IsEmptyElement)
				return Array.Empty<OperationItemGroupDto>();
			reader.Read();
			reader.MoveToContent();

			var result = new List<OperationItemGroupDto>();
			// Two layouts are accepted: additionalDataGroup children, each becoming a titled
			// group, or loose content inside additionalData, read as one untitled group.
			if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "additionalDataGroup")
			{
				do
				{
					// Empty group elements are skipped. The title is read before Read moves off
					// the start tag, because GetAttribute works only while the reader is on the
					// element.
					if (!reader.IsEmptyElement)
					{
						string title = reader.GetAttribute("title");
						reader.Read();
						OperationItemGroupDto group = ReadAdditionalDetailGroup(reader, "additionalDataGroup");
						// Groups that collected no items are dropped.
						if (group != null)
						{
							group.Title = title;
							result.Add(group);
						}
					}
				} while (reader.ReadToNextSibling("additionalDataGroup"));
			}
			else
			{
				OperationItemGroupDto group = ReadAdditionalDetailGroup(reader, "additionalData");
				if (group != null)
				{
					result.Add(group);
				}
			}
			return result;
		}

		private static OperationItemGroupDto ReadAdditionalDetailGroup(XmlReader reader, string outerElementName)
		{
			// Splits the content into items at each separator element, collecting element outer
			// XML and text until the end tag named outerElementName. E.g.
			// "A<separator/>B</additionalDataGroup>" gives the items "A" and "B". Text still being
			// collected when EOF comes is not added.
			var items = new List<OperationItemDto>();
			var operationText = new StringBuilder();
			while (!reader.EOF)
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == outerElementName)
				{
					if (operationText.Length > 0)
					{
						items.Add(new OperationItemDto { Xml = operationText.ToString() });
					}
					break;
				}

				if (reader.NodeType == XmlNodeType.Element)
				{
					// A separator closes the current item only when text has built up, so
					// consecutive or leading separators create no empty items.
					if (reader.LocalName == "separator")
					{
						if (operationText.Length > 0)
						{
							items.Add(new OperationItemDto { Xml = operationText.ToString() });
							operationText.Clear();
						}
						reader.Read();
					}
					else
					{
						operationText.Append(reader.ReadOuterXml());
					}
				}
				else
				{
					operationText.Append(reader.Value);
					reader.Read();
				}
			}

			// Returning null lets both callers skip groups that produced nothing.
			if (items.Count == 0)
				return null;

			return new OperationItemGroupDto
			{
				Items = items.ToArray()
			};
		}

		private static string GetTargetObjectType(DirectoryObjectPropertiesSource searchResult)
		{
			// An absent or empty adm-TargetObjectType falls back to "top".
			const string topObjectClass = "top";
			var objectClassAttr = searchResult.GetPropertyValue<string>("adm-TargetObjectType");
			if (!string.IsNullOrEmpty(objectClassAttr))
			{
				return objectClassAttr;
			}
			return topObjectClass;
		}

		private WebInterfaceConfigObjectDto CreateWebConfig(
			Guid objectGuid,
			string objectDN,
			DirectoryObjectPropertiesSource properties)
		{
			// Web configuration objects get their display name from their class, not from the
			// configured display-name properties.
			var result = new WebInterfaceConfigObjectDto(objectGuid, objectDN, properties.ObjectType);
			result.Enabled = GetEnabledProperty(properties);
			result.DisplayName = GetWebConfigDisplayName(objectDN, properties);
			return result;
		}

		private ReportScheduleConfigObjectDto CreateReportSchedule(
			Guid objectGuid,
			string objectDN,
			string displayName,
			DirectoryObjectPropertiesSource properties)
		{
			// Report schedules carry the enabled state, display name and built-in flag, but no
			// assignment.
			var result = new ReportScheduleConfigObjectDto(objectGuid, objectDN);
			result.Enabled = GetEnabledProperty(properties);
			result.DisplayName = GetDisplayName(objectDN, displayName);
			result.CanRestoreDefaults = IsBuiltInObject(properties);
			return result;
		}

		/// <summary>
		/// Chooses the name by class. REST API client apps use the DN-derived name, and the common
		/// sign-in configuration uses a fixed resource string. Other web configurations use their
		/// displayName, then the default name for adm-WebUITypeID, then the DN-derived name.
		/// </summary>
		private string GetWebConfigDisplayName(string dn, DirectoryObjectPropertiesSource propertiesSource)
		{
			string objectClass = propertiesSource.ObjectType;
			string nameFromDn = DisplayNameBuilder.GetNameOnly(dn, context.Service.ServiceContext);

			if (objectClass.Equals("adm-RestApiClientApp", StringComparison.OrdinalIgnoreCase))
			{
				return nameFromDn;
			}

			if (objectClass.Equals("adm-WebUICommonSignInConfiguration", StringComparison.OrdinalIgnoreCase))
			{
				return Strings.CommonSignInDisplayName;
			}

			string webDisplayName = propertiesSource.GetPropertyValue<string>("displayName");
			if (!string.IsNullOrEmpty(webDisplayName))
				return webDisplayName;

			// An absent type ID reads as Guid.Empty and is passed to the default-name lookup as
			// is.
			Guid typeId = propertiesSource.GetPropertyValue<Guid>("adm-WebUITypeID");
			string name = WebInterfaceConfigurationBase.GetWebInterfaceDefaultDisplayName(typeId);
			if (!string.IsNullOrEmpty(name))
				return name;
			return nameFromDn;
		}

		private BusinessRuleConfigObjectDto CreateBusinessRule(
			Guid objectGuid,
			string objectDN,
			string displayName,
			DirectoryObjectPropertiesSource properties)
		{
			// Business rules, property patterns and scheduled tasks also report Assigned, based on
			// their activity scope items.
			var result = new BusinessRuleConfigObjectDto(objectGuid, objectDN);
			result.Enabled = GetEnabledProperty(properties);
			result.Assigned = IsConfigObjectAssigned(properties);
			result.DisplayName = GetDisplayName(objectDN, displayName);
			result.CanRestoreDefaults = IsBuiltInObject(properties);
			return result;
		}

		private PropertyPatternConfigObjectDto CreatePropertyPattern(
			Guid objectGuid,
			string objectDN,
			string displayName,
			DirectoryObjectPropertiesSource properties)
		{
			var result = new PropertyPatternConfigObjectDto(objectGuid, objectDN);
			result.Enabled = GetEnabledProperty(properties);
			result.Assigned = IsConfigObjectAssigned(properties);
			result.DisplayName = GetDisplayName(objectDN, displayName);
			result.CanRestoreDefaults = IsBuiltInObject(properties);
			return result;
		}

		private CustomCommandConfigObjectDto CreateCustomCommand(
			Guid objectGuid,
			string objectDN,
			string displayName,
			DirectoryObjectPropertiesSource properties)
		{
			// The icon attribute gives an index only when its blob is exactly 4 bytes, read as an
			// Int32 in machine byte order. E.g. bytes 05 00 00 00 give 5 on little-endian
			// hardware; any other length keeps 0.
			int iconIndex = 0;
			BinaryBlobDto icon = properties.GetPropertyValue<BinaryBlobDto>("adm-CustomCommandIcon");
			byte[] iconBytes = icon?.Data;
			if (iconBytes != null && iconBytes.Length == 4)
				iconIndex = BitConverter.ToInt32(iconBytes, 0);

			var result = new CustomCommandConfigObjectDto(objectGuid, objectDN);
			result.Enabled = GetEnabledProperty(properties);
			result.IconIndex = iconIndex;
			result.DisplayName = GetDisplayName(objectDN, displayName);
			result.CanRestoreDefaults = IsBuiltInObject(properties);
			return result;
		}

		private ScheduledTaskConfigObjectDto CreateScheduledTask(
			Guid objectGuid,
			string objectDN,
			string displayName,
			DirectoryObjectPropertiesSource properties)
		{
			var result = new ScheduledTaskConfigObjectDto(objectGuid, objectDN);
			result.Enabled = GetEnabledProperty(properties);
			result.Assigned = IsConfigObjectAssigned(properties);
			result.DisplayName = GetDisplayName(objectDN, displayName);
			result.CanRestoreDefaults = IsBuiltInObject(properties);
			return result;
		}

		private static bool GetEnabledProperty(DirectoryObjectPropertiesSource properties)
		{
			// An absent adm-Enabled (null) counts as enabled; only an explicit false disables the
			// object.
			return properties.GetPropertyValue<bool?>("adm-Enabled") != false;
		}

		private static bool IsBuiltInObject(DirectoryObjectPropertiesSource properties)
		{
			// An absent adm-BuiltinObjectGuid reads as Guid.Empty, so only objects with a
			// non-empty value count as built-in and can restore defaults.
			return properties.GetPropertyValue<Guid>("adm-BuiltinObjectGuid") != Guid.Empty;
		}

		private static bool IsConfigObjectAssigned(DirectoryObjectPropertiesSource properties)
		{
			// Assigned when adm-ActivityScopeItems has at least one value.
			object[] items = properties.GetPropertyValues("adm-ActivityScopeItems");
			return items is not null && items.Length > 0;
		}

		private string GetDisplayName(
			string dn,
			string displayName)
		{
			// Shared fallback for most builders: a null or empty name is replaced by the name-only
			// part of the DN from DisplayNameBuilder.
			if (string.IsNullOrEmpty(displayName))
			{
				IAdmServiceContext serviceContext = context.Service.ServiceContext;
				displayName = DisplayNameBuilder.GetNameOnly(dn, serviceContext);
			}
			return displayName;
		}

		private DirectoryMailboxDto CreateMailbox(
			Func<DirectoryMailboxDto> factory,
			string displayName,
			DirectoryType directoryType,
			DirectoryObjectPropertiesSource properties,
			CreateDirectoryObjectDtoParameters createObjectParams)
		{
			// The DN for the display-name fallback is read from the constructed DTO, so the
			// factory's constructor arguments decide it.
			DirectoryMailboxDto result = factory();
			result.DisplayName = GetDisplayName(result.DN, displayName);
			result.DirectoryType = directoryType;
			result.AccountStatus = GetAccountStatus(properties);
			result.PasswordStatus = GetPasswordStatus(properties);
			if (createObjectParams.ThumbnailPhoto != null)
			{
				result.ThumbnailPhoto = GetThumbnailPhoto(properties, createObjectParams.ThumbnailPhoto);
			}
			return result;
		}

		private byte[] GetThumbnailPhoto(
			DirectoryObjectPropertiesSource properties,
			FetchThumbnailPhotoInfo fetchInfo)
		{
			// An absent photo and a null resize result both give an empty array, so callers that
			// asked for thumbnails never get null.
			byte[] thumbnail = properties.GetPropertyValue<BinaryBlobDto>(fetchInfo.PropertyName)?.Data;
			if (thumbnail == null)
				return Array.Empty<byte>();

			thumbnail = context.BinaryUtils.Resize(thumbnail, fetchInfo.MaxWidth, fetchInfo.MaxHeight);
			if (thumbnail == null)
				return Array.Empty<byte>();

			return thumbnail;
		}

		private static DirectoryAccountStatusDto GetAccountStatus(DirectoryObjectPropertiesSource properties)
		{
			bool disabled;
			{
				// The bit with value 2 in userAccountControl marks the account disabled; e.g.
				// 0x202 & 2 is non-zero, so that account is disabled.
				const int value = 2;
				var uacSource = properties.GetPropertyValue<int>("userAccountControl");
				disabled = (uacSource & value) != 0;
			}
			bool isLockedOut;
			{
				const int value = 16;
				// Lock-out is read from bit value 16 of the computed control attribute, not the
				// stored one. An absent attribute reads as 0, which gives false.
				var uacComputed = properties.GetPropertyValue<int>("msDS-User-Account-Control-Computed");
				isLockedOut = (uacComputed & value) != 0;
			}
			// Only a Specific accountExpires timestamp becomes a date; never, unspecified or
			// absent values give null.
			DateTime? accountExpirationDate =
				ToDateTime(properties.GetPropertyValue<TimestampDto?>("accountExpires"));
			return new DirectoryAccountStatusDto(disabled, isLockedOut, accountExpirationDate);
		}

		private DirectoryPasswordStatusDto GetPasswordStatus(DirectoryObjectPropertiesSource properties)
		{
			var pwdLastSet = properties.GetPropertyValue<TimestampDto?>("pwdLastSet");
			DateTime? passwordLastSetDate = ToDateTime(pwdLastSet);
			var uac = (ADS_USER_FLAG_ENUM)properties.GetPropertyValue<int>("userAccountControl");
			DirectoryPasswordExpirationStatus passwordExpirationStatus;
			DateTime? passwordExpirationDate;

			// The flags are checked in a fixed order and the first match decides. E.g. an account
			// with both DONT_EXPIRE_PASSWD and SMARTCARD_REQUIRED is reported as NeverExpires.
			if ((uac & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) == ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD)
			{
				passwordExpirationStatus = DirectoryPasswordExpirationStatus.NeverExpires;
				passwordExpirationDate = default;
			}
			else if ((uac & ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED) == ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED)
			{
				passwordExpirationStatus = DirectoryPasswordExpirationStatus.NoExpirySmartCardRequired;
				passwordExpirationDate = default;
			}
			else if ((uac & ADS_USER_FLAG_ENUM.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT) == ADS_USER_FLAG_ENUM.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT)
			{
				passwordExpirationStatus = DirectoryPasswordExpirationStatus.NoExpiryInterdomainTrustAccount;
				passwordExpirationDate = default;
			}
			else
			{
				// A pwdLastSet whose kind is Unspecified means the user must change the password
				// at next sign-in.
				if (pwdLastSet != null && pwdLastSet.Value.Kind == TimestampKind.Unspecified)
				{
					passwordExpirationStatus = DirectoryPasswordExpirationStatus.NoExpiryMustBeChanged;
					passwordExpirationDate = default;
				}
				else
				{
					// Otherwise a derived expiry date means Expires, and no date means
					// NeverExpires.
					passwordExpirationDate = GetPasswordExpirationDate(properties);
					if (passwordExpirationDate != null)
					{
						passwordExpirationStatus = DirectoryPasswordExpirationStatus.Expires;
					}
					else
					{
						passwordExpirationStatus = DirectoryPasswordExpirationStatus.NeverExpires;
					}
				}
			}

			return new DirectoryPasswordStatusDto(passwordLastSetDate, passwordExpirationStatus, passwordExpirationDate);
		}

		private DateTime? GetPasswordExpirationDate(DirectoryObjectPropertiesSource propertiesSource)
		{
			// The computed expiry attribute is used whenever it is present. Its Specific value
			// becomes the date, and any other kind gives null without falling back.
			TimestampDto? passwordExpiryComputedRaw = propertiesSource.GetPropertyValue<TimestampDto?>("msDS-UserPasswordExpiryTimeComputed");
			if (passwordExpiryComputedRaw != null)
			{
				return ToDateTime(passwordExpiryComputedRaw.Value);
			}
			// Without a Specific pwdLastSet no date can be derived, so the domain lookup is
			// skipped.
			DateTime? pwdLastSet = ToDateTime(propertiesSource.GetPropertyValue<TimestampDto?>("pwdLastSet"));
			if (pwdLastSet == null)
				return default;

			// Any exception while parsing the DN, finding the domain or loading its naming context
			// gives null.
			try
			{
				string objectDomain = Transform.ExtractDomainNameFromDN(new DN(propertiesSource.DN));
				IReadOnlyList<ManagedDomainInfo> managedDomains = context.Service.ManagedDomains;
				if (!defaultMaxPwdAgeCache.TryGetValue(objectDomain, out long maxPwdAge))
				{
					ManagedDomainInfo managedDomain = managedDomains.FirstOrDefault(
						x =>
							StringComparer.OrdinalIgnoreCase.Equals(objectDomain, x.Name) &&
							x.Status == Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus.Running);
					// Unknown or non-running domains give null and are not cached, so the next
					// call looks them up again.
					if (managedDomain == null)
						return default;

					// Domains at functional level 2016 or higher give null without maxPwdAge being
					// read.
					if (managedDomain.Mode >= Models.Directory.DomainFunctionalLevel.Level2016)
						return default;

					// maxPwdAge is read from the object for the domain's default naming context
					// through the object provider. An absent value is treated as 0 and cached like
					// any other.
					var defaultMaxPwdAgeValueRaw = context.ObjectProvider.GetObject(
						new DNDirectoryObjectKey(managedDomain.DefaultNamingContext))
						.GetPropertyValue<LargeIntegerDto?>("maxPwdAge");
					LargeIntegerDto defaultMaxPwdAgeValue = defaultMaxPwdAgeValueRaw ?? new LargeIntegerDto(0);
					maxPwdAge = defaultMaxPwdAgeValue.ToLong();
					defaultMaxPwdAgeCache[objectDomain] = maxPwdAge;
				}

				return CalculatePasswordExpirationDate(pwdLastSet.Value, maxPwdAge);
			}
			catch (Exception)
			{
				return default;
			}
		}

		private static DateTime? CalculatePasswordExpirationDate(DateTime pwdLastSetValue, long maxPwdAge)
		{
			// Never and unspecified intervals give no date. Otherwise the absolute value is added
			// as ticks, since maxPwdAge is stored as a negative interval in 100-ns units. E.g.
			// pwdLastSet 10:00 with maxPwdAge −864,000,000,000 (one day) gives 10:00 the next day.
			if (AdsLargeInteger.IsNever(maxPwdAge) || AdsLargeInteger.IsUnspecified(maxPwdAge))
				return default;
			return pwdLastSetValue.AddTicks(Math.Abs(maxPwdAge));
		}

		private static DateTime? ToDateTime(TimestampDto? timestamp)
		{
			// An absent timestamp gives null.
			if (!timestamp.HasValue)
			{
				return null;
			}
			// Only specific timestamps become dates. Never and unspecified values become null.
			if (timestamp.Value.Kind != TimestampKind.Specific)
			{
				return null;
			}
			return timestamp.Value.SpecificValue;
		}

		/// <summary>
		/// Adapter that gives the builders one view of an object's DN, class, deleted state and
		/// converted values. Subclasses supply the raw values; this base runs them through the
		/// value converter and offers typed accessors.
		/// </summary>
		private abstract class DirectoryObjectPropertiesSource
		{
			public abstract string DN { get; }
			public abstract string ObjectType { get; }
			public abstract bool IsDeleted { get; }

			private readonly IDirectoryPropertyValueConverter valueConverter;
			protected DirectoryObjectPropertiesSource(IDirectoryPropertyValueConverter valueConverter)
			{
				this.valueConverter = valueConverter;
			}

			public T GetPropertyValue<T>(string propertyName)
			{
				// Takes the first converted value and casts it directly to T. An absent or empty
				// property gives default(T), e.g. 0 for int, false for bool or null for nullable
				// types; a value of another type throws InvalidCastException.
				object[] propVals = GetPropertyValues(propertyName);
				if (propVals == null || propVals.Length == 0)
					return default;
				return (T)propVals[0];
			}

			public T[] GetPropertyValues<T>(string propertyName)
			{
				// An absent property gives null; otherwise every value is cast to T, so one value
				// of the wrong type throws.
				object[] propVals = GetPropertyValues(propertyName);
				if (propVals == null)
					return null;

				return Array.ConvertAll(propVals, value => (T)value);
			}

			public DateTime? GetDateTimePropertyValue(string propertyName)
			{
				// Accepts a raw DateTime or a Specific TimestampDto; any other kind or type gives
				// null.
				object value = GetPropertyValue<object>(propertyName);
				if (value == null)
					return null;
				if (value is DateTime dtRaw)
				{
					return dtRaw;
				}
				if (value is TimestampDto tsRaw)
				{
					if (tsRaw.Kind == TimestampKind.Specific)
					{
						return tsRaw.SpecificValue;
					}
					return default;
				}
				return default;
			}

			public abstract object[] GetPropertyValues(string propertyName);

			protected object[] ConvertPropertyValues(string propertyName, object[] propertyValues)
			{
				// Both subclasses send their raw values through here, so conversion to DTO values
				// is decided by property name in one place.
				return valueConverter.ToDto(propertyName, propertyValues);
			}
		}

		/// <summary>
		/// Reads values lazily from a search result on each request.
		/// </summary>
		private class DirectoryObjectPropertiesSearchSource : DirectoryObjectPropertiesSource
		{
			private readonly AdmSearchResult searchResult;
			public DirectoryObjectPropertiesSearchSource(
				AdmSearchResult searchResult,
				IDirectoryPropertyValueConverter valueConverter)
				: base(valueConverter)
			{
				if (searchResult == null)
					throw new ArgumentNullException(nameof(searchResult));

				this.searchResult = searchResult;
			}

			public override string DN
			{
				// Non-DN paths report no DN, which CreateObject turns into an empty string.
				get { return searchResult.AdsPath.PathType == AdsPathType.DN ? searchResult.AdsPath.DN : null; }
			}

			public override string ObjectType
			{
				get { return searchResult.ObjectType; }
			}

			public override bool IsDeleted
			{
				get { return searchResult.IsDeleted; }
			}

			public override object[] GetPropertyValues(string propertyName)
			{
				// An absent property gives null. A present one is copied into a new array before
				// conversion, so the converter gets its own array and not the result's collection.
				if (!searchResult.Properties.Contains(propertyName))
					return null;
				AdmSearchResultProperty searchResultProp = searchResult.Properties[propertyName];
				var propertyValues = new object[searchResultProp.Values.Count];
				searchResultProp.Values.CopyTo(propertyValues, 0);
				return ConvertPropertyValues(propertyName, propertyValues);
			}
		}

		/// <summary>
		/// Reads values from a property-entry cache built once from the snapshot in the
		/// constructor.
		/// </summary>
		private class DirectoryObjectPropertiesSnapshotSource : DirectoryObjectPropertiesSource
		{
			private readonly string dn;
			private readonly string objectType;
			private Dictionary<string, IADsPropertyEntry> propertyEntries;

			public DirectoryObjectPropertiesSnapshotSource(
				IAdmObjectSnapshot snapshot,
				IDirectoryPropertyValueConverter valueConverter)
				: base(valueConverter)
			{
				if (snapshot == null)
					throw new ArgumentNullException(nameof(snapshot));

				var path = new AdsPath(snapshot.AdsPath);
				dn = path.PathType == AdsPathType.DN ? path.DN : null;
				// A failing Class getter falls back to "top", so construction still succeeds.
				try
				{
					objectType = snapshot.Class;
				}
				catch (Exception)
				{
					objectType = "top";
				}

				BuildPropertyCache(snapshot);
			}

			public override string DN
			{
				get { return dn; }
			}

			public override string ObjectType
			{
				get { return objectType; }
			}

			public override bool IsDeleted
			{
				get
				{
					// An absent isDeleted reads as false. A value that is not a bool throws
					// InvalidCastException, which is also treated as not deleted.
					try
					{
						return GetPropertyValue<bool>("isDeleted");
					}
					catch (InvalidCastException)
					{
						return false;
					}
				}
			}

			public override object[] GetPropertyValues(string propertyName)
			{
				// The lookup ignores case. An absent entry or null extracted values give null.
				if (!propertyEntries.TryGetValue(propertyName, out var propEntry))
					return null;
				object[] values = AdsPropertyEntry.ExtractRawValues<object>(propEntry, false);
				if (values == null)
				{
					return null;
				}
				return ConvertPropertyValues(propertyName, values);
			}

			private void BuildPropertyCache(IAdmObjectSnapshot snapshot)
			{
				int propCount = snapshot.PropertyList.PropertyCount;
				// Keys ignore case and the first entry with a given name is kept. Later entries
				// with the same name are skipped rather than making Add throw.
				propertyEntries = new Dictionary<string, IADsPropertyEntry>(propCount, StringComparer.OrdinalIgnoreCase);
				for (int propIndex = 0; propIndex < propCount; ++propIndex)
				{
					var entry = (IADsPropertyEntry)snapshot.PropertyList.Item(propIndex);
					if (!propertyEntries.ContainsKey(entry.Name))
					{
						propertyEntries.Add(entry.Name, entry);
					}
				}
			}
		}
	}
}
