/*
 * Reuses the sAMAccountName resolver but matches on userPrincipalName, overriding only how the
 * LDAP filter and the criteria are built from a string identifier. Both overrides throw
 * ArgumentNullException for a null identifier.
 */
using System;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers
{
	/// <summary>
	/// Resolves a directory object by user principal name (UPN).
	/// </summary>
	internal class UserPrincipalNameIdentityResolver : SamAccountNameIdentityResolver
	{
		protected override string CreateSearchFilter(string identifier)
		{
			if (identifier == null)
			{
				throw new ArgumentNullException("identifier");
			}
			// The filter compares userPrincipalName with the identifier.
			return FilterBuilder.Create("userPrincipalName", identifier);
		}

		protected override Daldalio.Adaxes.Directory.Criteria.Criteria CreateCriteria(string identifier)
		{
			if (identifier == null)
			{
				throw new ArgumentNullException("identifier");
			}

			// One equality item on userPrincipalName is added under the "*" type; the collection
			// initializer adds the identifier to the item's Values.
			return new Daldalio.Adaxes.Directory.Criteria.Criteria()
				.AddType(
					"*",
					new SimpleCriteriaItem
					{
						Property = "userPrincipalName",
						Operator = "eq",
						Values = { identifier }
					});
		}
	}
}
