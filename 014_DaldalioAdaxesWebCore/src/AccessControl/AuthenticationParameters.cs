/*
 * Pairs a user name with a password and compares them by value. The user name is required; the
 * password may be null. Equals and GetHashCode both use case-sensitive ordinal comparison, so
 * equal objects produce equal hashes and can serve as dictionary keys.
 */
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public class AuthenticationParameters
	{
		private readonly string username;
		private readonly string password;

		public AuthenticationParameters(string username, string password)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(username, "username");
			this.username = username;
			this.password = password;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (this == obj)
			{
				return true;
			}
			AuthenticationParameters authenticationParameters = obj as AuthenticationParameters;
			return !(authenticationParameters == null) && StringComparer.Ordinal.Equals(username, authenticationParameters.username) && StringComparer.Ordinal.Equals(password, authenticationParameters.password);
		}

		public override int GetHashCode()
		{
			// A null password contributes 0. Otherwise the password's hash is multiplied by 397
			// and XORed with the user name's hash.
			return (((password != null) ? StringComparer.Ordinal.GetHashCode(password) : 0) * 397) ^ StringComparer.Ordinal.GetHashCode(username);
		}

		public string Username
		{
			get
			{
				return username;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
		}
	}
}
