/*
 * Applies multi-valued calendar permission changes in which a permission's identity is its
 * trustee, compared by SID. The constructor indexes the current permissions by trustee.
 * GetCurrentValues turns that index into a set that compares by trustee only. An append first
 * removes any entry for the same trustee, so the new permission replaces it.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal class CalendarPermissionsModificationApplier :
		MultiValuedParameterModificationApplier<AdmExchangeCalendarPermission>
	{
		/// <summary>
		/// Keyed by trustee with the SID comparer; holds at most one permission per trustee.
		/// </summary>
		private readonly Dictionary<AdmObjectReference, AdmExchangeCalendarPermission> currentValuesMap;

		/// <summary>
		/// Permissions with a null trustee are dropped. For duplicate trustees the first one in the
		/// collection wins, and later ones are ignored rather than throwing on Add.
		/// </summary>
		public CalendarPermissionsModificationApplier(
			ICollection<AdmExchangeCalendarPermission> currentValues)
		{
			currentValuesMap = new Dictionary<AdmObjectReference, AdmExchangeCalendarPermission>(
				currentValues.Count, AdmObjectReferenceEqualityComparer.SidComparer);
			foreach (AdmExchangeCalendarPermission value in currentValues)
			{
				if ((value.TrusteeInternal != null) &&
					(!currentValuesMap.ContainsKey(value.TrusteeInternal)))
				{
					currentValuesMap.Add(value.TrusteeInternal, value);
				}
			}
		}

		/// <summary>
		/// Builds a new set on each call from the map's values, so changes to the returned set do
		/// not touch the map.
		/// </summary>
		protected override HashSet<AdmExchangeCalendarPermission> GetCurrentValues()
		{
			HashSet<AdmExchangeCalendarPermission> currentValues = new HashSet<AdmExchangeCalendarPermission>(
				new TrusteeOnlyPermissionEquilityComparer());
			foreach (KeyValuePair<AdmObjectReference, AdmExchangeCalendarPermission> keyValPair in currentValuesMap)
			{
				currentValues.Add(keyValPair.Value);
			}
			return currentValues;
		}

		/// <summary>
		/// Entries with the same trustee compare equal in this set. Removing the old one before the
		/// base handles the append lets the appended permission take its place, even when only the
		/// access rights differ.
		/// </summary>
		protected override void ApplyModification(HashSet<AdmExchangeCalendarPermission> values,
			MultiValuedParameterModification<AdmExchangeCalendarPermission> modification)
		{
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}
			if (modification == null)
			{
				throw new ArgumentNullException("modification");
			}

			if (modification.Operation == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
			{
				values.Remove(modification.Value);
			}
			base.ApplyModification(values, modification);
		}

		/// <summary>
		/// Returns the map instance itself, not a copy.
		/// </summary>
		public Dictionary<AdmObjectReference, AdmExchangeCalendarPermission> CurrentValuesMap
		{
			get { return currentValuesMap; }
		}

		/// <summary>
		/// Ignores access rights and compares only trustees by SID. Null permissions throw. A null
		/// trustee hashes to 0, and its equality is left to the SID comparer.
		/// </summary>
		private class TrusteeOnlyPermissionEquilityComparer :
			EqualityComparer<AdmExchangeCalendarPermission>
		{
			public override bool Equals(AdmExchangeCalendarPermission x, AdmExchangeCalendarPermission y)
			{
				if (x == null)
				{
					throw new ArgumentNullException("x");
				}
				if (y == null)
				{
					throw new ArgumentNullException("y");
				}

				return AdmObjectReferenceEqualityComparer.SidComparer.Equals(x.TrusteeInternal, y.TrusteeInternal);
			}

			public override int GetHashCode(AdmExchangeCalendarPermission obj)
			{
				if (obj == null)
				{
					throw new ArgumentNullException("obj");
				}
				if (obj.TrusteeInternal == null)
				{
					return 0;
				}
				return AdmObjectReferenceEqualityComparer.SidComparer.GetHashCode(obj.TrusteeInternal);
			}
		}
	}
}
