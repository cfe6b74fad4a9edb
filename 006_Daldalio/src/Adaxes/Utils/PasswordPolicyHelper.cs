using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
	/// A collection of helper methods for working with "password must meet complexity requirements" policy.
    /// </summary>
	internal static class PasswordPolicyHelper
	{
        /// <summary>
        /// Builds a human-readable description for password policy of given directory object
        /// </summary>
        /// <param name="user">-</param>
        /// <param name="htmlFormat"><c>true</c> for HTML format, <c>false</c> for plain text format.</param>
        /// <returns>-</returns>
        /// <exception cref="AttributeNotFoundException">If a policy for a user could not be determined for some reason.</exception>
        public static string GetPasswordPolicyDescription(IAdmObject user, bool htmlFormat)
        {
            // The policy lookup works on the pipelined form of the object.
            user = user.GetPipelined(false);
            var options = BuildPasswordRequrementsMessageOptions.None;
            if (htmlFormat)
            {
                options |= BuildPasswordRequrementsMessageOptions.HtmlFormat;
            }
            return GetPasswordRequirementsMessage(user, options);
        }

        /// <summary>
        /// Gets a human-readable description for password policy for the new user.
        /// </summary>
        /// <param name="newUserAdsPath">-</param>
        /// <param name="htmlFormat"><c>true</c> for HTML format, <c>false</c> for plain text format.</param>
        /// <returns>-</returns>
        /// <exception cref="AttributeNotFoundException">If a policy for a user could not be determined for some reason.</exception>
        public static string GetPasswordPolicyDescriptionForNewUser(AdsPath newUserAdsPath, bool htmlFormat)
        {
            // Path-based lookup, because a user that is still being created has no object to
            // query.
            var passwordPolicy = GetPasswordPolicyInfoForNewUser(newUserAdsPath);
            if (passwordPolicy == null)
            {
                // An unknown policy gives an empty description instead of an exception.
                return string.Empty;
            }

            var options = BuildPasswordRequrementsMessageOptions.None;
            if (htmlFormat)
            {
                options |= BuildPasswordRequrementsMessageOptions.HtmlFormat;
            }
            return passwordPolicy.BuildPasswordRequrementsMessage(options);
        }

        /// <summary>
        /// Builds a message for password policy.
        /// </summary>
        /// <param name="user">-</param>
        /// <exception cref="ArgumentNullException"><paramref name="user"/> is <c>null</c>.</exception>
        public static string GetPasswordRejectionMessage(IAdmObject user)
        {
            user = user.GetPipelined(false);
            return GetPasswordRequirementsMessage(user, BuildPasswordRequrementsMessageOptions.PasswordRejectionMessage);
        }

		/// <summary>
		/// Computes password policy for given user.
		/// </summary>
		/// <param name="user">-</param>
		public static PasswordPolicyInfo GetPasswordPolicyInfo(IAdmObject user)
        {
            // Intentionally not catching COMException and converting to AdmException
            var connector = DirectoryConnectorProvider.Instance.GetForObject(user);
            // With false, the connector resolves the policy from the domain root of the user's
            // path rather than from the path itself.
            return connector.UserOperations.PasswordOperations.GetPasswordPolicy(
				user.ObjectInfo.Path,
				false, // usePathAsIs: use domain root
				DirectoryConnectorOperationContext.CreateFromAdmObject(user));
        }

        /// <summary>
        /// Computes password policy for a new user.
        /// </summary>
        /// <param name="newUserAdsPath">-</param>
        public static PasswordPolicyInfo GetPasswordPolicyInfoForNewUser(AdsPath newUserAdsPath)
        {
            var connector = DirectoryConnectorProvider.Instance.GetForPath(newUserAdsPath);
            // With true, the OU path is used as is, since there is no user object to start from.
            return connector.UserOperations.PasswordOperations.GetPasswordPolicy(
                newUserAdsPath,
                true, // usePathAsIs: this is a path of an OU
                new DirectoryConnectorOperationContext());
        }

        /// <summary>
        /// Shared by the description and rejection message, which differ only in the options passed
        /// in.
        /// </summary>
        private static string GetPasswordRequirementsMessage(IAdmObject user, BuildPasswordRequrementsMessageOptions options)
        {
            var passwordPolicy = GetPasswordPolicyInfo(user);
            if (passwordPolicy == null)
            {
                return string.Empty;
            }

            return passwordPolicy.BuildPasswordRequrementsMessage(options);
        }
	}
}
