/*
 * Read-only snapshot of a password and lockout policy: password ages, minimum length, complexity,
 * history length, lockout duration and threshold. The constructor stores each value as given and
 * nothing is computed or checked.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class PasswordPolicyInfo
	{
		private TimeSpan maxPasswordAge;
		private TimeSpan minPasswordAge;
		/// <summary>
		/// No range is enforced, so zero or negative values pass through unchanged.
		/// </summary>
		private int minPasswordLength;
		private bool passwordComplexityEnabled;
		private int passwordHistoryLength;
		/// <summary>
		/// Nullable, unlike the other durations, so a missing lockout duration can be told apart
		/// from a zero one.
		/// </summary>
		private TimeSpan? lockoutDuration;
		private int lockoutThreshold;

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
			get { return this.maxPasswordAge; }
		}

		public TimeSpan MinPasswordAge
		{
			get { return this.minPasswordAge; }
		}

		public int MinPasswordLength
		{
			get { return this.minPasswordLength; }
		}

		public bool PasswordComplexityEnabled
		{
			get { return this.passwordComplexityEnabled; }
		}

		public int PasswordHistoryLength
		{
			get { return this.passwordHistoryLength; }
		}

		public TimeSpan? LockoutDuration
		{
			get { return this.lockoutDuration; }
		}

		public int LockoutThreshold
		{
			get { return this.lockoutThreshold; }
		}
	}
}
