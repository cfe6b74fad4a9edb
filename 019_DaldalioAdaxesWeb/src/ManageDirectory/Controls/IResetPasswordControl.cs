using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.ResetPassword;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents control for resetting password.
	/// </summary>
	public interface IResetPasswordControl : IWebControl
	{
		/// <summary>
		/// Gets or sets reset password configuration parameters.
		/// </summary>
		ResetPasswordParametersElement ConfigurationParameters { get; set; }
		/// <summary>
		/// Gets or sets control mode.
		/// </summary>
		ResetPasswordControlMode Mode { get; set; }
		/// <summary>
		/// Gets or sets password.
		/// </summary>
		string Password { get; set; }
		/// <summary>
		/// Gets or sets default password.
		/// </summary>
		string PasswordDefaultValue { get; set; }
		/// <summary>
		/// Gets or sets password template.
		/// </summary>
		string PasswordTemplate { get; set; }
		/// <summary>
		/// Gets or sets default password template.
		/// </summary>
		string PasswordTemplateDefaultValue { get; set; }
		/// <summary>
		/// Gets or sets password input type.
		/// </summary>
		ResetPasswordInputType PasswordInputType { get; set; }
		/// <summary>
		/// Gets or sets default password input type.
		/// </summary>
		ResetPasswordInputType? PasswordInputTypeDefaultValue { get; set; }
		/// <summary>
		/// Gets or sets default value of option 'Password cannot be changed'.
		/// </summary>
		bool? PasswordCantBeChangedDefaultValue { get; set; }
		/// <summary>
		/// Gets or sets default value of option 'Password must be changed at next logon'.
		/// </summary>
		bool? PasswordMustBeChangedDefaultValue { get; set; }
		/// <summary>
		/// Gets or sets default value of option 'Password never expires'.
		/// </summary>
		bool? PasswordNeverExpiresDefaultValue { get; set; }
		/// <summary>
		/// Gets or sets target object.
		/// </summary>
		Common.BoundDirectoryObjectInfo TargetObject { get; set; }
		/// <summary>
		/// Gets what properties are required for control to work with target objects.
		/// </summary>
		IList<string> RequiredProperties { get; }
		/// <summary>
		/// Builds new password options.
		/// </summary>
		ResetPasswordOptions BuildResetPasswordOptions();
		/// <summary>
		/// Resets password to defaults.
		/// </summary>
		void ResetToDefaults();
	}
}
