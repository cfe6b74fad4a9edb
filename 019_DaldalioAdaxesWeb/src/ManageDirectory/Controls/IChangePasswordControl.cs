using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents control for changing password.
	/// </summary>
	public interface IChangePasswordControl : IControl
	{
		/// <summary>
		/// Gets old password.
		/// </summary>
		string OldPassword { get; }
		/// <summary>
		/// Gets new password.
		/// </summary>
		string NewPassword { get; }
		/// <summary>
		/// Gets or sets target object's DN.
		/// </summary>
		string TargetObjectPath { get; set; }
	}
}
