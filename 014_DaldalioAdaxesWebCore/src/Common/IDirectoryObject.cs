/*
 * Core abstraction over one directory object. It exposes identity (class, RDN, DN, GUID, USN,
 * system flags) and reads property values synchronously or asynchronously, as one value or as
 * arrays. It converts itself to a DTO, searches for itself or its children, and writes changes
 * through PutModifications and SetInfoAsync, the latter returning an operation result.
 */
using System;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;
using ServerInfo = Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Web.Core.Common
{
	public interface IDirectoryObject
	{
		string Class { get; }
		Rdn Name { get; }
		bool IsBackendObject { get; }
		string Description { get; set; }
		DirectoryType DirectoryType { get; }

		T As<T>();

		Task<OperationResult> DeleteAsync();

		string GetObjectDN();
		Guid GetObjectGuid();
		long GetUsnNumber();
		ServerInfo.NtdsSystemFlags GetSystemFlags();

		/// <summary>
		/// Each value getter comes in a synchronous and an asynchronous form with the same generic
		/// result type.
		/// </summary>
		Task<T> GetPropertyValueAsync<T>(string propertyName);
		T GetPropertyValue<T>(string propertyName);
		Task<T[]> GetPropertyValuesAsync<T>(string propertyName);
		T[] GetPropertyValues<T>(string propertyName);
		/// <summary>
		/// GetAllPropertyValues has the same shape as GetPropertyValues; which values each returns
		/// is decided by the implementation.
		/// </summary>
		Task<T[]> GetAllPropertyValuesAsync<T>(string propertyName);
		T[] GetAllPropertyValues<T>(string propertyName);

		/// <summary>
		/// Fetches several named properties in one call as a collection.
		/// </summary>
		Task<DirectoryPropertyCollection> GetPropertiesAsync(string[] propertyNames);

		DirectoryObjectDto ToDto(CreateDirectoryObjectDtoParameters createObjectParams);
		Task<DirectoryObjectDto> ToDtoAsync(CreateDirectoryObjectDtoParameters createObjectParams);

		/// <summary>
		/// The deep flag is passed through to the returned searcher.
		/// </summary>
		IDirectorySearcher FindChildObject(bool deep);

		IDirectorySearcher FindSelf();

		/// <summary>
		/// Takes a collection of modification DTOs and returns nothing; the operation result comes
		/// from SetInfoAsync.
		/// </summary>
		void PutModifications(ICollection<DirectoryPropertyModificationDto> modifications);

		Task<OperationResult> SetInfoAsync();

		string BuildDisplayName(bool includeParentPath);

		/// <summary>
		/// Returns GUIDs of groups, computed against the given destination object.
		/// </summary>
		Guid[] GetGroupMembershipToCopy(IDirectoryObject destination);

		void SetNextOperationReason(OperationReasonInfo reason);
	}
}
