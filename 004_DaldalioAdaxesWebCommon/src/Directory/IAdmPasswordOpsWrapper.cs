/*
 * Declares password policy text, policy info and password generation, each either for an existing
 * user wrapper or for a new user given by DN key, plus a map from each character to a spelled-out
 * string.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdmPasswordOpsWrapper
    {
        string GetPasswordPolicyRequirementsForUser(IAdmTopWrapper user);
        string GetPasswordPolicyRequirementsForNewUser(DNDirectoryObjectKey newUserKey);
        PasswordPolicyInfo GetPasswordPolicyInfoForNewUser(DNDirectoryObjectKey newUserKey);
        string GeneratePassword(IAdmTopWrapper user);
        string GeneratePasswordForNewUser(DNDirectoryObjectKey newUserKey);
        IDictionary<char, string> GetSpellOutMap();
    }
}
