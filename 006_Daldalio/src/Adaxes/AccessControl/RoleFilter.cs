using System.Collections.Generic;

namespace Daldalio.Adaxes.AccessControl
{
	/// <summary>
	/// Predicate over roles; FilterRoles keeps a role only if every filter accepts it.
	/// </summary>
	internal abstract class RoleFilter
	{
		/// <summary>
		/// Determines wether the role is appropriate.
		/// </summary>
		/// <param name="role">Specifies role to determine.</param>
		/// <returns><see langword="true" /> if is appropriate.</returns>
		public abstract bool IsRoleAppropriate(Role role);

		public static IList<Role> FilterRoles(
				[System.Diagnostics.CodeAnalysis.SuppressMessage(
					"Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
				ICollection<Role> roles, ICollection<RoleFilter> filters)
		{
			List<Role> suitableRoles = new List<Role>();

			// With an empty filter collection every role is kept. Evaluation per role stops at the
			// first filter that rejects it.
			foreach (Role role in roles)
			{
				bool isAppropriate = true;
				foreach (RoleFilter filter in filters)
				{
					if (!filter.IsRoleAppropriate(role))
					{
						isAppropriate = false;
						break;
					}
				}
				if (isAppropriate)
				{
					suitableRoles.Add(role);
				}
			}

			return suitableRoles;
		}
	}
}
