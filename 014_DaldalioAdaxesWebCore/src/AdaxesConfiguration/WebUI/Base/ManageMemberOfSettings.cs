/*
 * Options for managing the groups an object belongs to, shaped like the group-members settings but
 * without rule-based membership. It holds add and remove toggles, auto-start search for adding,
 * indirect-membership display, a group filter and columns, all set once in the constructor.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
	using System;


public class ManageMemberOfSettings
{
	/// <summary>
	/// These three flags are not readonly, yet only the constructor assigns them, so they keep
	/// their constructed values like the readonly fields.
	/// </summary>
	bool isAddGroupEnabled;
	bool addGroupAutoStartSearchEnabled;
	bool isRemoveGroupEnabled;
	readonly DisplayCheckboxOptions indirectMembershipOptions;
	readonly GroupFilterSettings filterSettings;
	readonly ColumnSettingsCustomization columnsCustomization;

	public ManageMemberOfSettings(
		bool isAddGroupEnabled,
		bool addGroupAutoStartSearchEnabled,
		bool isRemoveGroupEnabled,
		DisplayCheckboxOptions indirectMembershipOptions,
		GroupFilterSettings filterSettings,
		ColumnSettingsCustomization columnsCustomization)
	{
		// The indirect-membership options and the filter are required, while columnsCustomization
		// may be null.
		if (indirectMembershipOptions == null)
			throw new ArgumentNullException("indirectMembershipOptions");
		if (filterSettings == null)
			throw new ArgumentNullException("filterSettings");

		this.isAddGroupEnabled = isAddGroupEnabled;
		this.addGroupAutoStartSearchEnabled = addGroupAutoStartSearchEnabled;
		this.isRemoveGroupEnabled = isRemoveGroupEnabled;
		this.indirectMembershipOptions = indirectMembershipOptions;
		this.filterSettings = filterSettings;
		this.columnsCustomization = columnsCustomization;
	}

	public bool IsAddGroupEnabled
	{
		get { return isAddGroupEnabled; }
	}

	public bool AddGroupAutoStartSearchEnabled
	{
		get { return addGroupAutoStartSearchEnabled; }
	}

	public bool IsRemoveGroupEnabled
	{
		get { return isRemoveGroupEnabled; }
	}

	public DisplayCheckboxOptions IndirectMembershipOptions
	{
		get { return indirectMembershipOptions; }
	}

	public GroupFilterSettings FilterSettings
	{
		get { return filterSettings; }
	}

	public ColumnSettingsCustomization ColumnsCustomization
	{
		get { return columnsCustomization; }
	}
}
}
