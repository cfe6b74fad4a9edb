/*
 * Keeps a keyed list of pending operations on unified messaging proxy addresses. Each entry's key
 * is the text AdmExchangeProxyAddress.ToString builds from the prefix, primary flag and address.
 * COM callers reach it through the interface: Add accepts only the concrete address class and
 * wraps it with its operation. InsertItem rejects duplicate keys and subscribes to the address's
 * AddressChanging event, and removal or clearing unsubscribes. When an address's text is about to
 * change, the handler re-keys its entry, so GetOperation, SetOperation and Remove still find it.
 */
using System;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using AdmExchangeUMProxyAddressModificationWrapper = Daldalio.Adaxes.Adsi.Exchange.MultiValuedParameterModification<Daldalio.Adaxes.Adsi.Exchange.AdmExchangeUMProxyAddress>;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// Modifications of the unified messaging extensions of a mailbox (adm-MsExchUMExtentions),
	/// keyed, like AdmExchangeProxyAddressModificationCollection, by the "prefix:address" form.
	/// </summary>
	[Serializable]
	internal sealed class AdmExchangeUMProxyAddressModificationCollection
		: MultiValuedParameterModificationCollection<AdmExchangeUMProxyAddress>,
			IAdmExchangeUMProxyAddressModificationCollection
	{
		/// <summary>
		/// Win32 code wrapped by ComHresult.FromWin32 whenever an insert or a rename would produce
		/// a key already held by another entry.
		/// </summary>
		private const int ErrorObjectAlreadyExists = 5010;
		/// <summary>
		/// HRESULT thrown by ConvertToClass; unchecked is needed because the literal is larger than
		/// int.MaxValue.
		/// </summary>
		private const int AdsBadParameterHresult = unchecked((int)0x80005008);

		public AdmExchangeUMProxyAddressModificationCollection()
		{
		}

		#region IAdmExchangeUMProxyAddressModificationCollection Members

		int IAdmExchangeUMProxyAddressModificationCollection.Count
		{
			get { return Count; }
		}

		bool IAdmExchangeUMProxyAddressModificationCollection.OverrideOldValues
		{
			get { return OverrideOldValues; }
			set { OverrideOldValues = value; }
		}

		/// <summary>
		/// A duplicate key makes InsertItem throw, so nothing is added in that case.
		/// </summary>
		public void Add(ADS_PROPERTY_OPERATION_ENUM operationArg, IAdmExchangeUMProxyAddress proxyAddressArg)
		{
			if (proxyAddressArg == null)
				throw new ArgumentNullException("proxyAddressArg");

			AdmExchangeUMProxyAddress proxyAddress = ConvertToClass(proxyAddressArg);
			Add(new AdmExchangeUMProxyAddressModificationWrapper(operationArg, proxyAddress));
		}

		void IAdmExchangeUMProxyAddressModificationCollection.Clear()
		{
			Clear();
		}

		/// <summary>
		/// Returns the concrete class with empty parts, so the caller can fill it in and pass it to
		/// Add without failing ConvertToClass.
		/// </summary>
		public IAdmExchangeUMProxyAddress CreateAddress()
		{
			return new AdmExchangeUMProxyAddress(null, null);
		}

		/// <summary>
		/// Positional access, independent of keys; the operation comes back through the out
		/// parameter together with the stored address instance.
		/// </summary>
		public IAdmExchangeUMProxyAddress GetAddress(int indexArg, out ADS_PROPERTY_OPERATION_ENUM operationArg)
		{
			AdmExchangeUMProxyAddressModificationWrapper modification = this[indexArg];
			operationArg = modification.Operation;

			return modification.Value;
		}

		/// <summary>
		/// The key is computed from the argument, so any object with the same prefix, primary flag
		/// and address text finds the entry, not just the stored instance; an unknown key makes the
		/// indexer fail.
		/// </summary>
		public ADS_PROPERTY_OPERATION_ENUM GetOperation(IAdmExchangeUMProxyAddress proxyAddressArg)
		{
			if (proxyAddressArg == null)
				throw new ArgumentNullException("proxyAddressArg");

			return this[GetKeyForItem(proxyAddressArg)].Operation;
		}

		public void SetOperation(IAdmExchangeUMProxyAddress proxyAddressArg, ADS_PROPERTY_OPERATION_ENUM operationArg)
		{
			if (proxyAddressArg == null)
				throw new ArgumentNullException("proxyAddressArg");

			this[GetKeyForItem(proxyAddressArg)].Operation = operationArg;
		}

		/// <summary>
		/// Removal goes by key and ends in RemoveItem, which unsubscribes the stored instance.
		/// </summary>
		public void Remove(IAdmExchangeUMProxyAddress proxyAddressArg)
		{
			if (proxyAddressArg == null)
				throw new ArgumentNullException("proxyAddressArg");

			Remove(GetKeyForItem(proxyAddressArg));
		}

		#endregion

		#region MultiValuedParameterModificationCollection_1 Members

		protected override MultiValuedParameterModificationCollection<AdmExchangeUMProxyAddress> CreateEmptyCollection()
		{
			return new AdmExchangeUMProxyAddressModificationCollection();
		}

		#endregion

		#region KeyedCollection_2 Members

		/// <summary>
		/// A wrapper's key is its address's key, so stored entries and lookup arguments use the
		/// same key text.
		/// </summary>
		protected override string GetKeyForItem(AdmExchangeUMProxyAddressModificationWrapper item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			return GetKeyForItem(item.Value);
		}

		/// <summary>
		/// The duplicate check runs before the base insert, so a clashing entry never enters. The
		/// event is subscribed only after a successful insert.
		/// </summary>
		protected override void InsertItem(int index, AdmExchangeUMProxyAddressModificationWrapper item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			if (Contains(GetKeyForItem(item)))
				throw new Exceptions.DirectoryComException(AdsiStrings.ErrorEmailAlreadyExistCollection, ComHresult.FromWin32(ErrorObjectAlreadyExists));

			base.InsertItem(index, item);
			item.Value.AddressChanging += ProxyAddress_AddressChanging;
		}

		protected override void SetItem(int index, AdmExchangeUMProxyAddressModificationWrapper item)
		{
			// Items are only added and removed, so the key check in InsertItem always runs.
			throw new NotSupportedException();
		}

		/// <summary>
		/// The value is read before the base removal, because afterwards the index no longer refers
		/// to this entry.
		/// </summary>
		protected override void RemoveItem(int index)
		{
			AdmExchangeUMProxyAddress address = Items[index].Value;
			base.RemoveItem(index);
			address.AddressChanging -= ProxyAddress_AddressChanging;
		}

		/// <summary>
		/// The values are copied out first because base.ClearItems empties the list; with three
		/// entries, three addresses are saved and then unsubscribed.
		/// </summary>
		protected override void ClearItems()
		{
			AdmExchangeUMProxyAddress[] addresses = new AdmExchangeUMProxyAddress[Count];
			for (int i = 0; i < Count; i++)
				addresses[i] = this[i].Value;

			base.ClearItems();

			foreach (AdmExchangeUMProxyAddress address in addresses)
				address.AddressChanging -= ProxyAddress_AddressChanging;
		}

		#endregion

		#region Private methods

		static string GetKeyForItem(IAdmExchangeProxyAddress address)
		{
			return AdmExchangeProxyAddress.ToString(address.Prefix, address.IsPrimary, address.Address);
		}

		static AdmExchangeUMProxyAddress ConvertToClass(IAdmExchangeUMProxyAddress proxyAddress)
		{
			// Only the concrete class is accepted, because the collection uses its events.
			AdmExchangeUMProxyAddress proxyAddressClass = proxyAddress as AdmExchangeUMProxyAddress;
			if (proxyAddressClass == null)
				throw new ComExceptionBuilder(AdsBadParameterHresult).CreateException();

			return proxyAddressClass;
		}

		/// <summary>
		/// The address still holds its old text here, so oldKey comes from its current state while
		/// newKey uses NewValue. A clash with a different instance throws out of the handler. When
		/// the new key equals the address's own key, the entry is simply re-keyed.
		/// </summary>
		void ProxyAddress_AddressChanging(object sender, PropertyChangingEventArgs<string> eventArgs)
		{
			AdmExchangeUMProxyAddress address = sender as AdmExchangeUMProxyAddress;
			if (address == null)
				return;

			// Re-keying keeps key lookups working after the address text changes.
			string oldKey = GetKeyForItem(address);
			string newKey = AdmExchangeProxyAddress.ToString(address.Prefix, address.IsPrimary, eventArgs.NewValue);

			if (Contains(newKey) && !object.ReferenceEquals(address, this[newKey].Value))
				throw new Exceptions.DirectoryComException(AdsiStrings.ErrorEmailAlreadyExistCollection, ComHresult.FromWin32(ErrorObjectAlreadyExists));

			ChangeItemKey(this[oldKey], newKey);
		}

		#endregion
	}
}
