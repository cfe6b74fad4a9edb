using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing
{
	/// <summary>
	/// Parses an LDAP filter string into the <see cref="LdapFilterComponent"/> tree that the
	/// criteria parser and the pattern detectors match. The string is read by 003's
	/// <see cref="FilterParser"/>; each node becomes the component of the same type, matching
	/// type, attribute, matching rule and values (the two enums list the same members in the same
	/// order). A filter that cannot be parsed raises <see cref="LdapFilterParseException"/>.
	/// </summary>
	internal static class LdapFilterParser
	{
		public static TreeNode<LdapFilterComponent> Parse(string filter)
		{
			TreeNode<FilterComponent> source = FilterParser.Parse(filter);
			TreeNode<LdapFilterComponent> root = TreeNode<LdapFilterComponent>.CreateRootNode(ToLdapFilterComponent(source.Data));
			AddChildren(source, root);
			return root;
		}

		private static void AddChildren(TreeNode<FilterComponent> source, TreeNode<LdapFilterComponent> target)
		{
			foreach (TreeNode<FilterComponent> child in source.Children)
			{
				AddChildren(child, target.CreateAndAddAsChild(ToLdapFilterComponent(child.Data)));
			}
		}

		private static LdapFilterComponent ToLdapFilterComponent(FilterComponent component)
		{
			// A present match keeps no values, as LdapFilterComponent.CreatePresentComponent
			// builds it; its Value and Values then report "*".
			string[] values = component.MatchingType == MatchingType.Present ? null : component.Values;
			return new LdapFilterComponent(
				(LdapFilterComponentType)component.ComponentType,
				(LdapMatchingType?)component.MatchingType,
				component.AttributeName,
				component.Dn,
				component.MatchingRule,
				values);
		}
	}
}
