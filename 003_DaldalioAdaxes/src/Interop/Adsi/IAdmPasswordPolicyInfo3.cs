using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Adds the policy requirements in HTML.
	/// </summary>
	[GuidAttribute("217BB7F7-77E6-495F-AE0A-B7819649A0EE")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmPasswordPolicyInfo3 : IAdmPasswordPolicyInfo2
	{
		/// <summary>
		/// The requirements of GetPolicyRequirements as HTML. Its callers silence the obsolete
		/// warning (CS0618) around the call.
		/// </summary>
		[Obsolete("Use the password requirements (PasswordRequirementDto) instead.")]
		string GetPolicyRequirementsHtml(out bool thirdPartyPolicy);
	}
}
