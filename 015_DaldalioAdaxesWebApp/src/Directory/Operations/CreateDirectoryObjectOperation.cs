/*
 * Creates a directory object in a container and can then copy licenses, group memberships and
 * group members onto it. ExecuteAsync creates the object, merges any license value into
 * Params.Properties and applies all property modifications. Only on full success does it add the
 * new object to groups and add members to it. Each add becomes a child result nested as an inner
 * message of the main result, and source or target objects that are not found are skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Criteria.Expressions;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.PropertyValues;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Daldalio.Adaxes.Web.App.Directory.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Operations
{
	[ServiceRegistration]
	public class CreateDirectoryObjectOperation : 
		ModifyDirectoryObjectOperationBase<CreateDirectoryObjectOperationParams>
	{
		private readonly IConfigurationUtils configUtils;

		public CreateDirectoryObjectOperation(CreateDirectoryObjectOperationParams @params, DirectoryOperationContext context, IDirectoryPropertyValueHandlerFactory propertyHandlerFactory, UserImagePropertySettings userImageProperties, IConfigurationUtils configUtils) :
			base(@params, context, propertyHandlerFactory, userImageProperties)
		{
			this.configUtils = configUtils;
		}

		public override async Task<OperationResult> ExecuteAsync()
		{
			IDirectoryObject newDirObj;
			// Only a schema lookup failure becomes a failed result here; any other exception from
			// resolving the container or creating the object propagates.
			try
			{
				IDirectoryContainer container = Context.ObjectProvider.GetObject<IDirectoryContainer>(Params.CreateIn);
				newDirObj = container.CreateHere(Params.ObjectName, Params.ObjectType);
			}
			catch (DirectorySchemaItemNotFoundException ex)
			{
				return new OperationResult(ex);
			}

			// Licenses are copied by adding an adm-O365AccountLicenses modification to the
			// request's own property list before the modifications are applied.
			if (Params.CopyOptions?.M365Licenses != null)
			{
				var m365LicensesToCopy = GetM365LicensesToCopy(newDirObj, Params.CopyOptions.M365Licenses);
				if (m365LicensesToCopy != null)
				{
					var m365LicensesList = new DirectoryPropertyModificationDto("adm-O365AccountLicenses", DirectoryValueType.M365License, new List<object> { m365LicensesToCopy });
					if (Params.Properties == null)
					{
						Params.Properties = new[] { m365LicensesList };
					}
					else
					{
						// A license property the caller already listed, matched
						// case-insensitively, wins; the copied entry is appended only when none
						// exists.
						bool exists = Array.Exists(Params.Properties, m => StringComparer.OrdinalIgnoreCase.Equals(m.PropertyName, "adm-O365AccountLicenses"));
						if(!exists)
						{
							Params.Properties = Params.Properties.Concat(new[] { m365LicensesList }).ToArray();
						}
					}
				}
			}

			// Any result other than Success, including partial success, returns here, so nothing
			// is copied onto an object whose properties did not fully apply.
			var operationResult = await ApplyModifications(newDirObj).ConfigureAwait(false);
			if (operationResult.ResultType != OperationResultType.Success)
				return operationResult;

			if (Params.CopyOptions?.Membership != null)
			{
				var memberships = GetGroupsMembershipToCopy(newDirObj, Params.CopyOptions.Membership);
				foreach (var membership in memberships)
				{
					var childOperationResult = await AddGroupMembership(newDirObj, membership).ConfigureAwait(false);
					// A null child means the group was not found and is skipped. Child results add
					// inner messages but never change the main result type.
					childOperationResult?.AddTo(operationResult);
				}
			}

			if (Params.CopyOptions?.Members != null)
			{
				var members = GetMembersToCopy(newDirObj, Params.CopyOptions.Members);
				var group = newDirObj.As<IDirectoryGroup>();
				foreach (var member in members)
				{
					var childOperationResult = await AddGroupMember(group, member).ConfigureAwait(false);
					childOperationResult?.AddTo(operationResult);
				}
			}

			return operationResult;
		}

		/// <summary>
		/// Explicit Data wins over CopyFrom. With neither, or when the source user is not found,
		/// the result is null and no license entry is added.
		/// </summary>
		private M365LicensesValueDto GetM365LicensesToCopy(IDirectoryObject newObject, CopyObjectDataDto<M365LicensesValueDto> copyData)
		{
			if (copyData.Data != null)
			{
				return copyData.Data;
			}

			if (copyData.CopyFrom == null)
			{
				return null;
			}
			try
			{
				var objectToCopyFrom = Context.ObjectProvider.GetObject<IDirectoryUser>(copyData.CopyFrom);
				return objectToCopyFrom.GetM365LicensesToCopy(newObject);
			}
			catch (System.IO.DirectoryNotFoundException)
			{
				return null;
			}
		}

		/// <summary>
		/// Explicit group keys are returned as given. Otherwise the source object's memberships for
		/// the new object are narrowed to visible objects, and a missing source gives an empty
		/// list.
		/// </summary>
		private IList<DirectoryObjectKey> GetGroupsMembershipToCopy(IDirectoryObject newObj, CopyObjectDataDto<DirectoryObjectKey[]> copyData)
		{
			if (copyData.Data != null)
				return copyData.Data;

			if (copyData.CopyFrom == null)
				return Array.Empty<DirectoryObjectKey>();

			try
			{
				var objectToCopyFrom = Context.ObjectProvider.GetObject(copyData.CopyFrom);
				var membershipToCopy = objectToCopyFrom.GetGroupMembershipToCopy(newObj);
				return GetVisibleObjectIds(membershipToCopy);
			}
			catch (System.IO.DirectoryNotFoundException)
			{
				return Array.Empty<DirectoryObjectKey>();
			}
		}

		/// <summary>
		/// Resolves the group, adds the object and names the child result after the group's display
		/// name, with the path included when configured. A missing group returns null.
		/// </summary>
		private async Task<ChildOperationResult> AddGroupMembership(IDirectoryObject obj, DirectoryObjectKey groupId)
		{
			IDirectoryGroup group;
			try
			{
				group = await Context.ObjectProvider.GetObjectAsync<IDirectoryGroup>(groupId).ConfigureAwait(false);
			}
			catch (System.IO.DirectoryNotFoundException)
			{
				return null;
			}

			var operationResult = await group.AddMemberAsync(obj).ConfigureAwait(false);
			var groupName = group.BuildDisplayName(configUtils.DisplayObjectPathEnabled());
			return new ChildOperationResult(
				string.Format(CultureInfo.CurrentCulture, Context.Resources.GetString("Directory.AddToGroupTemplate_Srv"), groupName),
				operationResult);
		}

		/// <summary>
		/// Pairs the display name of one add with its result so it can be nested under the main
		/// result.
		/// </summary>
		private class ChildOperationResult
		{
			private readonly string operationName;
			private readonly OperationResult result;

			public ChildOperationResult(string operationName, OperationResult result)
			{
				this.operationName = operationName;
				this.result = result;
			}

			public void AddTo(OperationResult parent)
			{
				if (result.InnerMessages.Count == 0 && result.ResultType == OperationResultType.Success)
					return;

				OperationResultMessageType innerMessageType;
				// Example: a PartialySuccessful child becomes a Warning message, an Error child
				// becomes an Error message, and any other type becomes a Success message.
				switch (result.ResultType)
				{
					case OperationResultType.PartialySuccessful:
						innerMessageType = OperationResultMessageType.Warning;
						break;
					case OperationResultType.Error:
						innerMessageType = OperationResultMessageType.Error;
						break;
					default:
						innerMessageType = OperationResultMessageType.Success;
						break;
				}

				var innerMessages = result.InnerMessages;
				// An error with no inner messages gets its exception added as one, which writes
				// into the child result's own list.
				if (innerMessages.Count == 0 && result.Exception != null)
					innerMessages.Add(new OperationResultMessage(result.Exception));

				var message = new OperationResultMessage(innerMessageType, operationName, null, innerMessages);
				parent.InnerMessages.Add(message);
			}
		}

		/// <summary>
		/// Works like AddGroupMembership with the roles swapped: it resolves the member by key,
		/// adds it to the new group and names the result after the member. A missing member returns
		/// null.
		/// </summary>
		private async Task<ChildOperationResult> AddGroupMember(IDirectoryGroup group, DirectoryObjectKey memberId)
		{
			IDirectoryObject member;
			try
			{
				member = await Context.ObjectProvider.GetObjectAsync(memberId).ConfigureAwait(false);
			}
			catch (System.IO.DirectoryNotFoundException)
			{
				return null;
			}
			var operationResult = await group.AddMemberAsync(member).ConfigureAwait(false);
			var memberName = member.BuildDisplayName(configUtils.DisplayObjectPathEnabled());
			return new ChildOperationResult(
				string.Format(CultureInfo.CurrentCulture, Context.Resources.GetString("Directory.AddMemberTemplate_Srv"), memberName),
				operationResult);
		}

		/// <summary>
		/// Explicit member keys win. Otherwise the source group's members are narrowed to visible
		/// objects, and no source or a missing one gives an empty list.
		/// </summary>
		private IList<DirectoryObjectKey> GetMembersToCopy(IDirectoryObject newObject, CopyObjectDataDto<DirectoryObjectKey[]> copyData)
		{
			if (copyData.Data != null)
				return copyData.Data;

			if (copyData.CopyFrom == null)
				return Array.Empty<DirectoryObjectKey>();

			try
			{
				var objectToCopyFrom = Context.ObjectProvider.GetObject<IDirectoryGroup>(copyData.CopyFrom);
				var membersToCopy = objectToCopyFrom.GetGroupMembersToCopy(newObject);
				return GetVisibleObjectIds(membersToCopy);
			}
			catch (System.IO.DirectoryNotFoundException)
			{
				return Array.Empty<DirectoryObjectKey>();
			}
		}

		/// <summary>
		/// Keeps only the ids that a search across all domains from the root finds under the common
		/// browsing criteria, and returns them as DN keys. Example: three ids, one excluded by the
		/// criteria and one found without a DN, yield one key.
		/// </summary>
		private IList<DirectoryObjectKey> GetVisibleObjectIds(Guid[] objectIds)
		{
			if (objectIds.IsNullOrEmpty())
				return Array.Empty<DirectoryObjectKey>();

			var adm = Context.ObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.Root);
			IDirectorySearcher searcher = adm.As<ICrossDomainSearch>().FindInAllDomains();

			Criteria criteria = Criteria.Create(objectIds, "*");
			criteria = configUtils.ApplyCommonBrowsingCriteria(criteria, null);

			searcher.Criteria = criteria;

			var searchResults = searcher.ExecuteAsSearchResults();
			var existingObjectDNs = new List<DirectoryObjectKey>(searchResults.Length);
			foreach (AdmSearchResult result in searchResults)
			{
				string dn = result.GetObjectDN();
				if (string.IsNullOrEmpty(dn))
					continue;
				existingObjectDNs.Add(new DNDirectoryObjectKey(dn));
			}

			return existingObjectDNs;
		}
	}
}
