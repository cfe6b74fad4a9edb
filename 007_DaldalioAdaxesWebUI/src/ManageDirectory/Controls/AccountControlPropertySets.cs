/*
 * Maps a directory object class to the account control flags that apply to it: a fixed read-only
 * list for users, another for computers, and their union for every other class. Callers can go
 * through For, which picks the list by a case-insensitive class name.
 */
using System;
using System.Linq;
using System.Security.Principal;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	public static class AccountControlPropertySets
	{
		private static readonly ReadOnlyCollection<ADS_USER_FLAG_ENUM> forUser = new ReadOnlyCollection<ADS_USER_FLAG_ENUM>(
			new[]
			{
				ADS_USER_FLAG_ENUM.ADAXES_UF_MUST_CHANGE_PASSWD_AT_LOGON, ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE,
				ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD, ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED,
				ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE, ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED,
				ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION, ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED,
				ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY, ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH
			});

		private static readonly ReadOnlyCollection<ADS_USER_FLAG_ENUM> forComputer = new ReadOnlyCollection<ADS_USER_FLAG_ENUM>(
			new[]
			{
				ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE, ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT,
				ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT, ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT, 
				ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION, ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT
			});

		public static ReadOnlyCollection<ADS_USER_FLAG_ENUM> ForUser
		{
			get { return forUser; }
		}

		public static ReadOnlyCollection<ADS_USER_FLAG_ENUM> ForComputer
		{
			get { return forComputer; }
		}

		public static ReadOnlyCollection<ADS_USER_FLAG_ENUM> ForOther
		{
			get 
			{
				// Union drops duplicates and keeps first-seen order. It yields the 10 user flags,
				// then the 4 computer flags not already present, because ACCOUNTDISABLE and
				// TRUSTED_FOR_DELEGATION are shared, giving 14 in all. A new collection is built
				// on every read.
				return new ReadOnlyCollection<ADS_USER_FLAG_ENUM>(
					forUser.Union(forComputer).ToList());
			}
		}

		public static ReadOnlyCollection<ADS_USER_FLAG_ENUM> For(string objectClass)
		{
			// A null or unrecognised class, such as group, fails both comparisons and gets
			// ForOther.
			if ("user".Equals(objectClass, StringComparison.OrdinalIgnoreCase))
				return forUser;

			if ("computer".Equals(objectClass, StringComparison.OrdinalIgnoreCase))
				return forComputer;

			return ForOther;
		}
	}
}
