using System;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// The password policy of a user (or of a user to be created at a path), as the RootDSE object
	/// returns it to clients: the domain or fine-grained policy that the directory connector
	/// computes, and the requirements text, which comes from the third-party password policy
	/// (Anixis PPE) when its support is enabled and it gives one.
	/// </summary>
	internal class AdmUserPasswordPolicyInfo : IAdmPasswordPolicyInfo3
	{
		private readonly IAdmObject user;
		private readonly AdsPath newUserPath;
		private readonly PasswordPolicyInfo policy;

		/// <summary>
		/// The policy of an existing user.
		/// </summary>
		public AdmUserPasswordPolicyInfo(IAdmObject user)
		{
			this.user = user ?? throw new ArgumentNullException(nameof(user));
			this.policy = PasswordPolicyHelper.GetPasswordPolicyInfo(user);
		}

		/// <summary>
		/// The policy of a user to be created at <paramref name="newUserPath"/>.
		/// </summary>
		public AdmUserPasswordPolicyInfo(AdsPath newUserPath)
		{
			this.newUserPath = newUserPath ?? throw new ArgumentNullException(nameof(newUserPath));
			this.policy = PasswordPolicyHelper.GetPasswordPolicyInfoForNewUser(newUserPath);
		}

		public string PolicyObjectAdsPath => policy?.AdsPath;

		public int MaxPasswordAgeSec => policy?.MaxPasswordAgeSec ?? 0;

		public int MinPasswordAgeSec => policy?.MinPasswordAgeSec ?? 0;

		public int MinPasswordLength => policy?.MinPasswordLength ?? 0;

		public bool PasswordComplexityEnabled => policy?.PasswordComplexityEnabled ?? false;

		public int PasswordHistoryLength => policy?.PasswordHistoryLength ?? 0;

		public int LockoutDurationSec => (int)(policy?.LockoutDuration?.TotalSeconds ?? 0);

		public int LockoutThreshold => policy?.LockoutThreshold ?? 0;

		public string GetPolicyRequirements(out bool thirdPartyPolicy)
		{
			return GetPolicyRequirements(false, out thirdPartyPolicy);
		}

		[Obsolete("Use the password requirements (PasswordRequirementDto) instead.")]
		public string GetPolicyRequirementsHtml(out bool thirdPartyPolicy)
		{
			return GetPolicyRequirements(true, out thirdPartyPolicy);
		}

		private string GetPolicyRequirements(bool htmlFormat, out bool thirdPartyPolicy)
		{
			string username = user == null ? null : AdsiHelper.GetAttributeValue<string>(user, "userPrincipalName", null);
			string thirdPartyMessage = AnixisPpeApi.GetInstance().GetPPEPolicyMessage(username);
			thirdPartyPolicy = !string.IsNullOrEmpty(thirdPartyMessage);
			if (thirdPartyPolicy)
			{
				return thirdPartyMessage;
			}

			return user != null
				? PasswordPolicyHelper.GetPasswordPolicyDescription(user, htmlFormat)
				: PasswordPolicyHelper.GetPasswordPolicyDescriptionForNewUser(newUserPath, htmlFormat);
		}
	}
}
