/*
 * Describes an open edit session as sent back to the client. It holds the session Id and expiry
 * time, the edited properties and their values, the values that failed to load, and the required
 * properties still missing.
 */
using System;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Core.Directory.EditValues.Dto;

public class EditDirectoryValuesSessionDto
{
	public string Id { get; set; }

	public DateTime ExpiresAt { get; set; }

	public PropertyInfoDto[] Properties { get; set; }

	public string[] MissingRequiredProperties { get; set; }

	public PropertyValuesDto[] Values { get; set; }

	public GetPropertyValuesFailureDto[] ValueFailures { get; set; }

	public string ObjectType { get; set; }

	public DirectoryType DirectoryType { get; set; }
}
