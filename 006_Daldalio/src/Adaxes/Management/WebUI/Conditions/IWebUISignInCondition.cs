using Daldalio.Adaxes.AccessControl;

namespace Daldalio.Adaxes.Management.WebUI.Conditions
{
	/// <summary>
	/// A sign-in condition of the web UI configuration as the service evaluates it: by its id, for
	/// the access token of the signing-in user.
	/// </summary>
	internal interface IWebUISignInCondition
	{
		/// <summary>
		/// The condition's GUID in "D" form.
		/// </summary>
		string Id { get; }

		bool IsConditionMet(AccessToken accessToken);
	}
}
