using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Properties of this interface provide information about password policies defined in Active Directory domain.
	/// The information reflects policies in the Password Policy Details form in Active Directory Users and Computers snap-in. 
	/// </summary>
	[GuidAttribute("341D1FC0-D3C3-4D3E-8560-D404B0CD6816")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmPasswordPolicyInfo
	{
		/// <summary>
		/// Determines the policy object where the settings are defined. If the attribute value is empty, 
		/// these policies are set in the Default Domain Policy.
		/// </summary>
		string PolicyObjectAdsPath { get; }

		/// <summary>
		/// Determines the value of the Maximum password age options.
		/// </summary>
		int MaxPasswordAgeSec { get; }
		
		/// <summary>
		/// Determines the value of the Minimum password age options.
		/// </summary>
		int MinPasswordAgeSec { get; }

		/// <summary>
		/// Determines the value of the Minimum password length options.
		/// </summary>
		int MinPasswordLength { get; }
		
		/// <summary>
		/// Determines whether the Password must meet complexity requirement option is enabled or not.
		/// </summary>
		bool PasswordComplexityEnabled { get; }
	
		/// <summary>
		/// Determines the value of the Enforce password history option.
		/// </summary>
		int PasswordHistoryLength { get; }

		/// <summary>
		/// Gets description of the password policy requirements.
		/// </summary>
		/// <param name="thirdPartyPolicy">Out parameter that indicates whether third-party password policy is used.</param>
		/// <returns>Policy requirements description.</returns>
		string GetPolicyRequirements(out bool thirdPartyPolicy);
	}
}
