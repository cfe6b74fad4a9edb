using System;

namespace Daldalio.Adaxes.Ldap.Filter.PropertyCriteria
{
	/// <summary>The types of Active Directory groups.</summary>
	public enum GroupType
	{
		/// <summary>Specifies an Active Directory security group.</summary>
		Security = 0,
		/// <summary>Specifies an Active Directory distribution group.</summary>
		Distribution
	}

	/// <summary>
	/// Specifies the scopes of an Active Directory group.
	/// </summary>
	[Flags]
	public enum GroupScopes
	{
		/// <summary>
		/// Specifies no group scopes.
		/// </summary>
		None = 0,
		/// <summary>
		/// Specifies the domain local group scope.
		/// </summary>
		Local = 1,
		/// <summary>
		/// Specifies the global group scope.
		/// </summary>
		Global = 2,
		/// <summary>
		/// Specifies the universal group scope.
		/// </summary>
		Universal = 4
	}

}
