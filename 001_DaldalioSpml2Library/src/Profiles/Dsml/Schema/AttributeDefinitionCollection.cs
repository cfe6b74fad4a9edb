/*
 * Holds attribute definitions keyed by name and can be locked once it is filled. Every way of
 * changing it (adding, inserting, replacing, removing, clearing) runs through the overridden
 * KeyedCollection hooks, and each one checks the read-only flag first.
 */
namespace Daldalio.Spml2Library.Profiles.Dsml.Schema
{
	using System;
	using System.Collections.ObjectModel;
	using System.Diagnostics.Contracts;
	using Daldalio.Spml2Library.Resources;

	public class AttributeDefinitionCollection : KeyedCollection<string, AttributeDefinition>
	{
		/// <summary>
		/// Goes from false to true through TurnIntoReadOnly and is never set back, so locking can't
		/// be undone.
		/// </summary>
		private bool isReadOnly;

		protected override void ClearItems()
		{
			EnsureIsNotReadOnly();

			base.ClearItems();
		}

		protected override void InsertItem(int index, AttributeDefinition item)
		{
			EnsureIsNotReadOnly();

			base.InsertItem(index, item);
		}

		/// <summary>
		/// Keys are the definition names; KeyedCollection rejects a second definition with the same
		/// name, and a null item throws here.
		/// </summary>
		protected override string GetKeyForItem(AttributeDefinition item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			return item.Name;
		}

		protected override void SetItem(int index, AttributeDefinition item)
		{
			EnsureIsNotReadOnly();

			base.SetItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			EnsureIsNotReadOnly();

			base.RemoveItem(index);
		}

		/// <summary>
		/// Reading by name or index still works after this; only changes throw
		/// InvalidOperationException.
		/// </summary>
		public void TurnIntoReadOnly()
		{
			this.isReadOnly = true;
		}

		private void EnsureIsNotReadOnly()
		{
			if (this.isReadOnly)
				throw new InvalidOperationException(Strings.ErrorChangeReadOnlyCollection);
		}
	}
}
