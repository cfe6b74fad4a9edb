/*
 * Exposes a service log as a directory object that returns log records as DTOs. Records are
 * fetched singly by GUID or as a batch from an array of GUIDs, and both calls take the same DTO
 * creation parameters.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Dto;
using Daldalio.Adaxes.Web.Core.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging
{
	public interface IAdaxesServiceLog : IDirectoryObject
	{
		// Get
		LogRecordDto GetLogRecord(Guid id, CreateDirectoryObjectDtoParameters createObjParams);
		LogRecordDto[] GetLogRecords(Guid[] ids, CreateDirectoryObjectDtoParameters createObjParams);
	}
}
