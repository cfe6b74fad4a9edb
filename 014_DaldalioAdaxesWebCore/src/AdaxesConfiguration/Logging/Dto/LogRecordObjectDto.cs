using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Dto;

/// <summary>
/// Represents a piece of information about an object that appears in an operation log record.
/// </summary>
public class LogRecordObjectDto
{
    /// <summary>
    /// Gets or sets the kind of the value hold by the current instance.
    /// </summary>
    public LogRecordObjectKind Kind { get; set; }

    /// <summary>
    /// Gets or sets the value, which kind can be determined by the value of the <see cref="Kind"/> property.
    /// </summary>
    /// <remarks>
    /// If <see cref="Kind"/> is <see cref="LogRecordObjectKind.DistinguishedName"/>, this property contains the distinguished name (of type <see cref="string"/>) of an existing object.
    /// <para>
    /// If <see cref="Kind"/> is <see cref="LogRecordObjectKind.UnavailableObject"/>, this property contains the information (of type <see cref="LogRecordUnavailableObjectDto"/>) about an object that cannot be referred to by a distinguished name.
    /// </para>
    /// </remarks>
    public object Value { get; set; }
}
