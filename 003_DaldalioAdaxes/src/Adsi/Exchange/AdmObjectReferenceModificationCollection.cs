/*
 * Keeps a list of object-reference modifications, each pairing an ADS_PROPERTY_OPERATION_ENUM with
 * an AdmObjectReference, behind IAdmObjectReferenceModificationCollection. Entries are keyed by
 * the reference's Identifier. Every lookup, update and removal by reference derives that key
 * through the static GetKeyForItem. Add copies incoming references into new AdmObjectReference
 * instances, and GetItem hands out clones, so callers never hold the stored objects.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// A collection of <see cref="AdmObjectReference"/>
	/// which can be accessed through the <see cref="IAdmObjectReferenceModificationCollection"/> interface.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	[Serializable]
	internal class AdmObjectReferenceModificationCollection : 
		MultiValuedParameterModificationCollection<AdmObjectReference>, IAdmObjectReferenceModificationCollection
	{
		#region IAdmObjectReferenceModificationCollection Members.

		/// <summary>
		/// Explicit implementation that forwards to the base Count, so the interface and the class
		/// report the same number.
		/// </summary>
		int IAdmObjectReferenceModificationCollection.Count
		{
			get
			{
				return this.Count;
			}
		}

		public void Add
			(ADS_PROPERTY_OPERATION_ENUM operationArg, IAdmObjectReference objectReferenceArg)
		{
			if (objectReferenceArg == null)
				throw new ArgumentNullException("objectReferenceArg");

			// The caller's reference is wrapped in a new AdmObjectReference first, so later
			// changes to the caller's object do not alter what is stored.
			AdmObjectReference objectReference = new AdmObjectReference(objectReferenceArg);
			MultiValuedParameterModification<AdmObjectReference> item =
				new MultiValuedParameterModification<AdmObjectReference>(operationArg, objectReference);
			Add(item);
		}

		void IAdmObjectReferenceModificationCollection.Clear()
		{
			this.Clear();
		}

		public IAdmObjectReference GetItem(int indexArg, out ADS_PROPERTY_OPERATION_ENUM operationArg)
		{
			MultiValuedParameterModification<AdmObjectReference> i = this[indexArg];
			operationArg = i.Operation;
			// The value is cloned, so edits by the caller cannot change the stored entry or its
			// key.
			return (IAdmObjectReference)i.Value.Clone();
		}

		public ADS_PROPERTY_OPERATION_ENUM GetOperation
			(IAdmObjectReference objectReferenceArg)
		{
			if (objectReferenceArg == null)
				throw new ArgumentNullException("objectReferenceArg");

			// The key comes from the Identifier, so a different instance with the same Identifier
			// finds the same entry.
			string key = GetKeyForItem(objectReferenceArg);
			return this[key].Operation;
		}

		public void SetOperation
			(IAdmObjectReference objectReferenceArg, ADS_PROPERTY_OPERATION_ENUM operationArg)
		{
			if (objectReferenceArg == null)
				throw new ArgumentNullException("objectReferenceArg");

			string key = GetKeyForItem(objectReferenceArg);
			this[key].Operation = operationArg;
		}
		
		public void Remove(IAdmObjectReference objectReferenceArg)
		{
			if (objectReferenceArg == null)
				throw new ArgumentNullException("objectReferenceArg");

			string key = GetKeyForItem(objectReferenceArg);
			base.Remove(key);
		}

		#endregion IAdmObjectReferenceModificationCollection Members.
		#region MultiValuedParameterModificationCollection Members.
		
		/// <summary>
		/// Supplies an empty instance of this concrete type, so any collection built through this
		/// hook still exposes IAdmObjectReferenceModificationCollection.
		/// </summary>
		protected override MultiValuedParameterModificationCollection<AdmObjectReference> CreateEmptyCollection()
		{
			return new AdmObjectReferenceModificationCollection();
		}

		/// <summary>
		/// Both overloads end at the static helper, so keys for stored items and for lookup
		/// arguments are computed the same way.
		/// </summary>
		protected override string GetKeyForItem(MultiValuedParameterModification<AdmObjectReference> item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			return GetKeyForItem(item.Value);
		}

		#endregion MultiValuedParameterModificationCollection Members.
		#region Private/internal helpers.

		private static string GetKeyForItem(IAdmObjectReference objectReference)
		{
			return AdmObjectReference.ToAdmObjectReference(objectReference).Identifier;
		}
		
		#endregion Private/internal helpers.
	}
}
