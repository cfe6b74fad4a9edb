/*
 * Returns only the new expiry time after an edit session is prolonged.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.EditValues.Dto;

public class ProlongEditDirectoryValuesSessionResultDto
{
	public DateTime ExpiresAt { get; set; }
}
