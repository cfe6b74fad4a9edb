/*
 * Immutable settings for picking a target container. It holds optional root and default containers
 * with their enable flags, a force-use-default switch, an organizational-units-only switch, an
 * optional LDAP filter, auto-start search, exclusion of the root itself, and column customization.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
public class TargetContainerSelection
{
	readonly bool rootContainerEnabled;
	/// <summary>
	/// The two container references are not readonly, but only the constructor assigns them, so
	/// they keep their constructed values.
	/// </summary>
	Directory.DirectoryObjectReference rootContainer;
	readonly bool excludeRootContainerSelectionEnabled;
	readonly bool defaultContainerEnabled;
	Directory.DirectoryObjectReference defaultContainer;
	readonly bool defaultContainerForceUseEnabled;
	readonly bool selectOnlyOrganizationalUnitsEnabled;
	readonly bool ldapFilterEnabled;
	readonly string ldapFilter;
	readonly bool autoStartSearchEnabled;
	readonly ColumnSettingsCustomization columnsCustomization;

	/// <summary>
	/// Parameter order differs from field order: excludeRootContainerSelectionEnabled is the tenth
	/// of eleven parameters though it is declared third. Seven positional bools also mean that
	/// swapped arguments compile without any warning.
	/// </summary>
	public TargetContainerSelection(
		bool rootContainerEnabled, Directory.DirectoryObjectReference rootContainer,
		bool defaultContainerEnabled, Directory.DirectoryObjectReference defaultContainer,
		bool defaultContainerForceUseEnabled,
		bool selectOnlyOrganizationalUnitsEnabled,
		bool ldapFilterEnabled, string ldapFilter,
		bool autoStartSearchEnabled,
		bool excludeRootContainerSelectionEnabled,
		ColumnSettingsCustomization columnsCustomization
	)
	{
		// Nothing is validated. A container reference can be null while its enable flag is true,
		// the LDAP filter is kept regardless of ldapFilterEnabled, and columnsCustomization may be
		// null.
		this.rootContainerEnabled = rootContainerEnabled;
		this.rootContainer = rootContainer;
		this.excludeRootContainerSelectionEnabled = excludeRootContainerSelectionEnabled;
		this.defaultContainerEnabled = defaultContainerEnabled;
		this.defaultContainer = defaultContainer;
		this.defaultContainerForceUseEnabled = defaultContainerForceUseEnabled;
		this.selectOnlyOrganizationalUnitsEnabled = selectOnlyOrganizationalUnitsEnabled;
		this.ldapFilterEnabled = ldapFilterEnabled;
		this.ldapFilter = ldapFilter;
		this.autoStartSearchEnabled = autoStartSearchEnabled;
		this.columnsCustomization = columnsCustomization;
	}

	public bool RootContainerEnabled
	{
		get { return rootContainerEnabled; }
	}

	public Directory.DirectoryObjectReference RootContainer
	{
		get { return rootContainer; }
	}

	public bool ExcludeRootContainerSelectionEnabled
	{
		get { return excludeRootContainerSelectionEnabled; }
	}

	public bool DefaultContainerEnabled
	{
		get { return defaultContainerEnabled; }
	}

	public Directory.DirectoryObjectReference DefaultContainer
	{
		get { return defaultContainer; }
	}

	public bool DefaultContainerForceUseEnabled
	{
		get { return defaultContainerForceUseEnabled; }
	}

	public bool SelectOnlyOrganizationalUnitsEnabled
	{
		get { return selectOnlyOrganizationalUnitsEnabled; }
	}

	public bool LdapFilterEnabled
	{
		get { return ldapFilterEnabled; }
	}

	public string LdapFilter
	{
		get { return ldapFilter; }
	}

	public bool AutoStartSearchEnabled
	{
		get { return autoStartSearchEnabled; }
	}

	public ColumnSettingsCustomization ColumnsCustomization
	{
		get { return columnsCustomization; }
	}
}
}
