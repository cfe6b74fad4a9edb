/*
 * Builds web entities and type descriptions from interop list items, and tells callers which
 * search-result columns to fetch or reset first. A caller adds column names with
 * AddRequiredColumnNames, reads the search results, then passes each item with its result to
 * CreateItemEntity. CreateTypeInfo turns per-type counts into ListItemTypeInfo values. Both the
 * column and entity paths use the same two lazily built parameter sets, one with thumbnail photo
 * and one without, chosen by the FetchPhoto flag. Directory objects of class adm-ManagedDomain
 * become domain DTOs, and custom items go to an optional custom factory when one is injected.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Ldap;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Infrastructure.ListItems
{
	[ServiceRegistration(typeof(IListItemEntityFactory))]
	public class ListItemEntityFactory : IListItemEntityFactory
	{
		/// <summary>
		/// customEntityFactory may be null, in which case custom items are built from their name
		/// and adm-ObjectType columns; directoryObjectFactory and schema throw on null.
		/// </summary>
		public ListItemEntityFactory(
			CreateDirectoryObjectDtoParametersFactory createObjParamsFactory,
			Common.IDirectoryObjectDtoFactory directoryObjectFactory,
			Daldalio.Adaxes.Directory.Schema.IServiceDirectorySchema schema,
			IManagedDomainsUtils managedDomains,
			[CanBeNull] IListItemCustomEntityFactory customEntityFactory)
		{
			this.createObjParamsFactory = createObjParamsFactory;
			this.directoryObjectFactory = directoryObjectFactory
				?? throw new ArgumentNullException(nameof(directoryObjectFactory));
			this.schema = schema
				?? throw new ArgumentNullException(nameof(schema));
			this.customEntityFactory = customEntityFactory;
			this.managedDomains = managedDomains;
		}

		/// <summary>
		/// Adds to the caller's set rather than replacing it, so names from several sources merge;
		/// the set's own comparer decides whether names differing only by case count as one.
		/// </summary>
		public void AddRequiredColumnNames(ISet<string> columnNames, ISet<ADM_LISTITEMTYPE_ENUM> itemTypes,
			GetListItemsOptions options)
		{
			if (columnNames == null)
				throw new ArgumentNullException(nameof(columnNames));
			if (itemTypes == null)
				throw new ArgumentNullException(nameof(itemTypes));

			//IAdmListItems.GetColumnValues with a search result's column name passed as a parameter returns an exception
			//when the user does not have the permissions to read a requested column.
			//In order to avoid such exception we always request the "adspath" column which is always accessible.
			columnNames.Add("adspath");

			// The photo flag must match the one later passed to CreateItemEntity, so the fetched
			// columns cover the properties the DTO factory reads.
			var createObjParams = GetCreateObjParams((options & GetListItemsOptions.FetchPhoto) != 0);
			columnNames.UnionWith(createObjParams.BuildAllPropertiesToFetch());

			if (itemTypes.Contains(ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_CUSTOM))
			{
				// Without a custom factory these are exactly the two columns
				// CreateCustomItemEntity reads.
				if (customEntityFactory == null)
				{
					columnNames.Add("name");
					columnNames.Add("adm-ObjectType");
				}
				else
				{
					columnNames.UnionWith(customEntityFactory.GetRequiredColumnNames());
				}
			}

			// These columns are added only when at least one approval request is among the item
			// types.
			if (itemTypes.Contains(ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_APPROVALREQUEST))
			{
				columnNames.Add("adm-ApprovalState");
				columnNames.Add("adm-DescriptionOfOperationToApproveXml");
				columnNames.Add("adm-DescriptionOfOperationToApprove");
				columnNames.Add("adm-TypeNamesOfOperationToApprove");
			}
		}

		/// <summary>
		/// Names the columns refreshed when item entities are reset: account, password, group and
		/// mail properties, plus any display-name properties of the no-photo parameter set.
		/// </summary>
		public void AddColumnNamesToReset(ISet<string> columnNames)
		{
			if (columnNames == null)
				throw new ArgumentNullException(nameof(columnNames));

			columnNames.Add("adspath");
			columnNames.Add("adm-ApprovalState");

			columnNames.Add("userAccountControl");
			columnNames.Add("accountExpires");
			columnNames.Add("msDS-User-Account-Control-Computed");
			columnNames.Add("pwdLastSet");
			columnNames.Add("msDS-UserPasswordExpiryTimeComputed");
			columnNames.Add("groupType");
			columnNames.Add("mailNickname");
			columnNames.Add("msExchRecipientTypeDetails");

			var createObjParams = GetCreateObjParams(false);
			if (!createObjParams.DisplayNameProperties.IsNullOrEmpty())
			{
				columnNames.UnionWith(createObjParams.DisplayNameProperties);
			}
		}

		/// <summary>
		/// Chooses the entity by admItem.Type and reports its kind through entityType; any other
		/// type throws NotSupportedException.
		/// </summary>
		public object CreateItemEntity(IAdmListItem admItem, Interop.Adsi.Search.IAdmSearchResult searchResult,
			GetListItemsOptions options, out ListItemEntityType entityType)
		{
			if (admItem == null)
				throw new ArgumentNullException(nameof(admItem));
			if (searchResult == null)
				throw new ArgumentNullException(nameof(searchResult));

			CreateDirectoryObjectDtoParameters createObjParams = GetCreateObjParams((options & GetListItemsOptions.FetchPhoto) != 0);
			switch (admItem.Type)
			{
				case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT:
					var dirObject = CreateDirectoryObject(
						Adsi.Search.AdmSearchResult.ToAdmSearchResult(searchResult),
						createObjParams);
					entityType = ListItemEntityType.DirectoryObject;
					return dirObject;

				// Approval requests go straight to the DTO factory and skip the managed-domain
				// mapping done for directory objects.
				case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_APPROVALREQUEST:
					var approvalEntity = directoryObjectFactory.CreateObject(
						Adsi.Search.AdmSearchResult.ToAdmSearchResult(searchResult),
						createObjParams);
					entityType = ListItemEntityType.ApprovalRequest;
					return approvalEntity;

				case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_LOGRECORD:
					// The log-record data comes from the item itself, not from the search result.
					var logRecord = ((IAdmListItemLogRecord) admItem).LogRecord;
					OperationResultType resultType;
					// Any state not listed, including in-progress ones, is shown as a success.
					// Failed and canceled operations both count as errors.
					switch (logRecord.State)
					{
						case OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED:
							resultType = OperationResultType.Success;
							break;

						case OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE:
						case OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE:
						case OPERATION_STATE_ENUM.OPERATION_STATE_CANCELED:
							resultType = OperationResultType.Error;
							break;

						default:
							resultType = OperationResultType.Success;
							break;
					}

					var logRecordListItem = new LogRecordListItemEntity
					{
						OperationId = logRecord.OperationId,
						ResultType = resultType,
						Description = logRecord.Description,
						DescriptionXml = logRecord.DescriptionXml,
						TargetObjectGuid = logRecord.TargetObjectGuid,
						TargetObjectName = logRecord.TargetObjectName,
						TargetObjectType = logRecord.TargetObjectType
					};
					entityType = ListItemEntityType.LogRecord;
					return logRecordListItem;

				case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_CUSTOM:
					// Set before branching so the custom-factory path reports Custom unless the
					// entity turns out to be a DirectoryObjectDto.
					entityType = ListItemEntityType.Custom;
					var customItem = (IAdmListItemCustom) admItem;
					if (customEntityFactory == null)
					{
						return CreateCustomItemEntity(customItem, searchResult);
					}
					else
					{
						var searchResultValue = Adsi.Search.AdmSearchResult.ToAdmSearchResult(searchResult);
						var entity = customEntityFactory.CreateEntity(customItem.Icon,
							new ListItemValues(searchResultValue.Properties, searchResultValue.AdsPath));

						//An entity can supply a ListItemEntityType.DirectoryObject type
						if (entity is DirectoryObjectDto)
							entityType = ListItemEntityType.DirectoryObject;

						return entity;
					}

				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Maps each item type to a ListItemTypeInfo carrying the count; unknown types throw
		/// NotSupportedException.
		/// </summary>
		public ListItemTypeInfo CreateTypeInfo(IAdmListItemTypeInfo admTypeInfo)
		{
			if (admTypeInfo == null)
				throw new ArgumentNullException(nameof(admTypeInfo));

			switch (admTypeInfo.ItemType)
			{
				case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT:
					{
						DirectoryObjectEntitySubtype type = null;
						// A null SubType casts to null and leaves the subtype empty; a SubType of
						// another type throws InvalidCastException.
						var sourceSubType = (Adsi.ListItems.ListItemADObjectSubTypeInfo) admTypeInfo.SubType;
						if (sourceSubType != null)
						{
							type = CreateDirectoryObjectSubType(sourceSubType);
						}

						return new ListItemTypeInfo(
							admTypeInfo.Count,
							ListItemEntityType.DirectoryObject,
							type);
					}

				case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_APPROVALREQUEST:
					// Approval and log-record subtypes are passed through unchanged.
					return new ListItemTypeInfo(
						admTypeInfo.Count,
						ListItemEntityType.ApprovalRequest,
						admTypeInfo.SubType);


				case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_LOGRECORD:
					return new ListItemTypeInfo(
						admTypeInfo.Count,
						ListItemEntityType.LogRecord,
						admTypeInfo.SubType);


				case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_CUSTOM:
					{
						// Falls back to a plain Custom type info both when no custom factory
						// exists and when it returns null.
						return customEntityFactory?.CreateTypeInfo(admTypeInfo.Count)
							?? new ListItemTypeInfo(
								admTypeInfo.Count,
								ListItemEntityType.Custom,
								null);
					}

				default:
					throw new NotSupportedException();
			}
		}
		#region Private Members(4)

		private readonly IListItemCustomEntityFactory customEntityFactory;

		private readonly CreateDirectoryObjectDtoParametersFactory createObjParamsFactory;

		private readonly Common.IDirectoryObjectDtoFactory directoryObjectFactory;

		private readonly Daldalio.Adaxes.Directory.Schema.IServiceDirectorySchema schema;

		private readonly IManagedDomainsUtils managedDomains;

		/// <summary>
		/// Built on first request by GetCreateObjParams and reused afterwards; null until then.
		/// </summary>
		private CreateDirectoryObjectDtoParameters createObjParamsWithPhoto;

		private CreateDirectoryObjectDtoParameters createObjParamsNoPhoto;

		/// <summary>
		/// For adm-ManagedDomain objects the managed-domain DTO wins; if it can't be built (empty
		/// DN or unknown domain) the generic DTO factory is used instead.
		/// </summary>
		private DirectoryObjectDto CreateDirectoryObject(Adsi.Search.AdmSearchResult searchResult,
			CreateDirectoryObjectDtoParameters createObjParams)
		{
			DirectoryObjectDto entity = null;

			var objectType = searchResult.ObjectType;
			if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "adm-ManagedDomain"))
			{
				entity = CreateManagedDomainObject(searchResult);
			}

			return entity
				?? directoryObjectFactory.CreateObject(searchResult, createObjParams);
		}

		private DirectoryDomainDnsDto CreateManagedDomainObject(Adsi.Search.AdmSearchResult searchResult)
		{
			// The domain name looked up is the value of the DN's leaf RDN.
			string dn = searchResult.GetObjectDN();
			if (string.IsNullOrEmpty(dn))
				return null;

			var objectDn = new DN(dn);
			var name = objectDn.Leaf.Value;

			var domain = managedDomains.GetDomain(name);
			return domain?.ToDto();
		}

		/// <summary>
		/// adm-ManagedDomain is reported as domainDns, so such subtypes get the same class name and
		/// type code as ordinary domain objects.
		/// </summary>
		private DirectoryObjectEntitySubtype CreateDirectoryObjectSubType(
			Adsi.ListItems.ListItemADObjectSubTypeInfo source)
		{
			string objectClassName = source.ObjectClass;
			if (StringComparer.OrdinalIgnoreCase.Equals(objectClassName, "adm-ManagedDomain"))
			{
				objectClassName = "domainDns";
			}

			return new DirectoryObjectEntitySubtype(
				GetDirectoryObjectTypeCode(objectClassName),
				objectClassName,
				source.DirectoryType);
		}

		private static CustomListItemEntity CreateCustomItemEntity(
			[NotNull] IAdmListItemCustom admItem,
			Interop.Adsi.Search.IAdmSearchResult searchResult)
		{
			// Missing or non-string column values become null through the as casts.
			var icon = admItem.Icon;
			var name = Adsi.Search.AdmSearchResult.ExtractValue(searchResult, "name") as string;
			var type = Adsi.Search.AdmSearchResult.ExtractValue(searchResult, "adm-ObjectType") as string;
			return new CustomListItemEntity(icon, name, type);
		}

		/// <summary>
		/// An empty class name yields 0, the value used here for no known type code.
		/// </summary>
		private DirectoryObjectTypeCode GetDirectoryObjectTypeCode(string objectClassName)
		{
			if (string.IsNullOrEmpty(objectClassName))
				return 0;

			var processedObjectClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			return GetDirectoryObjectTypeCode(objectClassName, processedObjectClasses);
		}

		/// <summary>
		/// Depth-first search up the schema's superior chain. If class A has no code but its
		/// superior B does, B's code is returned. The processed set returns 0 for a class already
		/// seen, which stops cycles and repeated visits.
		/// </summary>
		private DirectoryObjectTypeCode GetDirectoryObjectTypeCode(string objectClassName,
			HashSet<string> processedObjectClasses)
		{
			if (!processedObjectClasses.Add(objectClassName))
				return 0;

			// Get the object type from factory.
			var objectTypeCode = directoryObjectFactory.GetObjectTypeCode(objectClassName);
			if (objectTypeCode != 0)
				return objectTypeCode;

			// Lookup superior classes of this class.
			var objectClass = schema.TryGetObjectClass(objectClassName);
			if (objectClass == null)
				return 0;

			foreach (var classRef in objectClass.Superiors)
			{
				if (string.IsNullOrEmpty(classRef.ItemName))
					continue;

				objectTypeCode = GetDirectoryObjectTypeCode(classRef.ItemName, processedObjectClasses);
				if (objectTypeCode != 0)
					return objectTypeCode;
			}

			// Reached only when no superior gave a code, so this is 0.
			return objectTypeCode;
		}

		/// <summary>
		/// Creates each parameter set through the factory on first use, with a null first argument
		/// and the photo flag, then returns the cached instance.
		/// </summary>
		private CreateDirectoryObjectDtoParameters GetCreateObjParams(bool withPhoto)
		{
			if (withPhoto)
			{
				if (createObjParamsWithPhoto == null)
				{
					createObjParamsWithPhoto = createObjParamsFactory
						.Invoke(null, fetchThumbnailPhoto: true);
				}

				return createObjParamsWithPhoto;
			}

			if (createObjParamsNoPhoto == null)
			{
				createObjParamsNoPhoto = createObjParamsFactory
					.Invoke(null, fetchThumbnailPhoto: false);
			}

			return createObjParamsNoPhoto;
		}
		#endregion
	}
}
