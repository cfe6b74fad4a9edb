using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Manages 'User must change password at next logon' and 
	/// 'User cannot change password'
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/PasswordCheckBoxesManager.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.PasswordCheckBoxesManager")]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class PasswordCheckBoxesManager : ScriptComponentBase
	{
		/// <summary>
		/// Get or set must change password check box ID
		/// </summary>
		[RequiredProperty]
		[ElementReference]
		[ClientPropertyName("mustChangePasswordCheckBox")]
		[ClientProperty]
		[IDReferenceProperty]
		[System.ComponentModel.DefaultValue("")]
		public string MustChangePasswordCheckBoxID
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("MustChangePasswordCheckBoxID", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("MustChangePasswordCheckBoxID", value);
			}
		}

		/// <summary>
		/// Get or set cannot change password check box ID
		/// </summary>
		[RequiredProperty]
		[ElementReference]
		[ClientPropertyName("canNotChangePasswordCheckBox")]
		[ClientProperty]
		[IDReferenceProperty]
		[System.ComponentModel.DefaultValue("")]
		public string CanNotChangePasswordCheckBoxID
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("CanNotChangePasswordCheckBoxID", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("CanNotChangePasswordCheckBoxID", value);
			}
		}

		/// <summary>
		/// Get or set password never expire check box ID
		/// </summary>
		[RequiredProperty]
		[ElementReference]
		[ClientPropertyName("passwordNeverExpireCheckBox")]
		[ClientProperty]
		[IDReferenceProperty]
		[System.ComponentModel.DefaultValue("")]
		public string PasswordNeverExpireCheckBoxID
		{
			get
			{
				// An unset ID reads back as an empty string, never null.
				return ViewStateAccessor.GetValue<string>("PasswordNeverExpireCheckBoxID", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("PasswordNeverExpireCheckBoxID", value);
			}
		}
	}
}
