/*
 * Azure AD group settings: an enabled flag and a group type, plus six optional flags, each of
 * which can also be left null.
 */
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class AzureGroupSettingsDto
	{
		public bool Enabled
		{
			get;
			set;
		}

		public AzureADGroupType GroupType
		{
			get;
			set;
		}

		public bool? AllowToEmailThisGroup
		{
			get;
			set;
		}

		public bool? SendCopiesOfChatsAndEvents
		{
			get;
			set;
		}

		public bool? HideGlobalAddressList
		{
			get;
			set;
		}

		public bool? Email
		{
			get;
			set;
		}

		public bool? Privacy
		{
			get;
			set;
		}

		public bool? IsAssignableToRole
		{
			get;
			set;
		}
	}
}
