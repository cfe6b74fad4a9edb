/*
 * Returns only the new expiry time after a session is prolonged.
 */
using System;

namespace Daldalio.Adaxes.Web.App.Directory.EditValues.Dto;

public class ProlongEditDirectoryValuesSessionResultDto
{
    public DateTime ExpiresAt { get; set; }
}
