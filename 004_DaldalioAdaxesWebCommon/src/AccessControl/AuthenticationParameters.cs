/*
 * Pairs a required user name with an optional password and compares pairs by ordinal,
 * case-sensitive value.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.AccessControl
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

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			var other = obj as AuthenticationParameters;
			if (other == null)
			{
				return false;
			}

			return StringComparer.Ordinal.Equals(username, other.username)
				&& StringComparer.Ordinal.Equals(password, other.password);
		}

		public override int GetHashCode()
		{
			// A null password hashes as 0, so the result is then the username hash alone; equal
			// pairs always give equal hashes because both methods use ordinal comparison.
			int passwordHash = password != null ? StringComparer.Ordinal.GetHashCode(password) : 0;
			return (passwordHash * 397) ^ StringComparer.Ordinal.GetHashCode(username);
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
