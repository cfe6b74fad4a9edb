/*
 * Immutable set of options for managing a group's members in the Web UI: add and remove toggles,
 * an auto-start-search flag for adding, indirect-membership checkbox display, a member filter,
 * column customization and rule-based membership settings. All values are fixed in the constructor
 * and only read back through getters.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
	using System;


public class ManageGroupMembersSettings
{
	readonly bool isAddMemberEnabled;
	readonly bool addMemberAutoStartSearchEnabled;
	readonly bool isRemoveMemberEnabled;
	readonly DisplayCheckboxOptions indirectMembershipOptions;
	readonly MembersFilterSettings filterSettings;
	readonly ColumnSettingsCustomization columnsCustomization;
	readonly RuleBasedMembershipSettings ruleBasedMembershipSettings;

	/// <summary>
	/// The three bool parameters come first and are positional, so swapping two of them at a call
	/// site still compiles and silently changes the settings.
	/// </summary>
	public ManageGroupMembersSettings(
		bool isAddMemberEnabled,
		bool addMemberAutoStartSearchEnabled,
		bool isRemoveMemberEnabled,
		DisplayCheckboxOptions indirectMembershipOptions,
		MembersFilterSettings filterSettings,
		ColumnSettingsCustomization columnsCustomization,
		RuleBasedMembershipSettings ruleBasedMembershipSettings
	)
	{
		// Only these two references are required. columnsCustomization and
		// ruleBasedMembershipSettings are stored unchecked and may be null, so readers of
		// ColumnsCustomization and RuleBasedMembershipSettings must handle null.
		if (indirectMembershipOptions == null)
			throw new ArgumentNullException("indirectMembershipOptions");
		if (filterSettings == null)
			throw new ArgumentNullException("filterSettings");

		this.isAddMemberEnabled = isAddMemberEnabled;
		this.isRemoveMemberEnabled = isRemoveMemberEnabled;
		this.indirectMembershipOptions = indirectMembershipOptions;
		this.filterSettings = filterSettings;
		this.addMemberAutoStartSearchEnabled = addMemberAutoStartSearchEnabled;
		this.columnsCustomization = columnsCustomization;
		this.ruleBasedMembershipSettings = ruleBasedMembershipSettings;
	}

	public bool IsAddMemberEnabled
	{
		get { return isAddMemberEnabled; }
	}

	public bool AddMemberAutoStartSearchEnabled
	{
		get { return addMemberAutoStartSearchEnabled; }
	}

	public bool IsRemoveMemberEnabled
	{
		get { return isRemoveMemberEnabled; }
	}

	public DisplayCheckboxOptions IndirectMembershipOptions
	{
		get { return indirectMembershipOptions; }
	}

	public MembersFilterSettings FilterSettings
	{
		get { return filterSettings; }
	}

	public ColumnSettingsCustomization ColumnsCustomization
	{
		get { return columnsCustomization; }
	}

	public RuleBasedMembershipSettings RuleBasedMembershipSettings
	{
		get { return ruleBasedMembershipSettings; }
	}
}
}
