/*
 * Immutable holder for one password and lockout policy. The constructor copies seven values into
 * read-only fields, and each property returns one of them unchanged. Nothing checks ranges or
 * signs, so zero or negative values pass through as given.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory
{
	public class PasswordPolicyInfo
	{
		private readonly TimeSpan maxPasswordAge;
		private readonly TimeSpan minPasswordAge;
		private readonly int minPasswordLength;
		private readonly bool passwordComplexityEnabled;
		private readonly int passwordHistoryLength;
		/// <summary>
		/// Nullable, unlike the other durations. Null is stored and returned as given, so callers
		/// must handle a policy whose lockout duration has no value.
		/// </summary>
		private readonly TimeSpan? lockoutDuration;
		private readonly int lockoutThreshold;

		public PasswordPolicyInfo(
			TimeSpan maxPasswordAge,
			TimeSpan minPasswordAge,
			int minPasswordLength,
			bool passwordComplexityEnabled,
			int passwordHistoryLength,
			TimeSpan? lockoutDuration,
			int lockoutThreshold)
		{
			this.maxPasswordAge = maxPasswordAge;
			this.minPasswordAge = minPasswordAge;
			this.minPasswordLength = minPasswordLength;
			this.passwordComplexityEnabled = passwordComplexityEnabled;
			this.passwordHistoryLength = passwordHistoryLength;
			this.lockoutDuration = lockoutDuration;
			this.lockoutThreshold = lockoutThreshold;
		}

		public TimeSpan MaxPasswordAge
		{
			get { return maxPasswordAge; }
		}

		public TimeSpan MinPasswordAge
		{
			get { return minPasswordAge; }
		}

		public int MinPasswordLength
		{
			get { return minPasswordLength; }
		}

		public bool PasswordComplexityEnabled
		{
			get { return passwordComplexityEnabled; }
		}

		public int PasswordHistoryLength
		{
			get { return passwordHistoryLength; }
		}

		public TimeSpan? LockoutDuration
		{
			get { return lockoutDuration; }
		}

		public int LockoutThreshold
		{
			get { return lockoutThreshold; }
		}
	}
}
