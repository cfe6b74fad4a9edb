using System;
using System.Linq;
using System.Security.Principal;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Account-control flag sets offered per object class. The user and computer lists are shared
	/// read-only instances, so callers cannot change them.
	/// </summary>
	public static class AccountControlPropertySets
	{
		private static readonly ReadOnlyCollection<ADS_USER_FLAG_ENUM> forUser = new ReadOnlyCollection<ADS_USER_FLAG_ENUM>(
			new[]
			{
				ADS_USER_FLAG_ENUM.DenyAccess, ADS_USER_FLAG_ENUM.PasswordCantChange,
				ADS_USER_FLAG_ENUM.DontExpirePassword, ADS_USER_FLAG_ENUM.EncryptedTextPasswordAllowed,
				ADS_USER_FLAG_ENUM.Disabled, ADS_USER_FLAG_ENUM.SmartCardRequired,
				ADS_USER_FLAG_ENUM.TrustedForDelegation, ADS_USER_FLAG_ENUM.NotDelegated,
				ADS_USER_FLAG_ENUM.UseDesKeyOnly, ADS_USER_FLAG_ENUM.DoesNotRequirePreAuth
			});

		private static readonly ReadOnlyCollection<ADS_USER_FLAG_ENUM> forComputer = new ReadOnlyCollection<ADS_USER_FLAG_ENUM>(
			new[]
			{
				ADS_USER_FLAG_ENUM.Disabled, ADS_USER_FLAG_ENUM.WorkstationTroustAccount,
				ADS_USER_FLAG_ENUM.ServerTroustAccount, ADS_USER_FLAG_ENUM.MnsLogonAccount, 
				ADS_USER_FLAG_ENUM.TrustedForDelegation, ADS_USER_FLAG_ENUM.PartialSecretsAccount
			});

		public static ReadOnlyCollection<ADS_USER_FLAG_ENUM> ForUser
		{
			get { return forUser; }
		}

		public static ReadOnlyCollection<ADS_USER_FLAG_ENUM> ForComputer
		{
			get { return forComputer; }
		}

		/// <summary>
		/// Builds a new collection on every call. Union keeps the user flags first, then adds
		/// computer flags not already listed, so Disabled and TrustedForDelegation appear once: 10
		/// + 6 - 2 = 14 entries.
		/// </summary>
		public static ReadOnlyCollection<ADS_USER_FLAG_ENUM> ForOther
		{
			get 
			{
				return new ReadOnlyCollection<ADS_USER_FLAG_ENUM>(
					forUser.Union(forComputer).ToList());
			}
		}

		/// <summary>
		/// Compares the class name ordinally, ignoring case, so "User" matches. Null or any other
		/// class falls through to the combined set.
		/// </summary>
		public static ReadOnlyCollection<ADS_USER_FLAG_ENUM> For(string objectClass)
		{
			if ("user".Equals(objectClass, StringComparison.OrdinalIgnoreCase))
				return forUser;

			if ("computer".Equals(objectClass, StringComparison.OrdinalIgnoreCase))
				return forComputer;

			return ForOther;
		}
	}
}
