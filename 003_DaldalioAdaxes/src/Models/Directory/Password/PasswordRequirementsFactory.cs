/*
 * Turns a password policy, and optionally a target directory object, into a list of requirement
 * DTOs. Reset and change both go through CreatePasswordRequirements. The change path adds
 * account-based and age and history requirements that reset leaves out. Name exclusion comes from
 * the object's account and display names, split into tokens of three or more characters.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Directory.Password
{
	public static class PasswordRequirementsFactory
	{
		/// <summary>
		/// Creates <see cref="PasswordRequirementDto"/>s for specified password policy and object for Reset Password command.
		/// </summary>
		/// <param name="policy">The password policy.</param>
		/// <param name="admObj">The adsi object.</param>
		/// <returns>Array of password requirements.</returns>
		public static PasswordRequirementDto[] CreateForResetPassword(IAdmPasswordPolicyInfo policy, IAdmTop admObj)
		{
			ExceptionHelper.ThrowIfNull(policy, nameof(policy));
			// The reset path accepts a null object; the requirement builder then skips the
			// name-based rule.
			return CreatePasswordRequirements(policy, admObj, true);
		}

		/// <summary>
		/// Creates <see cref="PasswordRequirementDto"/>s for specified password policy and object for Change Password command.
		/// </summary>
		/// <param name="policy">The password policy.</param>
		/// <param name="admObj">The adsi object.</param>
		/// <returns>Array of password requirements.</returns>
		public static PasswordRequirementDto[] CreateForChangePassword(IAdmPasswordPolicyInfo policy, IAdmTop admObj)
		{
			ExceptionHelper.ThrowIfNull(policy, nameof(policy));
			ExceptionHelper.ThrowIfNull(admObj, nameof(admObj));
			return CreatePasswordRequirements(policy, admObj, false);
		}

		private static PasswordRequirementDto[] CreatePasswordRequirements(
			IAdmPasswordPolicyInfo policy, IAdmTop admObj, bool forResetPassword)
		{
			List<PasswordRequirementDto> reqs = new List<PasswordRequirementDto>();

			// A zero minimum adds no length rule here, though the change path may add a length of
			// 1 further down.
			if (policy.MinPasswordLength != 0)
			{
				reqs.Add(new PasswordLengthRequirementDto
				{
					MinLength = policy.MinPasswordLength
				});
			}

			// Without an object there are no names to exclude, so only the character-group rule
			// is added.
			if(policy.PasswordComplexityEnabled)
			{
				MustNotContainUsernameRequirementDto excludeNameReq = admObj != null ? CreateUsernameNotIncludeRequirement(
					admObj) : null;
				if (excludeNameReq != null)
				{
					reqs.Add(excludeNameReq);
				}
				// With complexity on, three of the four character groups are required.
				reqs.Add(new CharGroupsRequirementDto
				{
					MinGroupCount = 3,
					CharGroups = new[]
					{
						PasswordCharGroup.UppercaseLetters,
						PasswordCharGroup.LowercaseLetters,
						PasswordCharGroup.Digits,
						PasswordCharGroup.SpecialChars,
					}
				});
			}

			if (!forResetPassword)
			{
				if (admObj != null)
				{
					// The bit is tested on userAccountControl, and a missing value counts as 0.
					// Example: 0x0220 has bit 0x0020 set, so nothing is added; 0x0200 has it
					// clear, so PasswordRequired is added.
					const int UF_PASSWD_NOTREQD = 0x0020;
					bool canNotChangePwd =
						(((int?)admObj.GetPropertyValue("userAccountControl") ?? 0) & UF_PASSWD_NOTREQD) !=
						0;
					if (!canNotChangePwd)
					{
						reqs.Add(new PlainPasswordRequirementDto(PasswordRequirementType.PasswordRequired));
						// Gives a required password an explicit minimum length of 1 when the
						// policy sets none, so the list never has a required password of length
						// zero.
						if (policy.MinPasswordLength == 0)
						{
							reqs.Add(new PasswordLengthRequirementDto
							{
								MinLength = 1
							});
						}
					}
				}

				// Zero seconds, or a conversion that overflows, leaves the span at zero, and then
				// no age rule is added.
				TimeSpan minChangeTimeSpan = TimeSpan.Zero;
				if (policy.MinPasswordAgeSec != 0)
				{
					minChangeTimeSpan = CreateFromSecondsSafe(policy.MinPasswordAgeSec);
				}
				if (minChangeTimeSpan != TimeSpan.Zero)
				{
					// Whole days are truncated. For example, 129600 seconds is 1.5 days and
					// becomes 1, and 3600 seconds gives a rule with MinAgeDays 0.
					PasswordAgeRequirementDto minAgeReq = new PasswordAgeRequirementDto
					{
						MinAgeDays = (int)minChangeTimeSpan.TotalDays,
					};
					reqs.Add(minAgeReq);
				}
				
				if (policy.PasswordHistoryLength != 0)
				{
					PasswordHistoryRequirementDto histReq = new PasswordHistoryRequirementDto
					{
						HistoryLength = policy.PasswordHistoryLength,
					};
					reqs.Add(histReq);
				}
			}

			return reqs.ToArray();
		}

		private static MustNotContainUsernameRequirementDto CreateUsernameNotIncludeRequirement(IAdmTop admObj)
		{
			// The case-insensitive set removes duplicates between the account name and the
			// display-name parts. Entries are also stored lower-cased.
			HashSet<string> usernames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			string accName = (string)admObj.GetPropertyValue("sAMAccountName");
			if (accName != null && accName.Length >= 3)
			{
				usernames.Add(accName.ToLowerInvariant());
			}

			string dispName = (string)admObj.GetPropertyValue("displayName");
			if (dispName != null)
			{
				// Example: "Ann Lee-Smith" splits into "Ann", "Lee" and "Smith" and adds "ann",
				// "lee" and "smith". Empty parts from adjacent separators are dropped by the
				// length check.
				foreach (string part in dispName.Split(new[] { ',', '.', ' ', '-', '_', '#', '\t' }))
				{
					if (part.Length >= 3)
					{
						usernames.Add(part.ToLowerInvariant());
					}
				}
			}

			// Returns null instead of an empty rule, so the caller adds nothing.
			if (usernames.Count == 0)
			{
				return null;
			}

			return new MustNotContainUsernameRequirementDto
			{
				MustNotContain = usernames.ToArray(),
			};
		}

		/// <summary>
		/// Returns zero instead of throwing when the conversion overflows, and the caller treats
		/// zero as no requirement.
		/// </summary>
		private static TimeSpan CreateFromSecondsSafe(int valueSec)
		{
			try
			{
				return TimeSpan.FromSeconds(valueSec);
			}
			catch (OverflowException)
			{
				// invalid AD settings - ignore
				return TimeSpan.Zero;
			}
		}
	}
}
