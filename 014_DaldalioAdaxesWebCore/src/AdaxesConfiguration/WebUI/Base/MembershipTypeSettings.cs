/*
 * Immutable visible, read-only and default-value settings for a group membership type field, with
 * the default taken from ADM_GROUPMEMBERSHIPTYPE_ENUM.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
	using Interop.Adsi.PersistentObjects;


public class MembershipTypeSettings
{
	readonly bool isVisible;
	readonly bool isReadOnly;
	readonly ADM_GROUPMEMBERSHIPTYPE_ENUM defaultValue;

	public MembershipTypeSettings(bool isVisible,  bool isReadOnly, ADM_GROUPMEMBERSHIPTYPE_ENUM defaultValue)
	{
		this.isVisible = isVisible;
		this.isReadOnly = isReadOnly;
		// The default is stored without validation against the enum's named values.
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

	public ADM_GROUPMEMBERSHIPTYPE_ENUM DefaultValue
	{
		get { return defaultValue; }
	}
}
}
