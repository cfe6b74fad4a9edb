using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Dto;

/// <summary>
/// Represents a logged object, which is not available for refering by a distinguished name.
/// </summary>
public class LogRecordUnavailableObjectDto
{
    /// <summary>
    /// Gets or sets the GUID of the logged object.
    /// </summary>
    public Guid? Guid { get; set; }

    /// <summary>
    /// Gets or sets the display name of the logged object.
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// Gets or sets the value of an object type.
    /// </summary>
    public string ObjectType { get; set; }
}
