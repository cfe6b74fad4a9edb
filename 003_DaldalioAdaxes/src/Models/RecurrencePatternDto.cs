/*
 * Holds an immutable recurrence schedule. All values are set once through the constructor and
 * exposed as read-only properties. Type is always written to JSON. The other members are left out
 * when they hold their default value, for example a zero Interval or a null StartTime.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.Utils;

namespace Daldalio.Adaxes.Models;

[Serializable]
public class RecurrencePatternDto
{
	#region constructor
	public RecurrencePatternDto(RecurrencePatternType type, TimeDataDto startTime, int interval,
		DaysOfWeekType dayOfWeekMask, int dayOfMonth)
	{
		this.type = type;
		this.startTime = startTime;
		this.interval = interval;
		this.dayOfWeekMask = dayOfWeekMask;
		this.dayOfMonth = dayOfMonth;
	}
	#endregion

	#region properties
	public RecurrencePatternType Type
	{
		get { return this.type; }
	}

	/// <summary>
	/// For a reference type, the default value is null, so a missing start time is simply omitted.
	/// </summary>
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public TimeDataDto? StartTime
	{
		get { return this.startTime; }
	}

	/// <summary>
	/// An interval of 0 is not written, so readers see the property as absent rather than as 0.
	/// </summary>
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public int Interval
	{
		get { return this.interval; }
	}

	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public DaysOfWeekType DayOfWeekMask
	{
		get { return this.dayOfWeekMask; }
	}

	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public int DayOfMonth
	{
		get { return this.dayOfMonth; }
	}

    #endregion

    #region fields
    private readonly int dayOfMonth;
	private readonly DaysOfWeekType dayOfWeekMask;
	private readonly int interval;
	private readonly TimeDataDto? startTime;
	private readonly RecurrencePatternType type;
	#endregion
}
