using System.Text.Json.Serialization;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

/// <summary>
/// Represents the modifier DTO for date value reference.
/// </summary>
public class DateValueReferenceModifierDto
{
	/// <summary>
	/// Gets or sets the number of years to add to the value.
	/// </summary>
	public int AddYears { get; set; }

	/// <summary>
	/// Gets or sets the number of months to add to the value.
	/// </summary>
	public int AddMonths { get; set; }

	/// <summary>
	/// Gets or sets the number of days to add to the value.
	/// </summary>
	public int AddDays { get; set; }

	/// <summary>
	/// Gets or sets the number of hours to add to the value.
	/// </summary>
	public int AddHours { get; set; }

	/// <summary>
	/// Gets or sets the number of minutes to add to the value.
	/// </summary>
	public int AddMinutes { get; set; }

	/// <summary>
	/// Gets or sets the number of seconds to add to the value.
	/// </summary>
	public int AddSeconds { get; set; }

	/// <summary>
	/// Gets or sets the time to set the value's time to.
	/// </summary>
	public TimeDto SetTime { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether to convert the value to UTC format.
	/// </summary>
	public bool ConvertToUtc { get; set; }
}
