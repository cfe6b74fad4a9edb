using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.CustomCommands.Parameters;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.CustomCommands
{
	/// <summary>
	/// Contains custom command utility methods.
	/// </summary>
	internal static class AdmCustomCommandHelper
	{
		/// <summary>
		/// Retrieves a value of <c>adm-CustomCommandIcon</c> attribute.
		/// </summary>
		/// <param name="obj">A custom command object.</param>
		/// <returns>An integer or an array of bytes.</returns>
		public static object GetIcon(IAdmObject obj)
		{
			// The attribute holds either a 4-byte integer icon index or raw image bytes; only a
			// value of exactly 4 bytes is read back as an integer, so a 4-byte image would come
			// back as an int.
			byte[] attributeValue = (byte[])((IADs)obj).Get("adm-CustomCommandIcon");
			if (attributeValue.Length == 4)
				return BitConverter.ToInt32(attributeValue, 0);
			else
				return attributeValue;
		}

		/// <summary>
		/// Sets a value of <c>adm-CustomCommandIcon</c> attribute.
		/// </summary>
		/// <param name="obj">A custom command object.</param>
		/// <param name="icon">An integer or an array of bytes.</param>
		public static void SetIcon(IAdmObject obj, object icon)
		{
			// Integers are stored as their 4 bytes so that GetIcon can tell them apart by length;
			// byte arrays are stored as given.
			if (icon is int intIconValue)
				icon = BitConverter.GetBytes(intIconValue);
			((IADs)obj).Put("adm-CustomCommandIcon", icon);
		}

		/// <summary>
		/// Determines whether the given container belongs to the "Custom Commands" container <em>hierarchy</em>.
		/// </summary>
		/// <param name="container">A container with <see cref="IAdmContainer"/> interface.</param>
		/// <returns><see langword="true"/>, if the container is a descendant of the "Custom Commands" container
		/// hierarchy, otherwise <see langword="false"/>.</returns>
		/// <remarks>This method checks whether the container is a child or grandchild of the "Custom Commands"
		/// container and so on, i.e. the container does <em>not</em> have to be a <em>direct</em> child.</remarks>
		public static bool IsCustomCommandContainer(IAdmObject container)
		{
			// Only objects of class "container" qualify; a custom command object inside the
			// hierarchy returns false even though it is a descendant.
			string objectClass = AdsiHelper.GetObjectClassName(container);
			if (!StringComparer.OrdinalIgnoreCase.Equals(objectClass, "container"))
				return false;

			// The DN is compared by hierarchy, so nested containers at any depth count, not just
			// direct children.
			DN customCommandsContainerDN = new DN(BackendInfo.GetContainerPath("CustomCommands").DN);
			return container.ObjectInfo.DN.IsDescendantOf(customCommandsContainerDN);
		}

		/// <summary>
		/// Retrieves a list of the ids of the custom command children of the given container.
		/// </summary>
		/// <param name="container">A container with <see cref="IAdmContainer"/> interface.</param>
		/// <returns>A new list with ids.</returns>
		public static System.Collections.Generic.IList<Guid> GetChildCustomCommandIds(IAdmObject container)
		{
			DirectorySearcher searcher = DirectorySearcherBuilder.Default(container.ObjectInfo.Path)
				.AddPropertiesToLoad("adm-CustomCommandID")
				.Criteria(new Criteria().AddType("adm-CustomCommand", (CriteriaItem)null))
				.Build();

			var ids = new System.Collections.Generic.List<Guid>();

			foreach (AdmSearchResult result in searcher)
			{
				// Commands without an ID attribute are skipped, so the list may be shorter than
				// the number of command objects found.
				if (result.ContainsProperty("adm-CustomCommandID"))
				{
					var resultProperty = result.Properties["adm-CustomCommandID"];
					byte[] propertyValue = (byte[])(object)resultProperty.Value;
					// The attribute holds the 16 raw GUID bytes; any other length makes the Guid
					// constructor throw.
					var id = new Guid(propertyValue);
					ids.Add(id);
				}
			}

			return ids;
		}

		/// <summary>
		/// Sets adm-IsWaitingForDeletion attribute to true for all permissions referenced given command.
		/// </summary>
		/// <param name="commandId">Id of a custom command.</param>
		/// <remarks>This method is being called while deleting a command, so permissions can
		/// be deleted later without commands they got reference to.</remarks>
		/// <seealso cref="IAdmPermission.IsWaitingForDeletion"/>
		public static void MarkCustomCommandPermissionsAsWaitingForDeletion(Guid commandId)
		{
			// Each permission is saved on its own; if one save fails, the earlier ones stay marked
			// and the rest are left unchanged.
			foreach (AdmSearchResult result in FindPermissionsForCustomCommand(commandId))
			{
				IADs permission = (IADs)AdmObjectBinder.BindToObject(result, null, false);
				permission.Put("adm-IsWaitingForDeletion", true);
				permission.SetInfo();
			}
		}

		/// <summary>
		/// Sets adm-IsWaitingForDeletion attribute to <see langword="null"/> for all permissions referenced the given command.
		/// </summary>
		/// <param name="customCommand">A custom command object.</param>
		public static void UnmarkCustomCommandPermissionsAsWaitingForDeletion(IAdmObject customCommand)
		{
			// A command without a stored ID has no permissions to match, so nothing is changed.
			Guid? commandId = GetCommandId(customCommand);
			if (!commandId.HasValue)
				return;

			foreach (AdmSearchResult result in FindPermissionsForCustomCommand(commandId.Value))
			{
				IADs permission = (IADs)AdmObjectBinder.BindToObject(result, null, false);
				// Putting null clears the attribute rather than storing false.
				permission.Put("adm-IsWaitingForDeletion", null);
				permission.SetInfo();
			}
		}

		/// <summary>
		/// Retrieves a list of parameters of a custom command.
		/// </summary>
		/// <param name="command">A custom command object.</param>
		/// <returns>
		/// A list of parameters or <see langword="null"/> if no parameters defined.
		/// </returns>
		public static IAdmParameter[] GetParameters(IAdmObject command)
		{
			ExceptionHelper.ThrowIfNull(command, "command");

			// A missing attribute reaches Deserialize as null, which yields the "no parameters"
			// result.
			string value = AdsiHelper.GetAttributeValue<string>(command, "adm-CustomCommandParameters", null);

			var parametersHolder = new CustomCommandParameters();
			parametersHolder.Deserialize(value);
			return parametersHolder.Parameters;
		}

		/// <summary>
		/// Sets parameters of a custom command.
		/// </summary>
		/// <param name="command">A custom command object.</param>
		/// <param name="parameters">List of parameters.</param>
		public static void SetParameters(IAdmObject command, IAdmParameter[] parameters)
		{
			ExceptionHelper.ThrowIfNull(command, "command");

			var parametersHolder = new CustomCommandParameters { Parameters = parameters };
			string value = parametersHolder.Serialize();
			// NB: Do not set empty string, but clear the attribute
			((IADs)command).Put("adm-CustomCommandParameters", string.IsNullOrEmpty(value) ? null : value);
		}

		/// <summary>
		/// Resolves places in the input text, marked with value references.
		/// </summary>
		/// <param name="objTop">A top object.</param>
		/// <param name="args">Arguments for the custom command execution.</param>
		/// <param name="text">The text with value references.</param>
		/// <param name="warnings">The references resolution warnings.</param>
		/// <returns>The text with all value references resolved.</returns>
		public static string ResolveValueReferences(IAdmTop objTop, IAdmCustomCommandArguments args, string text, out string[] warnings)
		{
			// Both arguments are checked before the empty-text shortcut, so null objTop or args
			// throws even for empty text.
			ExceptionHelper.ThrowIfNull(objTop, "objTop");
			ExceptionHelper.ThrowIfNull(args, "args");

			// Warnings stay null unless resolution actually produced some; callers get null, never
			// an empty array.
			warnings = null;
			if (string.IsNullOrEmpty(text))
				return text;

			var admObj = (IAdmObject)objTop;
			ClientContext clientContext = admObj.ObjectInfo.ClientContext;
			bool pipelined = admObj.Pipelined;

			var customCommandAction = new CustomCommandAction(clientContext, pipelined)
			{
				CustomCommandId = args.CustomCommandId,
				Arguments = args
			};
			// A client-side command is built for this action so references resolve as they would
			// during execution, including param- values from args.
			ICommand command = customCommandAction.ToCommand(objTop, CommandSender.Client, clientContext);

			var retriever = CustomCommandProcessorHelper.CreatePropertyValueRetriever(args, command);
			var valueReferencesHelper = new Utils.ValueReferences.ValueReferencesHelper(Resources.Strings.ErrorInvalidReferenceGeneralTemplate,
				Resources.Strings.ErrorInvalidReferencesGeneralTemplate, null);

			string resultText = valueReferencesHelper.ResolveValueReference(text, objTop, retriever);
			if (!valueReferencesHelper.Warnings.IsNullOrEmpty())
				warnings = valueReferencesHelper.Warnings;

			return resultText;
		}

		/// <summary>
		/// Returns null when the command has no ID attribute.
		/// </summary>
		private static Guid? GetCommandId(IAdmObject customCommand)
		{
			byte[] commandId = AdsiHelper.GetAttributeValue<byte[]>(customCommand, "adm-CustomCommandID", null);
			return commandId != null ? new Guid(commandId) : (Guid?)null;
		}

		private static AdmSearchResult[] FindPermissionsForCustomCommand(Guid commandId)
		{
			// Role permissions that grant the command are found by access mask 256 together with
			// the command ID as the object type GUID.
			DirectorySearcherBuilder builder = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("AccessControlRoles"));

			var ace = new System.Collections.Generic.Dictionary<string, CompoundCriteriaItem>
			{
				{
					"adm-RolePermission",
					new CompoundCriteriaItem
					{
						LogicalOperator = LogicalOperator.And,
						Items =
						{
							new SimpleCriteriaItem {Property = "adm-AccessMask", Operator = "eq", Values = { 256 }},
							new SimpleCriteriaItem {Property = "adm-ObjectTypeGuid", Operator = "eq", Values = { commandId }}
						}
					}
				}
			};

			// All results are fetched before the iterator is disposed, so callers can bind and
			// modify each permission afterwards.
			using (ISearchResultIterator results = builder.Criteria(new Criteria(ace)).Build().ExecuteSearch())
				return results.FetchAll();
		}
	}
}
