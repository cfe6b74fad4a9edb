/*
 * Looks up custom commands in two ways: one command by ID through a directory search of the Custom
 * Commands container, and lists of command info or IDs filtered from the shared
 * CustomCommandsCache. GetCommandsIDs builds on GetCommandsInfo and turns its COM exception for an
 * empty result into an empty array. The tracker factory hands callers an object that follows the
 * cache's update time.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.CustomCommands
{
	internal static class CustomCommandQueries
	{
		public static IAdmDirectoryChangesTracker CreateCommandChangesTracker()
		{
			return new CustomCommandsChangesTracker();
		}

		public static AdmSearchResult FindCommandById(string commandId, bool throwIfNotFound)
		{
			// A null or empty ID throws here. A non-empty string that is not a GUID throws from
			// the Guid constructor below.
			ExceptionHelper.ThrowIfNullOrEmpty(commandId, "commandId");
			AdsPath containerPath = BackendInfo.GetContainerPath("CustomCommands");
			// The search stops at one match and loads no properties, so the result only locates
			// the command object.
			AdmSearchResult result = DirectorySearcherBuilder.Default(containerPath).SizeLimit(1).DoNotLoadProperties()
				.Criteria(Criteria.Create("adm-CustomCommandID", new[] {new Guid(commandId)}, "adm-CustomCommand"))
				.Build().GetFirstSearchResult();
			if (result != null)
				return result;

			// Callers choose whether a missing command means an exception or a null result.
			if (throwIfNotFound)
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorCustomCommandWithIdNotFoundTemplate, commandId));

			return null;
		}

		public static IAdmCustomCommandInfo[] GetCommandsInfo(bool enabledOnly, string objectType)
		{
			// A null type means no type filter; otherwise the single type is wrapped in an array.
			string[] objectTypes = objectType == null ? null : new[] { objectType };
			return GetCommandsInfo(enabledOnly, objectTypes);
		}

		public static IAdmCustomCommandInfo[] GetCommandsInfo(bool enabledOnly, IReadOnlyCollection<string> objectTypes)
		{
			// A null or empty type list turns type filtering off. Type names compare
			// case-insensitively.
			HashSet<string> allowedObjectTypes = objectTypes.IsNullOrEmpty() ? null : new HashSet<string>(objectTypes, StringComparer.OrdinalIgnoreCase);

			var commands = CustomCommandsCache.Instance.GetCustomCommands();
			// With no filter, the cache's array is used as it is and copied again by ToArray at
			// the end.
			IList<AdmCustomCommandInfo> filteredCommands = commands;

			if (enabledOnly || allowedObjectTypes != null)
			{
				filteredCommands = new List<AdmCustomCommandInfo>(commands.Length);
				foreach (AdmCustomCommandInfo cmd in commands)
				{
					if (enabledOnly && cmd.Disabled)
						continue;

					// A command passes if any of its object types is in the allowed set. For
					// example, allowed {user} matches a command for {user, group}.
					if (allowedObjectTypes != null && !allowedObjectTypes.Overlaps(cmd.GetObjectTypes()))
						continue;

					filteredCommands.Add(cmd);
				}
			}

			// An empty result, whether the cache is empty or the filters removed everything,
			// throws a COM exception built from Win32 code 8240 instead of returning an empty
			// array.
			if (filteredCommands.Count == 0)
				throw new ComExceptionBuilder(ComHresult.FromWin32(8240), null).CreateException();

			return filteredCommands.ToArray();
		}

		public static Guid[] GetCommandsIDs(bool enabledOnly, IReadOnlyCollection<string> objectTypes)
		{
			try
			{
				IAdmCustomCommandInfo[] commandsInfo = GetCommandsInfo(enabledOnly, objectTypes);
				var list = new List<Guid>(commandsInfo.Length);

				foreach (IAdmCustomCommandInfo commandInfo in commandsInfo)
					list.Add(new Guid(commandInfo.Id));

				return list.ToArray();
			}
			catch (COMException)
			{
				// Any COMException, including the one for no matching commands, yields an empty
				// array.
				return Array.Empty<Guid>();
			}
		}
	}
}
