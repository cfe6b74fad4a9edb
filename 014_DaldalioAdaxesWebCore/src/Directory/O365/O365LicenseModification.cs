/*
 * Describes a requested change to one license SKU: whether it is assigned and which services to
 * enable or disable. Service lists default to empty when null is passed, and the given lists are
 * held without copying. Lookups compare service names case-insensitively.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.O365
{
	using StringListReadOnly = IReadOnlyList<string>;
	using StringList = List<string>;

	public class O365LicenseModification
	{
		private string skuPartNumber;
		private bool assigned;
		private StringList enabledServices;
		private StringList disabledServices;

		public O365LicenseModification(string skuPartNumber, bool assigned,
			StringList enabledServices, StringList disabledServices)
			=> (this.skuPartNumber, this.assigned, this.enabledServices, this.disabledServices) =
				(skuPartNumber, assigned, enabledServices ?? new StringList(),
				disabledServices ?? new StringList());

		public string SkuPartNumber => skuPartNumber;

		public bool Assigned => assigned;

		/// <summary>
		/// Each call wraps the stored list in a new read-only view; callers cannot add through it.
		/// </summary>
		public StringListReadOnly EnabledServices => enabledServices.AsReadOnly();

		public StringListReadOnly DisabledServices => disabledServices.AsReadOnly();

		/// <summary>
		/// Returns true if the service is listed as enabled, false if listed as disabled, and null
		/// if it is in neither list. The enabled list is checked first, so a name in both lists
		/// gives true.
		/// </summary>
		public bool? GetServiceAssignedModification(string serviceName)
		{
			if (enabledServices.IsContains(serviceName, StringComparer.OrdinalIgnoreCase))
			{
				return true;
			}

			if (disabledServices.IsContains(serviceName, StringComparer.OrdinalIgnoreCase))
			{
				return false;
			}

			return null;
		}

		/// <summary>
		/// Gives false when any service is explicitly enabled and true when none is, e.g. enabled
		/// ["a"] gives false, and enabled [] with disabled ["b"] gives true.
		/// </summary>
		public bool GetDefaultAssignedValue()
		{
			if (enabledServices.Count > 0)
			{
				return false;
			}

			return true;
		}
	}
}
