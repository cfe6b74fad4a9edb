using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	/// <summary>
	/// Represents the custom command operations collection.
	/// </summary>
	public class CustomCommandOperationCollection : ConfigurationSettingsContainer, IEnumerable
	{
		/// <summary>
		/// Holds at most one operation per custom command id.
		/// </summary>
		private bool defaultEnabledState;
		private readonly Dictionary<Guid, CustomCommandOperation> container = new Dictionary<Guid, CustomCommandOperation>();

		public CustomCommandOperationCollection()
		{
		}

		public CustomCommandOperationCollection(CustomCommandOperationCollectionDocument document)
		{
			defaultEnabledState = document.DefaultEnabledState;

			foreach (var item in document.CustomCommandOperations)
				Add(item);
		}

		/// <summary>
		/// Gets the number of operations in the collection.
		/// </summary>
		public int Count => container.Count;

		/// <summary>
		/// Gets or sets the default enabled state flag which determines enabled state
		/// of the "Custom commands" button in the new web interface for the next operations:
		/// edit, edit tree, delete tree, create email, delete email.
		/// </summary>
		public bool DefaultEnabledState
		{
			get { return defaultEnabledState; }
			set { defaultEnabledState = value; }
		}

		/// <summary>
		/// Adds a new operation to the collection.
		/// </summary>
		/// <exception cref="ArgumentNullException">operationArg is null.</exception>
		public void Add(CustomCommandOperation operationArg)
		{
			if (operationArg == null)
				throw new ArgumentNullException(nameof(operationArg));

			var cco = operationArg;
			// Indexer assignment means adding a second operation with the same id replaces the
			// first instead of throwing.
			container[cco.CustomCommandIdInternal] = cco;
		}

		/// <summary>
		/// Removes all operations from the collection.
		/// </summary>
		public void Clear()
		{
			container.Clear();
		}

		/// <summary>
		/// Creates a new custom command operation.
		/// </summary>
		/// <returns>a new custom command operation.</returns>
		public static CustomCommandOperation Create()
		{
			return new CustomCommandOperation();
		}

		/// <summary>
		/// Obtains an operation instance with specified custom command id.
		/// </summary>
		/// <param name="customCommandIdArg">operation id.</param>
		/// <returns>Obtained operation instance or null if none found.</returns>
		public CustomCommandOperation GetItem(string customCommandIdArg)
		{
			Guid cmdId = ConvertToOperationIdGuid(customCommandIdArg);

			if (container.TryGetValue(cmdId, out CustomCommandOperation result))
				return result;

			return null;
		}

		/// <summary>
		/// Removes an operation with specified custom command id.
		/// </summary>
		/// <param name="operationIdArg">operation id.</param>
		public void Remove(string operationIdArg)
		{
			Guid cmdId = ConvertToOperationIdGuid(operationIdArg);
			container.Remove(cmdId);
		}

		public IEnumerator GetEnumerator()
		{
			return container.Values.GetEnumerator();
		}

		public void Add(object item)
		{
			Add((CustomCommandOperation)item);
		}

		public CustomCommandOperationCollectionDocument ToDocument()
		{
			return new CustomCommandOperationCollectionDocument(container.Values.ToArray(), DefaultEnabledState);
		}

		public CustomCommandsSettingsDto ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			var items = new List<CustomCommandOperationDto>(Count);

			// Operations whose command is absent from the supplied info are left out of the result
			// but stay in the collection.
			foreach (CustomCommandOperation item in this)
			{
				if (customCommandsInfo.TryGetValue(new Guid(item.CustomCommandId), out AdmCustomCommandInfo commandInfo))
				{
					items.Add(item.ToDto(commandInfo));
				}
			}

			return new CustomCommandsSettingsDto()
			{
				Items = items.ToArray(),
				DefaultEnabledState = DefaultEnabledState
			};
		}

		/// <summary>
		/// A null item list updates only the default enabled state and keeps every stored
		/// operation.
		/// </summary>
		public void FromDto(CustomCommandsSettingsDto dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			DefaultEnabledState = dto.DefaultEnabledState;

			if (dto.Items != null)
			{
				// Every stored operation whose command is known is removed, so known commands
				// missing from the new list lose their settings; operations for unknown commands
				// survive.
				var operationIdsToDelete = new List<Guid>();
				foreach (CustomCommandOperation item in this)
				{
					var commandId = new Guid(item.CustomCommandId);

					if (customCommandsInfo.ContainsKey(commandId))
					{
						operationIdsToDelete.Add(commandId);
					}
				}

				foreach (var operationDto in dto.Items)
				{
					// A reset request also removes a stored operation for that id, even when the
					// command is unknown; the list check avoids adding the id twice.
					if (operationDto.ResetSettingsToDefault)
					{
						if (GetItem(operationDto.CustomCommandId.ToString()) != null && !operationIdsToDelete.Contains(operationDto.CustomCommandId))
						{
							operationIdsToDelete.Add(operationDto.CustomCommandId);
						}
					}
				}

				// Removal finishes before re-adding, since the loops above enumerate the
				// dictionary and changing it there would throw.
				operationIdsToDelete.ForEach(commandId => Remove(commandId.ToString()));

				foreach (var operationDto in dto.Items)
				{
					// Only commands present in the info are recreated, and reset items are
					// skipped, which leaves them at defaults.
					if (!operationDto.ResetSettingsToDefault && customCommandsInfo.TryGetValue(operationDto.CustomCommandId, out AdmCustomCommandInfo commandInfo))
					{
						var commandIdString = operationDto.CustomCommandId.ToString();
						var operation = GetItem(commandIdString);
						if (operation == null)
						{
							operation = Create();
							operation.CustomCommandId = commandIdString;
							Add(operation);
						}

						operation.FromDto(operationDto, commandInfo);
					}
				}
			}
		}

		private static Guid ConvertToOperationIdGuid(string operationIdArg)
		{
			// Rejects null or empty ids before parsing; a malformed id still throws during
			// parsing.
			ExceptionHelper.ThrowIfNullOrEmpty(operationIdArg, "operationId");

			return new Guid(operationIdArg);
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException(nameof(children));
			}

			base.AddChildContainers(children);

			foreach (KeyValuePair<Guid, CustomCommandOperation> pair in container)
				children.Add(pair.Value);
		}
	}
}
