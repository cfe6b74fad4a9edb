/*
 * Password helpers that return policy info and generated passwords, for an existing user passed as
 * IADs or a new user given by ADs path. GeneratePasswordEx instead works only from explicit
 * minimum and maximum lengths and separate strings of upper, lower, special, digit and other
 * characters. CreatePasswordSpellOutMap returns an IAdmSpellOutMap.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComVisible(true)]  
	[Guid("E6DCD22B-D7BF-4ABD-9D80-A7A4FA7B88B4")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmPasswordOps
	{
		IAdmPasswordPolicyInfo GetPasswordPolicyInfoForUser(IADs userArg);

		IAdmPasswordPolicyInfo GetPasswordPolicyInfoForNewUser(string userAdsPathArg, string usernameArg);

		string GeneratePassword(IADs userArg);

		string GeneratePasswordForNewUser(string userAdsPathArg);

        string GeneratePasswordEx(
            int minLengthArg,
            int maxLengthArg,
            string upperLettersArg,
            string lowerLettersArg,
            string specialCharsArg,
            string digitsArg,
            string otherCharsArg);

		IAdmSpellOutMap CreatePasswordSpellOutMap();

        void PingIAdmPasswordOps();
	}
}
