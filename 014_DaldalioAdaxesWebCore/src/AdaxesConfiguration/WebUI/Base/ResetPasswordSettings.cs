/*
 * Immutable configuration for a reset-password Web UI form. It holds a default template, a
 * read-only password switch, the visibility of the generate, spell-out and password-policy links,
 * unlock-account and SMS-verification switches, an operations mode, an account-options switch, and
 * nested must-change-password and all-password option objects. Everything is supplied to the
 * constructor and only read back.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
	using System;
	using Interop.Adsi.Management.WebUI.Base;


	public class ResetPasswordSettings
{
	readonly string defaultTemplate;
	readonly bool isPasswordReadOnly;
	readonly bool isGenerateLinkVisible;
	readonly bool isSpelloutLinkVisible;
	readonly bool isViewPasswordPolicyLinkVisible;
	readonly bool isUnlockAccountEnabled;
	readonly bool isSendSmsVerificationEnabled;
	readonly ADM_WEBUI_RESET_PASSWORD_OPS_MODE_ENUM mode;
	readonly bool isModifyAccountOptionsEnabled;
	readonly MustChangePasswordOptions mustChangePasswordOptions;
	readonly AllPasswordOptions allPasswordOptions;

	/// <summary>
	/// Parameter order differs from field order: isPasswordReadOnly comes second and mode eighth.
	/// Seven of the parameters are bools, so call sites must match this signature exactly, since a
	/// swapped pair of flags compiles without error.
	/// </summary>
	public ResetPasswordSettings(string defaultTemplate,
		bool isPasswordReadOnly,
		bool isGenerateLinkVisible, bool isSpelloutLinkVisible, bool isViewPasswordPolicyLinkVisible,
		bool isUnlockAccountEnabled, bool isSendSmsVerificationEnabled, ADM_WEBUI_RESET_PASSWORD_OPS_MODE_ENUM mode,
		bool isModifyAccountOptionsEnabled,
		MustChangePasswordOptions mustChangePasswordOptions,
		AllPasswordOptions allPasswordOptions)
	{
		// Both nested option objects are required, so their getters never return null.
		// defaultTemplate is not checked and can be null.
		if (mustChangePasswordOptions == null)
			throw new ArgumentNullException("mustChangePasswordOptions");
		if (allPasswordOptions == null)
			throw new ArgumentNullException("allPasswordOptions");

		this.defaultTemplate = defaultTemplate;
		this.isGenerateLinkVisible = isGenerateLinkVisible;
		this.isPasswordReadOnly = isPasswordReadOnly;
		this.isSendSmsVerificationEnabled = isSendSmsVerificationEnabled;
		this.isSpelloutLinkVisible = isSpelloutLinkVisible;
		this.isUnlockAccountEnabled = isUnlockAccountEnabled;
		this.isViewPasswordPolicyLinkVisible = isViewPasswordPolicyLinkVisible;
		// The mode is stored as given, without checking that it is a named member of
		// ADM_WEBUI_RESET_PASSWORD_OPS_MODE_ENUM.
		this.mode = mode;
		this.isModifyAccountOptionsEnabled = isModifyAccountOptionsEnabled;
		this.mustChangePasswordOptions = mustChangePasswordOptions;
		this.allPasswordOptions = allPasswordOptions;
	}

	public string DefaultTemplate
	{
		get { return defaultTemplate; }
	}

	public bool IsPasswordReadOnly
	{
		get { return isPasswordReadOnly; }
	}

	public bool IsGenerateLinkVisible
	{
		get { return isGenerateLinkVisible; }
	}

	public bool IsSpelloutLinkVisible
	{
		get { return isSpelloutLinkVisible; }
	}

	public bool IsViewPasswordPolicyLinkVisible
	{
		get { return isViewPasswordPolicyLinkVisible; }
	}

	public bool IsUnlockAccountEnabled
	{
		get { return isUnlockAccountEnabled; }
	}

	public bool IsSendSmsVerificationEnabled
	{
		get { return isSendSmsVerificationEnabled; }
	}

	public bool IsModifyAccountOptionsEnabled
	{
		get { return isModifyAccountOptionsEnabled; }
	}

	public ADM_WEBUI_RESET_PASSWORD_OPS_MODE_ENUM Mode
	{
		get { return mode; }
	}

	public MustChangePasswordOptions MustChangePasswordOptions
	{
		get { return mustChangePasswordOptions; }
	}

	public AllPasswordOptions AllPasswordOptions
	{
		get { return allPasswordOptions; }
	}
}
}
