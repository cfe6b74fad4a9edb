/*
 * Answers three "what would be copied" queries for a new object built from an existing one: group
 * memberships, group members and M365 licenses. Each handler loads the source object and builds an
 * unbound destination from the request's To info through GetDestinationObject, which also applies
 * the pending property modifications. It then asks the source what to copy to that destination.
 * The group queries get GUIDs back and resolve them into DTOs with a directory-wide search that
 * uses the requested property selection.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using MediatR;

using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.PropertyValues;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
	/// <summary>
	/// Defines the request handler for the copy requests.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<GetGroupMembershipToCopyRequest, DirectoryGroupDto[]>))]
	[ServiceRegistration(typeof(IRequestHandler<GetGroupMembersToCopyRequest, DirectoryObjectDto[]>))]
	[ServiceRegistration(typeof(IRequestHandler<GetM365LicensesToCopyRequest, M365LicensesValueDto>))]
	public class CopyRequestsHandler
		: DirectoryObjectRequestHandlerBase,
		IRequestHandler<GetGroupMembershipToCopyRequest, DirectoryGroupDto[]>,
		IRequestHandler<GetGroupMembersToCopyRequest, DirectoryObjectDto[]>,
		IRequestHandler<GetM365LicensesToCopyRequest, M365LicensesValueDto>
	{
		/// <summary>
		/// Builds the directory-wide searches that turn the copied GUIDs into DTOs.
		/// </summary>
		private readonly IDirectorySearcherFactory searcherFactory;
		/// <summary>
		/// Supplies the handler that applies the pending property modifications to the unbound
		/// destination object.
		/// </summary>
		private readonly IDirectoryPropertyValueHandlerFactory propertyHandlerFactory;

		/// <summary>
		/// Initializes a new instance of the <see cref="CopyRequestsHandler"/> class.
		/// </summary>
		/// <param name="context">
		/// The context of the directory object request handler.
		/// </param>
		/// <param name="searcherFactory">
		/// The factory used to create directory searchers.
		/// </param>
		/// <param name="propertyHandlerFactory">
		/// The factory used to create property value handlers.
		/// </param>
		public CopyRequestsHandler(
			IDirectoryObjectRequestHandlerContext context,
			IDirectorySearcherFactory searcherFactory,
			IDirectoryPropertyValueHandlerFactory propertyHandlerFactory)
			: base(context)
		{
			this.searcherFactory = searcherFactory;
			this.propertyHandlerFactory = propertyHandlerFactory;
		}

		/// <inheritdoc />
		public async System.Threading.Tasks.Task<DirectoryGroupDto[]> Handle(GetGroupMembershipToCopyRequest request, CancellationToken cancellationToken)
		{
			ArgumentNullException.ThrowIfNull(request);

			var source = await this.GetDirectoryObjectAsync(request.DirectoryObject);
			// The destination carries the new object's intended properties, so the source computes
			// what to copy against them.
			var newObject = await this.GetDestinationObject(request.To);

			Guid[] groups = source.GetGroupMembershipToCopy(newObject);
			// With no GUIDs an empty array is returned at once, and no search with empty criteria
			// is built.
			if (groups.Length == 0)
			{
				return [];
			}

			// The criteria built from the GUIDs limit the directory-wide scope to exactly those
			// objects.
			var scope = new EverywhereScopeDto {
				Criteria = Criteria.Create(groups).ToDto()
			};

			// SkipSortingDesiredObjects means the results are not ordered to match the groups
			// array.
			var searcher = this.searcherFactory.CreateSearcher(
				scope,
				this.BuildCreateDirectoryObjectParameters(request.Select),
				null,
				CreateSearcherOptions.SkipSortingDesiredObjects);

			// groups.Length is only an upper bound, because objects that are not DirectoryGroupDto
			// are dropped below.
			List<DirectoryGroupDto> result = new(groups.Length);
			using (var iterator = searcher.Execute())
			{
				DirectoryObjectDto[] batch = await iterator.GetNextPageAsync();
				// Pages are read until the iterator returns null.
				while (batch != null)
				{
					foreach (var directoryObject in batch)
					{
						if (directoryObject is DirectoryGroupDto dto)
						{
							result.Add(dto);
						}
					}
					batch = await iterator.GetNextPageAsync();
				}
				return result.ToArray();
			}
		}

		/// <inheritdoc />
		public async System.Threading.Tasks.Task<DirectoryObjectDto[]> Handle(GetGroupMembersToCopyRequest request, CancellationToken cancellationToken)
		{
			ArgumentNullException.ThrowIfNull(request);

			// The source must resolve as an IDirectoryGroup, since only a group has members to
			// copy.
			var source = await this.GetDirectoryObjectAsync<IDirectoryGroup>(request.DirectoryObject);
			var newObject = await this.GetDestinationObject(request.To);

			Guid[] members = source.GetGroupMembersToCopy(newObject);
			if (members.Length == 0)
			{
				return [];
			}

			var scope = new EverywhereScopeDto {
				Criteria = Criteria.Create(members).ToDto()
			};

			var searcher = this.searcherFactory.CreateSearcher(
				scope,
				this.BuildCreateDirectoryObjectParameters(request.Select),
				null,
				CreateSearcherOptions.SkipSortingDesiredObjects);
			// Members can be of any object type, so every result is returned without filtering.
			return await searcher.Execute().GetAllAsync();
		}

		/// <inheritdoc />
		public async System.Threading.Tasks.Task<M365LicensesValueDto> Handle(GetM365LicensesToCopyRequest request, CancellationToken cancellationToken)
		{
			ArgumentNullException.ThrowIfNull(request);

			var source = await this.GetDirectoryObjectAsync<IDirectoryUser>(request.DirectoryObject);
			var newObject = await this.GetDestinationObject(request.To);

			return source.GetM365LicensesToCopy(newObject);
		}

		private async System.Threading.Tasks.Task<IDirectoryObject> GetDestinationObject(Directory.Dto.NewDirectoryObjectInfoDto newObjInfo)
		{
			var newObject = await this.GetUnboundChildAsync(
				new ChildDirectoryObjectInfo(newObjInfo.CreateIn, newObjInfo.ObjectType),
				null);

			// Keys ignore case and TryAdd keeps the first entry, so if Properties has "mail" and
			// then "Mail", only the first is applied.
			Dictionary<string, DirectoryPropertyModificationDto> modifications = new(StringComparer.OrdinalIgnoreCase);
			if (newObjInfo.Properties != null)
			{
				foreach (var prop in newObjInfo.Properties)
				{
					modifications.TryAdd(prop.PropertyName, prop);
				}
			}

			// A license modification given explicitly in Properties wins, and CopyOptions licenses
			// are then ignored.
			if (!modifications.ContainsKey("adm-O365AccountLicenses"))
			{
				if (newObjInfo.CopyOptions?.M365Licenses != null)
				{
					var licenses = await this.GetM365LicensesToCopy(newObject, newObjInfo.CopyOptions.M365Licenses);
					if (licenses != null)
					{
						// The single license value is wrapped in a one-element array as the
						// modification's values.
						modifications.Add(
							"adm-O365AccountLicenses",
							new DirectoryPropertyModificationDto(
								"adm-O365AccountLicenses",
								DirectoryValueType.M365Licenses,
								[licenses]));
					}
				}
			}

			// The property handler is created and used only when there is at least one
			// modification.
			if (modifications.Count != 0)
			{
				this.propertyHandlerFactory.Create().SetModifications(modifications, newObject);
			}

			return newObject;
		}

		/// <summary>
		/// Data takes precedence, then licenses computed from the CopyFrom user. It returns null
		/// when neither is set or when loading that user throws
		/// System.IO.DirectoryNotFoundException, and the caller then adds no license modification.
		/// </summary>
		private async System.Threading.Tasks.Task<M365LicensesValueDto> GetM365LicensesToCopy(IDirectoryObject newObject, Directory.Dto.CopyObjectDataDto<M365LicensesValueDto> copyData)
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
				var source = await this.GetDirectoryObjectAsync<IDirectoryUser>(copyData.CopyFrom);
				return source.GetM365LicensesToCopy(newObject);
			}
			catch (System.IO.DirectoryNotFoundException)
			{
				return null;
			}
		}
	}
}
