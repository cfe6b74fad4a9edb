/*
 * Stores custom command operations in a dictionary keyed by their Guid id, so adding an operation
 * whose id is already present replaces the earlier one. GetItem and Remove take string ids and
 * parse them into Guids first. AddChildContainers reports the base children followed by every
 * stored operation.
 */
namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using Interop.Adsi.Management.WebUI.Operations;
	using Utils;


	public class AdmWebUICustomCommandOperationCollection:
		AdmWebUIConfigurationSettingsContainer,
		IAdmWebUICustomCommandOperationCollection
	{
		public IEnumerator GetEnumerator()
		{
			return this.container.Values.GetEnumerator();
		}

		public int Count
		{
			get
			{
				return this.container.Count;
			}
		}

		public void Add(IAdmWebUICustomCommandOperation operationArg)
		{
			if (operationArg == null)
			{
				throw new ArgumentNullException("operationArg");
			}

			// Any other implementation of the interface fails this cast with InvalidCastException.
			AdmWebUICustomCommandOperation operation = (AdmWebUICustomCommandOperation)operationArg;

			this.container[operation.CustomCommandIdInternal] = operation;
		}

		public void Clear()
		{
			this.container.Clear();
		}

		public IAdmWebUICustomCommandOperation Create()
		{
			return new AdmWebUICustomCommandOperation();
		}

		public IAdmWebUICustomCommandOperation GetItem(string customCommandIdArg)
		{
			Guid operationId = ConvertToOperationIdGuid(customCommandIdArg);

			AdmWebUICustomCommandOperation operation;
			// A missing id yields null rather than an exception.
			if (this.container.TryGetValue(operationId, out operation) == false)
			{
				return null;
			}

			return operation;
		}

		public void Remove(string operationIdArg)
		{
			Guid operationId = ConvertToOperationIdGuid(operationIdArg);

			// Removing an id that is not stored does nothing.
			this.container.Remove(operationId);
		}

		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);

			foreach (KeyValuePair<Guid, AdmWebUICustomCommandOperation> item in this.container)
			{
				children.Add(item.Value);
			}
		}

		public void Add(object item)
		{
			// A null item passes both casts and is rejected by the Add overload above.
			Add((IAdmWebUICustomCommandOperation)(AdmWebUICustomCommandOperation)item);
		}


		private static Guid ConvertToOperationIdGuid(string operationIdArg)
		{
			// Null or empty ids are rejected here; other malformed strings make the Guid
			// constructor throw FormatException.
			ExceptionHelper.ThrowIfNullOrEmpty(operationIdArg, "operationId");
			return new Guid(operationIdArg);
		}


		private Dictionary<Guid, AdmWebUICustomCommandOperation> container = new Dictionary<Guid, AdmWebUICustomCommandOperation>();
	}
}
