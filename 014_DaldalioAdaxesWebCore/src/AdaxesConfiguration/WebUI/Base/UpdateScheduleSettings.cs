/*
 * Immutable visible, read-only and default-value settings for an update schedule field, whose
 * default is a RecurrencePattern.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
	using Directory.GroupMembership;


public class UpdateScheduleSettings
{
	readonly bool isVisible;
	readonly bool isReadOnly;
	readonly RecurrencePattern defaultValue;

	public UpdateScheduleSettings(bool isVisible, bool isReadOnly, RecurrencePattern defaultValue)
	{
		this.isVisible = isVisible;
		this.isReadOnly = isReadOnly;
		// The default pattern is not null-checked, so DefaultValue can return null.
		this.defaultValue = defaultValue;
	}

	public bool IsVisible
	{
		get { return isVisible; }
	}

	public bool IsReadOnly
	{
		get { return isReadOnly; }
	}

	public RecurrencePattern DefaultValue
	{
		get { return defaultValue; }
	}
}
}
