/*
 * Holds the state of an edit-values session as returned to the caller: when it expires, the
 * property descriptions and their values, failures per property while reading values, and required
 * properties that are still missing.
 */
using System;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.App.Directory.EditValues.Dto;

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
