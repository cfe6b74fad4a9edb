using System;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Provides meta-information about cmdlets that can be connected with Exchange Online via PowerShell.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	class ExchangeOnlineCmdletAttribute : Attribute
	{
		/// <summary>
		/// An optional collection of the parameter names the cmdlet takes to make up a role.
		/// Usually all parameters names except ones related to identifying the role are listed.
		/// </summary>
		public string[] CheckRoleWithParameters { get; set; }
	}
}
