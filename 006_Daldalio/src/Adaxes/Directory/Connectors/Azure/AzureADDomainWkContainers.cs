/*
 * Maps the three well-known container names (users, groups, resources) to fixed GUIDs and back.
 * Name lookup ignores case, and any unknown name or GUID gives null.
 */
using System;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	internal static class AzureADDomainWkContainers
	{
		public static readonly Guid UsersId = new Guid("534B71E1-A3F2-49C0-9A25-D2284DA31335");
		public static readonly Guid GroupsId = new Guid("E57719A4-7468-44E2-8C0B-E77B201BE9C3");
		public static readonly Guid ResourcesId = new Guid("35CE7CCE-2080-47FD-A2B8-9EF0E9945C5B");

		public const string UsersName = "users";
		public const string GroupsName = "groups";
		public const string ResourcesName = "resources";

		/// <summary>
		/// ToId and ToName are inverses for the three entries, except that ToName always returns
		/// the lowercase constant whatever case was passed to ToId.
		/// </summary>
		public static Guid? ToId(string name)
		{
			var comparer = StringComparer.OrdinalIgnoreCase;

			if (comparer.Equals(name, UsersName))
			{
				return UsersId;
			}

			if (comparer.Equals(name, GroupsName))
			{
				return GroupsId;
			}

			if (comparer.Equals(name, ResourcesName))
			{
				return ResourcesId;
			}

			return null;
		}

		public static string ToName(Guid id)
		{
			if (id == UsersId)
			{
				return UsersName;
			}

			if (id == GroupsId)
			{
				return GroupsName;
			}

			if (id == ResourcesId)
			{
				return ResourcesName;
			}

			return null;
		}
	}
}
