using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using AdmExchangeProxyAddressModificationWrapper = Daldalio.Adaxes.Adsi.Exchange.MultiValuedParameterModification<Daldalio.Adaxes.Adsi.Exchange.AdmExchangeProxyAddress>;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// Represents a collection of modifications to the <see cref="AdmExchangeProxyAddress"/> elements.
	/// </summary>
	[Serializable]
	internal sealed class AdmExchangeProxyAddressModificationCollection
		: MultiValuedParameterModificationCollection<AdmExchangeProxyAddress>,
			IAdmExchangeProxyAddressModificationCollection, System.Collections.IEnumerable,
			System.Runtime.Serialization.ISerializable
	{
		bool validationEnabled;
		bool areValueReferencesAllowed;

		private const string ValidationEnabledName = "ValidationEnabled";
		private const string AreValueReferencesAllowedName = "AreValueReferencesAllowed";
		private const string OverrideOldValuesName = "OverrideOldValues";
		private const string ItemsName = "Items";

		private const int ErrorObjectAlreadyExists = 5010;
		private const int InvalidOperationHresult = unchecked((int)0x80131509);
		private const int AdsBadParameterHresult = unchecked((int)0x80005008);

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmExchangeProxyAddressModificationCollection"/> class.
		/// </summary>
		public AdmExchangeProxyAddressModificationCollection()
		{
		}

		/// <summary>
		///  Initializes a new instance of the <see cref="AdmExchangeProxyAddressModificationCollection"/> class
		///  with serialized data.
		/// </summary>
		AdmExchangeProxyAddressModificationCollection(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context
		)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			// Init adds the items back before the flags are read, so validationEnabled is still
			// false during that load and the saved primary flags are kept as they were.
			AdmExchangeProxyAddressModificationWrapper[] items =
				(AdmExchangeProxyAddressModificationWrapper[])info.GetValue(
					ItemsName,
					typeof(AdmExchangeProxyAddressModificationWrapper[])
				);

			Init(items);

			areValueReferencesAllowed = info.GetBoolean(AreValueReferencesAllowedName);
			validationEnabled = info.GetBoolean(ValidationEnabledName);
			OverrideOldValues = info.GetBoolean(OverrideOldValuesName);
		}

		#region IAdmExchangeProxyAddressModificationCollection Members

		/// <summary>
		/// Gets the number of modification operations in the collection.
		/// </summary>
		int IAdmExchangeProxyAddressModificationCollection.Count
		{
			get { return Count; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether old primary and valid values should be automatically
		/// overridden by the new values, when example primary SMTP address is added and it differs from
		/// an existing primary SMTP address.
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if old primary and valid values should be automatically overridden by the new
		/// values, when example primary SMTP address is added and it differs from an existing primary SMTP
		/// address; otherwise, <see langword="false"/>.
		/// This is helpful when the collection is changed prior to save in the following scenario:
		/// a user may either remove an existing SMTP address list, append a new SMTP address list or replace the
		/// existing SMTP address list. In each case the new primary SMTP addresses will replace the old
		/// primary SMTP addresses. The default value is <see langword="true"/>.
		/// </returns>
		bool IAdmExchangeProxyAddressModificationCollection.OverrideOldValues
		{
			get { return OverrideOldValues; }
			set { OverrideOldValues = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether references on values (e.g. on users) are specified as addresses
		/// of particular type (e.g. proxyAddress or targetAddress attribute) or as some generic address.
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if references on values (e.g. on users) are specified as addresses
		/// of particular type (e.g. proxyAddress or targetAddress attribute); <see langword="false"/> if
		/// references on values are specified as generic address, in this case,
		/// ignore <see cref="IAdmExchangeProxyAddress.IsPrimary"/> and
		/// <see cref="IAdmExchangeProxyAddress.Prefix"/> properties while setting and getting,
		/// <see cref="IAdmExchangeProxyAddress.Valid"/> should be always <see langword="false"/>, while
		/// <see cref="IAdmExchangeProxyAddress.Address"/> property should return a value in the generic format:
		/// "&lt;GenericAddressType&gt;:&lt;Value&gt;", for example "alias:john".
		/// </returns>
		bool IAdmExchangeProxyAddressModificationCollection.AreValueReferencesAllowed
		{
			get { return AreValueReferencesAllowed; }
			set { AreValueReferencesAllowed = value; }
		}

		/// <summary>
		/// Adds a new modification operation to the collection.
		/// </summary>
		/// <param name="operationArg"><see cref="ADS_PROPERTY_OPERATION_ENUM"/> value.</param>
		/// <param name="proxyAddressArg">E-mail address.</param>
		public void Add(ADS_PROPERTY_OPERATION_ENUM operationArg, IAdmExchangeProxyAddress proxyAddressArg)
		{
			if (proxyAddressArg == null)
				throw new ArgumentNullException("proxyAddressArg");

			AdmExchangeProxyAddress proxyAddress = ConvertToClass(proxyAddressArg);

			AdmExchangeProxyAddressModificationWrapper mod = new AdmExchangeProxyAddressModificationWrapper(operationArg, proxyAddress);
			Add(mod);
		}

		/// <summary>
		/// Clears all modification operations from the collection.
		/// </summary>
		void IAdmExchangeProxyAddressModificationCollection.Clear()
		{
			Clear();
		}

		/// <summary>
		/// Creates a new address of a specified type.
		/// </summary>
		/// <param name="addressTypeArg">One of the <see cref="ADM_EXCHANGE_ADDRTYPE_ENUM"/> values.</param>
		/// <param name="customPrefixArg">Custom prefix which will be used in case of
		/// <see cref="ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_CUSTOM"/> <paramref name="addressTypeArg"/>
		/// value.</param>
		/// <returns>
		/// New address of a specified type <paramref name="addressTypeArg"/>.
		/// </returns>
		public IAdmExchangeProxyAddress CreateAddress(ADM_EXCHANGE_ADDRTYPE_ENUM addressTypeArg, string customPrefixArg)
		{
			AdmExchangeProxyAddress address;

			switch (addressTypeArg)
			{
				case ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP:
					address = new AdmExchangeSmtpProxyAddress(null);
					break;
				case ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_EUM:
					address = new AdmExchangeUMProxyAddress(null, null);
					break;
				case ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_CUSTOM:
					// Only the custom type needs a prefix; the SMTP and UM types ignore
					// customPrefixArg.
					ExceptionHelper.ThrowIfNullOrEmpty(customPrefixArg, "customPrefixArg");

					address = new AdmExchangeCustomProxyAddress(customPrefixArg, null);
					break;
				default:
					throw new ArgumentOutOfRangeException("addressTypeArg");
			}

			// A new address takes the collection's current setting; addresses added later are
			// updated only when AreValueReferencesAllowed changes.
			address.AreValueReferencesAllowed = areValueReferencesAllowed;

			return address;
		}

		/// <summary>
		/// Returns an array of addresses of all types.
		/// </summary>
		/// <returns>
		/// Array of addresses of all existing types.
		/// </returns>
		public string[] GetAllPrefixes()
		{
			// Prefixes are collected without regard to case, so "SMTP" and "smtp" give one entry.
			HashSet<string> prefixes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (AdmExchangeProxyAddressModificationWrapper item in this)
				prefixes.Add(item.Value.Prefix);

			string[] array = new string[prefixes.Count];
			prefixes.CopyTo(array);

			return array;
		}

		/// <summary>
		/// Returns an e-mail address from the collection along with the operation to be performed on it.
		/// </summary>
		/// <param name="indexArg">Zero-based index of an e-mail address.</param>
		/// <param name="operationArg">ADS_PROPERTY_OPERATION_ENUM value.</param>
		/// <returns>
		/// The e-mail address along with the operation.
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="indexArg"/> is less than 0 or
		/// not less than <see cref="Count"/> of modifications in the collection.</exception>
		public IAdmExchangeProxyAddress GetAddress(int indexArg, out ADS_PROPERTY_OPERATION_ENUM operationArg)
		{
			AdmExchangeProxyAddressModificationWrapper modification = this[indexArg];
			operationArg = modification.Operation;

			return modification.Value;
		}

		/// <summary>
		/// Returns all addresses from the collection, that are of the specified type.
		/// </summary>
		/// <param name="prefixArg">Prefix of the e-mail address.</param>
		/// <returns>
		/// Array of addresses that are of specified type <paramref name="prefixArg"/>.
		/// </returns>
		public IAdmExchangeProxyAddress[] GetAddressesByPrefix(string prefixArg)
		{
			return GetAddressesByPrefix(prefixArg, null);
		}

		/// <summary>
		/// Removes an e-mail address from the collection.
		/// </summary>
		/// <param name="proxyAddressArg">E-mail address.</param>
		public void Remove(IAdmExchangeProxyAddress proxyAddressArg)
		{
			if (proxyAddressArg == null)
				throw new ArgumentNullException("proxyAddressArg");

			string key = GetKeyForItem(proxyAddressArg);
			Remove(key);
		}

		/// <summary>
		/// Gets the modification operation performed with an e-mail address.
		/// </summary>
		/// <param name="proxyAddressArg">E-mail address.</param>
		/// <returns>
		/// <see cref="ADS_PROPERTY_OPERATION_ENUM"/> value.
		/// </returns>
		public ADS_PROPERTY_OPERATION_ENUM GetOperation(IAdmExchangeProxyAddress proxyAddressArg)
		{
			if (proxyAddressArg == null)
				throw new ArgumentNullException("proxyAddressArg");

			string key = GetKeyForItem(proxyAddressArg);

			return this[key].Operation;
		}

		/// <summary>
		/// Sets modification operation performed with a specified e-mail address.
		/// </summary>
		/// <param name="proxyAddressArg">E-mail address.</param>
		/// <param name="operationArg">ADS_PROPERTY_OPERATION_ENUM value.</param>
		public void SetOperation(IAdmExchangeProxyAddress proxyAddressArg, ADS_PROPERTY_OPERATION_ENUM operationArg)
		{
			if (proxyAddressArg == null)
				throw new ArgumentNullException("proxyAddressArg");

			string key = GetKeyForItem(proxyAddressArg);

			this[key].Operation = operationArg;
		}

		#endregion

		#region System.Runtime.Serialization.ISerializable Members

		/// <summary>Gets serializable data from this instance.</summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Serialization context</param>
		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			info.AddValue(OverrideOldValuesName, OverrideOldValues);
			info.AddValue(ValidationEnabledName, validationEnabled);
			info.AddValue(AreValueReferencesAllowedName, areValueReferencesAllowed);

			AdmExchangeProxyAddressModificationWrapper[] items =
				new AdmExchangeProxyAddressModificationWrapper[Count];
			// Items are cloned so that the serialized data does not share address objects, and
			// their event handlers, with this live collection.
			for (int i = 0; i < Count; i++)
				items[i] = this[i].Clone();

			info.AddValue(ItemsName, items);
		}

		#endregion

		#region MultiValuedParameterModificationCollection_1 Members

		/// <summary>
		/// Creates a clone of an instance of <see cref="MultiValuedParameterModificationCollection_1"/> class.
		/// </summary>
		/// <returns>
		/// A clone of <see cref="MultiValuedParameterModificationCollection_1"/> instance.
		/// </returns>
		public override MultiValuedParameterModificationCollection<AdmExchangeProxyAddress> Clone()
		{
			AdmExchangeProxyAddressModificationCollection clone =
				(AdmExchangeProxyAddressModificationCollection) base.Clone();
			// Only areValueReferencesAllowed is copied here; ValidationEnabled is not copied and
			// starts as false in the clone.
			clone.areValueReferencesAllowed = this.areValueReferencesAllowed;

			return clone;
		}

		#endregion

		#region KeyedCollection_2 Members

		/// <summary>
		/// Creates a new instance of a <see cref="MultiValuedParameterModificationCollection_1"/> class
		/// of the same kind as the current.
		/// </summary>
		/// <returns>
		/// Empty instance of <see cref="MultiValuedParameterModificationCollection_1"/> class.
		/// </returns>
		/// <remarks>
		/// Use this method for cloning of <see cref="MultiValuedParameterModificationCollection_1"/>.
		/// </remarks>
		protected override MultiValuedParameterModificationCollection<AdmExchangeProxyAddress> CreateEmptyCollection()
		{
			return new AdmExchangeProxyAddressModificationCollection();
		}

		/// <summary>
		/// Gets key that uniquely identifies an item in the current instance of
		/// <see cref="AdmExchangeProxyAddressModificationCollection"/> class.
		/// </summary>
		/// <param name="item">The item in <see cref="AdmExchangeProxyAddressModificationCollection"/>.</param>
		/// <returns>
		/// The key that uniquely identifies an item in <see cref="AdmExchangeProxyAddressModificationCollection"/>.
		/// </returns>
		protected override string GetKeyForItem(AdmExchangeProxyAddressModificationWrapper item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			return GetKeyForItem(item.Value.Prefix, item.Value.IsPrimary, item.Value.Address);
		}

		/// <summary>
		/// Inserts an element into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The object to insert.</param>
		protected override void InsertItem(int index, AdmExchangeProxyAddressModificationWrapper item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			string key = GetKeyForItem(item);

			// The key is built from prefix, primary flag and address text, so adding the same
			// address twice, with the same primary flag, fails here before anything is inserted.
			if (Contains(key))
				throw new Exceptions.DirectoryComException(AdsiStrings.ErrorEmailAlreadyExistCollection, ComHresult.FromWin32(ErrorObjectAlreadyExists));

			// The item must be in the collection before the primary check, because
			// GetAddressesByPrefix and ResetIsPrimaryState only look at items already stored.
			base.InsertItem(index, item);

			if (validationEnabled)
			{
				// A primary item demotes the other addresses of its prefix; a secondary item is
				// promoted only if OverrideOldValues is set and no address of its prefix is
				// primary yet.
				if (item.Value.IsPrimary)
				{
					// Make the semantic more correct - to allow only one primary email at a time.
					// If an existing primary email will be different to a new email and additionally the flag
					// OverrideOldValues is set, we could even throw an exception here.
					ResetIsPrimaryState(item);
				}
				else
				{
					// auto-set IsPrimary = true when OverrideOldValues is set
					if (OverrideOldValues)
						if (!GetAddressesByPrefix(item.Value.Prefix).Any(x => x.IsPrimary))
							item.Value.IsPrimary = true;
				}
			}

			// Subscribing last means the primary-flag changes made above raise no events here, so
			// no key lookup runs while the item is being added.
			SubscribeAddressEvents(item.Value);
		}

		/// <summary>
		/// Replaces the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to replace.</param>
		/// <param name="item">The new value for the element at the specified index.</param>
		protected override void SetItem(int index, AdmExchangeProxyAddressModificationWrapper item)
		{
			// Replacing an item in place is refused; callers remove the item and add a new one, so
			// the key and primary checks in InsertItem always run.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Removes all elements from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			// Clearing would drop a valid primary SMTP address, so it is refused under the same
			// conditions that RemoveItem uses.
			if (validationEnabled && OverrideOldValues)
			{
				if (GetAddressesByPrefix("smtp").Any(x => x.IsPrimary && ((AdmExchangeProxyAddress)x).Valid))
					throw new Exceptions.DirectoryComException(
						AdsiStrings.ErrorRemovePrimarySmtpAddr,
						InvalidOperationHresult);
			}

			// #23240 unsubscribe
			AdmExchangeProxyAddress[] addresses = new AdmExchangeProxyAddress[Count];
			for (int i = 0; i < Count; i++)
				addresses[i] = this[i].Value;

			base.ClearItems();

			foreach (AdmExchangeProxyAddress address in addresses)
				UnsubscribedAddressevents(address);
		}

		/// <summary>
		/// Removes an element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		protected override void RemoveItem(int index)
		{
			AdmExchangeProxyAddress address = base.Items[index].Value;
			// These checks apply only when a valid primary address is removed with validation and
			// OverrideOldValues both on; every other removal goes straight to the base class.
			if (address.IsPrimary && validationEnabled && OverrideOldValues && address.Valid)
			{
				List<AdmExchangeProxyAddress> addresses = GetValidAddressesWithSamePrefix(address);

				// Remove only if there are no other primary addresses with the same prefix
				bool foundPrimary = addresses.Any(x => x.IsPrimary);

				// If no other valid address of this prefix is primary, the first valid one left is
				// promoted, except for SMTP: removing the primary SMTP address this way is
				// refused. When no other valid address of a non-SMTP prefix exists, the primary is
				// removed with no successor.
				if (!foundPrimary)	// If there are no other primary addresses with the same prefix
				{
					// We do not remove primary SMTP address if another valid secondary SMTP address doesn't exist
					if (StringComparer.OrdinalIgnoreCase.Equals(address.Prefix, "smtp"))
						throw new Exceptions.DirectoryComException(
							String.Format(System.Globalization.CultureInfo.CurrentCulture,
								AdsiStrings.ErrorRemovePrimarySmtpAddr, address.Address),
							InvalidOperationHresult);
					else if (addresses.Count > 0)
						addresses[0].IsPrimary = true;
				}
			}

			// Events are unsubscribed only after the base removal, so the checks above see the
			// address still in the collection.
			base.RemoveItem(index);
			UnsubscribedAddressevents(address);
		}

		#endregion

		public bool ValidationEnabled
		{
			get { return validationEnabled; }
			set { validationEnabled = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the references on values (e.g. on users) allowed.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if allowed; otherwise, <see langword="false"/>.
		/// </value>
		public bool AreValueReferencesAllowed
		{
			get { return areValueReferencesAllowed; }
			set
			{
				// The setting is passed on to every address held only when it really changes.
				if (areValueReferencesAllowed != value)
				{
					areValueReferencesAllowed = value;
					foreach (AdmExchangeProxyAddressModificationWrapper wrapper in this)
						wrapper.Value.AreValueReferencesAllowed = areValueReferencesAllowed;
				}
			}
		}

		/// <summary>
		/// Returns all addresses from the collection, that are of the specified type.
		/// </summary>
		/// <param name="prefixArg">Prefix of the e-mail address.</param>
		/// <param name="operationArg">ADS_PROPERTY_OPERATION_ENUM value applied to the selected addresses.</param>
		/// <returns>
		/// Array of addresses that are of specified type <paramref name="prefixArg"/>.
		/// </returns>
		public IAdmExchangeProxyAddress[] GetAddressesByPrefix(string prefixArg, ADS_PROPERTY_OPERATION_ENUM? operationArg)
		{
			// A null or empty prefix is refused, because no address could match it.
			ExceptionHelper.ThrowIfNullOrEmpty(prefixArg, "prefixArg");

			List<IAdmExchangeProxyAddress> result = new List<IAdmExchangeProxyAddress>();
			foreach (AdmExchangeProxyAddressModificationWrapper modification in this)
			{
				// this function should be case insensitive
				if (StringComparer.OrdinalIgnoreCase.Equals(prefixArg, modification.Value.Prefix))
				{
					// A null operation matches every operation; a value selects only modifications
					// with that operation.
					if (!(operationArg.HasValue) || operationArg.Value == modification.Operation)
						result.Add(modification.Value);
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Extracts UM addresses from the collection.
		/// </summary>
		/// <param name="primaryAddress">An object representing primary address with customData.</param>
		/// <param name="additionalAddresses">An object representing array of addresses with customData.</param>
		public void ExtractUMAddresses(out AdmExchangeUMProxyAddress primaryAddress,
			out AdmExchangeUMProxyAddress[] additionalAddresses)
		{
			primaryAddress = null;
			List<AdmExchangeUMProxyAddress> resultList = new List<AdmExchangeUMProxyAddress>();

			foreach (AdmExchangeProxyAddressModificationWrapper modification in this)
			{
				if (modification.Value.AddressType == ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_EUM)
				{
					// shallow copy
					AdmExchangeUMProxyAddress tmp = (AdmExchangeUMProxyAddress)modification.Value.Clone();
					if (tmp.IsPrimary)
					{
						primaryAddress = tmp;
						continue;
					}

					resultList.Add(tmp);
				}
			}

			additionalAddresses = resultList.ToArray();
		}

		#region Private methods

		void SubscribeAddressEvents(AdmExchangeProxyAddress address)
		{
			address.IsPrimaryChanging += Address_IsPrimaryChanging;
			address.IsPrimaryChanged += ProxyAddress_IsPrimaryChanged;
			address.AddressChanging += ProxyAddress_AddressChanging;
		}

		void UnsubscribedAddressevents(AdmExchangeProxyAddress address)
		{
			address.IsPrimaryChanging -= Address_IsPrimaryChanging;
			address.IsPrimaryChanged -= ProxyAddress_IsPrimaryChanged;
			address.AddressChanging -= ProxyAddress_AddressChanging;
		}

		void ResetIsPrimaryState(AdmExchangeProxyAddressModificationWrapper newModification)
		{
			IAdmExchangeProxyAddress[] addresses;
			// With OverrideOldValues every address of the prefix is demoted; without it only those
			// under the same operation are, so an address being removed and one being added can
			// both stay primary.
			if (OverrideOldValues)
				addresses = GetAddressesByPrefix(newModification.Value.Prefix);
			else
				addresses = GetAddressesByPrefix(newModification.Value.Prefix, newModification.Operation);

			foreach (IAdmExchangeProxyAddress address in addresses)
			{
				// The new primary is compared by reference, so an equal but separate address
				// object is still demoted.
				if (!Object.ReferenceEquals(newModification.Value, address))
					address.IsPrimary = false;
			}
		}

		static string GetKeyForItem(IAdmExchangeProxyAddress address)
		{
			return GetKeyForItem(address.Prefix, address.IsPrimary, address.Address);
		}

		static string GetKeyForItem(string prefix, bool isPrimary, string address)
		{
			return AdmExchangeProxyAddress.ToString(prefix, isPrimary, address);
		}

		/// <summary>
		/// Returns all valid addresses with same prefix
		/// </summary>
		/// <param name="address">Address whose prefix is matched; it is not included in the result</param>
		List<AdmExchangeProxyAddress> GetValidAddressesWithSamePrefix(AdmExchangeProxyAddress address)
		{
			List<AdmExchangeProxyAddress> addresses = new List<AdmExchangeProxyAddress>();
			foreach (AdmExchangeProxyAddressModificationWrapper item in this)
			{
				// The address is compared by reference to leave out the one being checked; only
				// valid addresses of the same prefix are returned, compared without regard to
				// case.
				if ((object)item.Value == (object)address)
					continue;

				if (item.Value.Valid && StringComparer.OrdinalIgnoreCase.Equals(item.Value.Prefix, address.Prefix))
					addresses.Add(item.Value);
			}

			return addresses;
		}

		static AdmExchangeProxyAddress ConvertToClass(IAdmExchangeProxyAddress proxyAddress)
		{
			// Only the concrete class is accepted, because the collection uses its events and
			// Valid flag; any other implementation fails with a bad-parameter COM error.
			AdmExchangeProxyAddress proxyAddressClass = proxyAddress as AdmExchangeProxyAddress;
			if (!(proxyAddress is AdmExchangeProxyAddress))
				throw new ComExceptionBuilder(AdsBadParameterHresult).CreateException();

			return proxyAddressClass;
		}

		#endregion Private methods

		#region Events subscription
		void Address_IsPrimaryChanging(object sender, PropertyChangingEventArgs<bool> args)
		{
			AdmExchangeProxyAddress address = sender as AdmExchangeProxyAddress;
			if (address == null)
				return;

			// Only a demotion is checked; setting a primary flag is always allowed here, and
			// demoting the last primary of a prefix is refused when OverrideOldValues is set.
			if (!args.NewValue && OverrideOldValues)
			{
				List<AdmExchangeProxyAddress> addresses = GetValidAddressesWithSamePrefix(address);
				if (!addresses.Any(x => x.IsPrimary))
					throw new Exceptions.DirectoryComException(AdsiStrings.ErrorAddrSetSecondary,
						InvalidOperationHresult);
			}
		}

		void ProxyAddress_IsPrimaryChanged(object sender, EventArgs eventArgs)
		{
			AdmExchangeProxyAddress address = sender as AdmExchangeProxyAddress;
			if (address == null)
				return;

			// The key contains the primary flag, and this runs after the flag has changed, so the
			// lookup uses the new flag; if the stored key still holds the old flag, this lookup
			// fails.
			AdmExchangeProxyAddressModificationWrapper wrapper = this[GetKeyForItem(address)];
			if (address.IsPrimary)
				ResetIsPrimaryState(wrapper);
		}

		void ProxyAddress_AddressChanging(object sender, PropertyChangingEventArgs<string> eventArgs)
		{
			AdmExchangeProxyAddress address = sender as AdmExchangeProxyAddress;
			if (address == null)
				return;

			// The old key comes from the address as it is now, and the new key reuses its prefix
			// and primary flag with the new address text.
			string oldKey = GetKeyForItem(address);
			string newKey = GetKeyForItem(address.Prefix, address.IsPrimary, eventArgs.NewValue);

			if (Contains(newKey))
			{
				AdmExchangeProxyAddressModificationWrapper modificationWrapper = this[newKey];

				// if the value of the wrapper with the same key as in new address is not the instance of the current
				// AdmExchangeProxyAddress that changes the address, we have the duplicate address here.
				if (!object.ReferenceEquals(address, modificationWrapper.Value))
					throw new Exceptions.DirectoryComException(AdsiStrings.ErrorEmailAlreadyExistCollection, ComHresult.FromWin32(ErrorObjectAlreadyExists));
			}

			// Re-keying keeps key lookups such as Remove, GetOperation and SetOperation working
			// after an address text changes.
			ChangeItemKey(this[oldKey], newKey);
		}
		#endregion Events subscription
	}
}
