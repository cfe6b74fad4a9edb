/*
 * Immutable visibility, read-only and default settings for the must-change-password-at-next-logon
 * option, set once in the constructor.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
public class MustChangePasswordOptions
{
	readonly bool isVisible;
	readonly bool isReadOnly;
	readonly bool mustChangePasswordAtNextLogonDefaultValue;

	public MustChangePasswordOptions(bool isVisible, bool isReadOnly, bool mustChangePasswordAtNextLogonDefaultValue)
	{
		this.isVisible = isVisible;
		this.isReadOnly = isReadOnly;
		// Only the initial value is held here. The visible and read-only flags are independent of
		// it, so a hidden option can still carry a default of true.
		this.mustChangePasswordAtNextLogonDefaultValue = mustChangePasswordAtNextLogonDefaultValue;
	}

	public bool IsVisible
	{
		get { return isVisible; }
	}

	public bool IsReadOnly
	{
		get { return isReadOnly; }
	}

	public bool MustChangePasswordAtNextLogonDefaultValue
	{
		get { return mustChangePasswordAtNextLogonDefaultValue; }
	}
}
}
