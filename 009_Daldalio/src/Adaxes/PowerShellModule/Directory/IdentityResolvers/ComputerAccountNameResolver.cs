using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers
{
	/// <summary>
	/// Resolves a computer by account name. A computer's sAMAccountName ends with "$", so a name
	/// given without it also matches the name with it.
	/// </summary>
	internal class ComputerAccountNameResolver : SamAccountNameIdentityResolver
	{
		protected override string CreateSearchFilter(string identifier)
		{
			if (identifier.EndsWith("$", System.StringComparison.Ordinal))
			{
				return base.CreateSearchFilter(identifier);
			}

			return FilterBuilder.CombineWithOr(base.CreateSearchFilter(identifier), base.CreateSearchFilter(identifier + "$"));
		}

		protected override Daldalio.Adaxes.Directory.Criteria.Criteria CreateCriteria(string identifier)
		{
			if (identifier.EndsWith("$", System.StringComparison.Ordinal))
			{
				return base.CreateCriteria(identifier);
			}

			return new Daldalio.Adaxes.Directory.Criteria.Criteria()
				.AddType(
					"*",
					new SimpleCriteriaItem
					{
						Property = "sAMAccountName",
						Operator = "eq",
						Values = { identifier, identifier + "$" }
					});
		}
	}
}
