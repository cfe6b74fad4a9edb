/*
 * Builds a mailbox storage property pattern item from a single mailbox storage pattern entry,
 * doing all the work in the constructor. The allowed databases arrive as strings and are turned
 * into a GUID array, which is paired with the entry's selection type and display name. GetResult
 * returns that same stored item on every call.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns
{
	public class MailboxStoragePropertyPatternItemMerger : IPropertyPatternItemMerger
	{
		public MailboxStoragePropertyPatternItemMerger(IAdmMailboxStoragePropertyPatternItemInfo mailboxItem, string propertyPatternDisplayName)
		{
			if (mailboxItem == null)
			{
				throw new ArgumentNullException("mailboxItem");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(propertyPatternDisplayName, "propertyPatternDisplayName");

			Guid[] allowedMailboxStorageGuids = null;
			string[] allowedMailboxStorageDatabases = null;
			// A COMException while reading the list is swallowed. The list stays null, so the item
			// gets a null GUID array instead of construction failing.
			try
			{
				allowedMailboxStorageDatabases = (string[])mailboxItem.AllowedMailboxStorageDatabases;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
			if (allowedMailboxStorageDatabases != null)
			{
				int count = allowedMailboxStorageDatabases.Length;
				allowedMailboxStorageGuids = new Guid[count];
				for (int i = 0; i < count; ++i)
				{
					// Each entry must be text the Guid constructor accepts, or a FormatException
					// leaves the constructor. For example, two strings give a two-element GUID
					// array in the same order.
					allowedMailboxStorageGuids[i] = new Guid(allowedMailboxStorageDatabases[i]);
				}
			}

			this.item = new MailboxStoragePropertyPatternItem(allowedMailboxStorageGuids, mailboxItem.MailboxStorageSelectionType, propertyPatternDisplayName);
		}

		/// <summary>
		/// Merges the property pattern info.
		/// </summary>
		/// <param name="propertyPatterInfo">The property pattern info holder object.</param>
		/// <param name="propertyPatternDisplayName">The property pattern display name.</param>
		public void Merge(IAdmPropertyPatternItemInfo propertyPatterInfo, string propertyPatternDisplayName)
		{
		}

		/// <summary>
		/// Gets the result of merging.
		/// </summary>
		/// <returns>The <see cref="PropertyPatternItem" /> object.</returns>
		public PropertyPatternItem GetResult()
		{
			return item;
		}


		private MailboxStoragePropertyPatternItem item;
	}
}
