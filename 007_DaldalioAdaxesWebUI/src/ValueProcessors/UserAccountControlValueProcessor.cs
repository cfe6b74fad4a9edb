/*
 * Describes the account-control flag property. It registers a resource key for each known flag
 * bit, and for search it trims that list to the object types being searched. InitFlagDescriptions
 * fills the map, and FlagFilter hands FilterUserAccountControlFlags to the base class as the
 * filter applied with a search context.
 */
using System;
using System.Collections.Generic;


namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	public class UserAccountControlValueProcessor : FlagPropertyValueProcessor
	{
		public UserAccountControlValueProcessor(string searchEditorCssClass, 
			string searchEditorDialogTitleKey, string searchEditorDialogDescriptionKey )
			: base(searchEditorCssClass, searchEditorDialogTitleKey, searchEditorDialogDescriptionKey)
		{ }

		protected override string ClientScriptTypeName
		{
			get { return "Daldalio.Adaxes.UserAccountControlValueProcessor"; }
		}

        protected override FlagDescriptionsFilter FlagFilter
		{
			get { return FilterUserAccountControlFlags; }
		}

		/// <summary>
		/// Each bit maps to a resource key of the form "class,name". Add throws if a key is already
		/// present, so the dictionary must arrive without these bits.
		/// </summary>
		protected override void InitFlagDescriptions(IDictionary<int, string> value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			value.Add(0x80, "AccountOptionsStrings,StorePasswordReversible");
			value.Add(0x2, "AccountOptionsStrings,AccountDisabled");
			value.Add(0x40000, "AccountOptionsStrings,SmartCardRequiredForLogon");
			value.Add(0x100000, "AccountOptionsStrings,AccountSensitive");
			value.Add(0x200000, "AccountOptionsStrings,UseDESForAccount");
			value.Add(0x020, "AccountOptionsStrings,NoPasswordRequired");
			value.Add(0x200, "AccountOptionsStrings,NormalAccount");
			value.Add(0x1000, "AccountOptionsStrings,WorkstationTrustAccount");
			value.Add(0x2000, "AccountOptionsStrings,ServerTrustAccount");
			value.Add(0x10000, "AccountOptionsStrings,PasswordNeverExpired");
			value.Add(0x20000, "AccountOptionsStrings,MnsLogonAccount");
			value.Add(0x80000, "AccountOptionsStrings,AccountTrustedForDelegation");
			value.Add(0x400000, "AccountOptionsStrings,NotRequireKerboresPreauth");
			value.Add(0x1000000, "AccountOptionsStrings,AccountTrustedAuthDelegation");
		}

		/// <summary>
		/// Removes entries from original in place. Example: ObjectTypes holding only "computer"
		/// sets isComputer alone, so the three user-only bits are removed and both trust bits stay.
		/// Holding both user and computer removes nothing.
		/// </summary>
		private static void FilterUserAccountControlFlags(IDictionary<int, string> original, ValueSearchContext context)
		{
			// 'normal account' and smart card flags are not defined for Computer
			// 'server/workstation trust' flags are not defined for User

			bool isUser = false;
			bool isComputer = false;

			foreach (string objectClass in context.ObjectTypes)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals("user", objectClass) 
						|| StringComparer.OrdinalIgnoreCase.Equals("inetOrgPerson", objectClass))
				{
					isUser = true;
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals("computer", objectClass))
				{
					isComputer = true;
				}
			}

			// If no user, inetOrgPerson or computer type is searched, for example only groups, the
			// list is left whole.
			if (!isUser && !isComputer)
			{
				return;
			}

			if (!isUser)
			{
				original.Remove(0x40000); // smart card required for logon
				original.Remove(0x100000); // account sensitive for delegation
				original.Remove(0x200); // normal account
			}

			if (!isComputer)
			{
				original.Remove(0x2000); // server trust account
				original.Remove(0x1000); // workstation trust account
			}
		}
	}
}
