using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Backend
{
	/// <summary>
	/// Creates the built-in configuration objects at start-up and recreates them on request, through
	/// the creators of each kind (report categories, report overviews, report schedules, scheduled
	/// tasks, web interface configurations), each keyed by the built-in GUID of its object.
	/// </summary>
	/// <remarks>
	/// The build holds no built-in creators for security roles, business rules, property patterns
	/// and custom commands, and none for reports (BuiltinReportCreator.cs, which registers them,
	/// is left out), so restoring those containers recreates nothing.
	/// </remarks>
	internal static class BuiltinConfigInitializer
	{
		/// <summary>
		/// Runs every creator in dependency order: report categories first, then the overviews,
		/// schedules, tasks and web interfaces. A creator
		/// skips an object whose built-in GUID is already present and logs its own failures, so
		/// repeated start-ups create nothing twice and one failure does not stop the others.
		/// </summary>
		public static void Init(InitializationContext initContext)
		{
			if (initContext == null)
			{
				throw new ArgumentNullException("initContext");
			}

			foreach (IEnumerable<KeyValuePair<Guid, BuiltinConfigObjectCreator>> creators in GetAllCreators())
			{
				foreach (KeyValuePair<Guid, BuiltinConfigObjectCreator> creator in creators)
				{
					creator.Value.InitializeBuiltinObject(creator.Key);
				}
			}
		}

		public static void RestoreSecurityRoles(string containerPath, IAdmTop container)
		{
			Restore(NoCreators(), containerPath, container);
		}

		public static void RestoreBusinessRules(string containerPath, IAdmTop container)
		{
			Restore(NoCreators(), containerPath, container);
		}

		public static void RestorePropertyPatterns(string containerPath, IAdmTop container)
		{
			Restore(NoCreators(), containerPath, container);
		}

		public static void RestoreCustomCommands(string containerPath, IAdmTop container)
		{
			Restore(NoCreators(), containerPath, container);
		}

		public static void RestoreScheduledTasks(string containerPath, IAdmTop container)
		{
			Restore(BuiltinScheduledTaskCreator.GetBuiltinScheduledTaskCreators(), containerPath, container);
		}

		public static void RestoreReportCategories(string containerPath, IAdmTop container)
		{
			Restore(BuiltinReportCategoryCreator.GetBuiltinReportCategoryCreators(), containerPath, container);
		}

		public static void RestoreReports(string containerPath, IAdmTop container)
		{
			Restore(NoCreators(), containerPath, container);
		}

		public static void RestoreReportOverviews(string containerPath, IAdmTop container)
		{
			Restore(BuiltinReportOverviewCreator.GetBuiltinReportOverviewCreators(), containerPath, container);
		}

		public static void RestoreReportSchedule(string containerPath, IAdmTop container)
		{
			Restore(BuiltinReportScheduleCreator.GetBuiltinReportScheduleCreators(), containerPath, container);
		}

		/// <summary>
		/// Recreates the one built-in object with the given built-in GUID under
		/// <paramref name="parentPath"/>, replacing <paramref name="sourceObject"/>; the new object
		/// takes the client context and pipelining of <paramref name="obj"/>.
		/// </summary>
		/// <exception cref="DirectoryObjectNotFoundException">No creator has that GUID.</exception>
		public static object RestoreBuiltinObject(Guid builtinObjectGuid, string parentPath, IAdmObject sourceObject, IAdmTop obj)
		{
			foreach (IEnumerable<KeyValuePair<Guid, BuiltinConfigObjectCreator>> creators in GetAllCreators())
			{
				foreach (KeyValuePair<Guid, BuiltinConfigObjectCreator> creator in creators)
				{
					if (creator.Key == builtinObjectGuid)
					{
						return creator.Value.RestoreBuiltinObject(parentPath, builtinObjectGuid, sourceObject, obj);
					}
				}
			}

			throw new DirectoryObjectNotFoundException(
				builtinObjectGuid.ToString("B", CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Recreates every object of <paramref name="creators"/> in the container, each replacing
		/// the copy that carries its built-in GUID.
		/// </summary>
		private static void Restore(Dictionary<Guid, BuiltinConfigObjectCreator> creators, string containerPath, IAdmTop container)
		{
			foreach (KeyValuePair<Guid, BuiltinConfigObjectCreator> creator in creators)
			{
				creator.Value.RestoreBuiltinObject(containerPath, creator.Key, null, container);
			}
		}

		private static Dictionary<Guid, BuiltinConfigObjectCreator> NoCreators()
		{
			return new Dictionary<Guid, BuiltinConfigObjectCreator>();
		}

		private static IEnumerable<IEnumerable<KeyValuePair<Guid, BuiltinConfigObjectCreator>>> GetAllCreators()
		{
			yield return BuiltinReportCategoryCreator.GetBuiltinReportCategoryCreators();
			yield return BuiltinReportOverviewCreator.GetBuiltinReportOverviewCreators();
			yield return BuiltinReportScheduleCreator.GetBuiltinReportScheduleCreators();
			yield return BuiltinScheduledTaskCreator.GetBuiltinScheduledTaskCreators();
			foreach (KeyValuePair<Guid, BuiltinWebInterfaceConfigurationCreatorBase> creator in BuiltinWebInterfaceConfigurationCreatorBase.GetBuiltinConfigurationCreators())
			{
				yield return new[] { new KeyValuePair<Guid, BuiltinConfigObjectCreator>(creator.Key, creator.Value) };
			}
		}
	}
}
