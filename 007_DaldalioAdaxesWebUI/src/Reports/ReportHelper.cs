/*
 * Shared filter helpers for reports. One helper turns a list of objectGuid values into an OR
 * filter, optionally capped at a size limit. The other builds a mail-attribute filter split on one
 * flag bit. AccountNeverExpires holds long.MaxValue for callers.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	internal static class ReportHelper
	{
		#region Constants

		public const long AccountNeverExpires = long.MaxValue;

		#endregion Constants

		#region public methods

		public static string BuildSearchFilterFromGuids(IList<byte[]> userGuids,
			bool checkGridSizeLimit, int sizeLimit)
		{
			// An empty list returns the negation of (objectClass=*), which matches nothing, since
			// every directory entry has an objectClass. A null list throws on Count.
			if (userGuids.Count == 0)
			{
				// Just to make sure nothing is displayed
				return FilterBuilder.CreateNegation("(objectClass=*)");
			}

			StringBuilder filter = new StringBuilder();
			// With the limit on, for example 5 GUIDs and sizeLimit 3, only indexes 2, 1 and 0 are
			// added, in that descending order. A sizeLimit of 0 or less skips the loop and returns
			// an empty string.
			int itemsToDisplay = checkGridSizeLimit ?
				Math.Min(sizeLimit, userGuids.Count) : userGuids.Count;

			if (itemsToDisplay > 0)
			{
				filter.Append("(|");
				for (int i = itemsToDisplay - 1; i >= 0; i--)
				{
					filter.Append(FilterBuilder.Create("objectGuid",
						userGuids[i]));
				}
				filter.Append(")");
			}

			return filter.ToString();
		}

		#endregion public methods

		#region public behavior properties

		public static string BuildActiveSyncStateReport(bool enabled)
		{
			#region filter building logic

			/* Simpler ActiveSync enabled report:
				(&(objectClass=user)
				(mailNickname=*)
				(msExchHomeServerName=*)
				(msExchVersion=*)
				(!(msExchOmaAdminWirelessEnable:1.2.840.113556.1.4.804:=4)))
			   Simpler ActiveSync disabled report:
				(&(objectClass=user)
				(mailNickname=*)
				(msExchHomeServerName=*)
				(msExchVersion=*)
				(msExchOmaAdminWirelessEnable:1.2.840.113556.1.4.804:=4))
			 */
			StringBuilder filter = new StringBuilder();
			filter.Append("(&");

			filter.Append(FilterBuilder.CreateObjectTypesFilter(new string[] {
				"user",
				"inetOrgPerson"
			}));

			filter.Append(FilterBuilder.Create("mailNickname", "*", true));
			filter.Append(FilterBuilder.Create("msExchHomeServerName",
				"*", true));
			filter.Append(FilterBuilder.Create("msExchVersion", "*", true));

			string enabledFlagFilter = FilterBuilder.CreateBitAndMatch(
				"msExchOmaAdminWirelessEnable",
				4);

			// When enabled is true, the filter appends the negation of the flag-4 match, so
			// accounts without that bit count as enabled. When it is false, the filter appends the
			// match itself.
			if (enabled)
			{
				filter.Append(FilterBuilder.CreateNegation(enabledFlagFilter));
			}
			else
			{
				filter.Append(enabledFlagFilter);
			}

			filter.Append(")");
			return filter.ToString();
			#endregion
		}

		#endregion public behavior properties
	}
}
