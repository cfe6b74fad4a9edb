using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	/// <summary>
	/// What a credential check needs: the username and password, the username settings and the
	/// security question answer. The service writes the normalized username back after a
	/// successful check.
	/// </summary>
	public class VerificationCredentialParameters
	{
		public VerificationCredentialParameters(AuthenticationParameters authenticationParameters,
			UsernameParameters usernameParameters, SecurityQuestionParameters securityQuestionParameters)
		{
			AuthenticationParameters = authenticationParameters;
			UsernameParameters = usernameParameters;
			SecurityQuestionParameters = securityQuestionParameters;
		}

		public AuthenticationParameters AuthenticationParameters { get; }

		public UsernameParameters UsernameParameters { get; }

		public SecurityQuestionParameters SecurityQuestionParameters { get; }

		public string NormalizedUsername { get; set; }
	}
}
