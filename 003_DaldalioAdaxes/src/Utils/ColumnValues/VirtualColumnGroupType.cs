/*
 * Adds a column showing either the full type or only the scope of a group, chosen by the onlyScope
 * constructor flag. Both on-premises groups (ADS_GROUP_TYPE_ENUM flags) and Azure AD groups
 * (AzureADGroupType) are handled. The raw value is a GroupTypeValue. Display text, sorting and
 * grouping all branch on onlyScope and on which of its OnPremise and Azure parts is set. The class
 * is its own IComparer, which sorts by the localized display text. Separate numeric weights are
 * used only to order the value groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
	#region VirtualColumnGroupType
	/// <summary>
	/// A virtual column that shows the group type or scope.
	/// The value is a <see cref="GroupTypeValue"/> object
	/// and is converted to a string in FormatValue.
	/// </summary>
	internal class VirtualColumnGroupType : VirtualColumn, IComparer, IComparer<GroupTypeValue?>
	{
		/// <summary>
		/// Weights for ordering groups of on-premises groups. Scope weight is OnPremise (100) plus
		/// Local 0, Global 1 or Universal 2. Type weight adds 0 for security groups or Distribution
		/// (3). This gives Local Security 100, Global Security 101, Universal Security 102, Local
		/// Distribution 103, Global Distribution 104 and Universal Distribution 105.
		/// </summary>
		private enum GroupTypeWeight
		{
			Local,
			Global,
			Universal,
			Distribution,
			OnPremise = 100
		}

		/// <summary>
		/// When true, the column shows, sorts and groups by on-premises scope alone; Azure groups
		/// then have no scope text and no group.
		/// </summary>
		private readonly bool onlyScope;

		#region IComparer

		private const int xLessY = -1;
		private const int xEqualY = 0;
		private const int xGreaterY = 1;

		/// <summary>
		/// Nulls and values that are not GroupTypeValue sort after real values. A
		/// non-GroupTypeValue object becomes null through the as cast, so two such objects compare
		/// as equal.
		/// </summary>
		public int Compare(object x, object y)
		{
			if (x == null && y == null)
			{
				return xEqualY;
			}

			if (x == null)
			{
				return xGreaterY;
			}

			if (y == null)
			{
				return xLessY;
			}

			GroupTypeValue? valueX = x as GroupTypeValue?;
			GroupTypeValue? valueY = y as GroupTypeValue?;

			return Compare(valueX, valueY);
		}

		/// <summary>
		/// A value with neither OnPremise nor Azure set counts as null. Real values are compared
		/// ordinally by their localized display text, with empty text sorted last. In scope mode,
		/// for example, every Azure group has empty text and falls to the end.
		/// </summary>
		public int Compare(GroupTypeValue? x, GroupTypeValue? y)
		{
			bool xIsNull = IsNull(x);
			bool yIsNull = IsNull(y);

			if (xIsNull && yIsNull)
			{
				return xEqualY;
			}

			if (xIsNull)
			{
				return xGreaterY;
			}

			if (yIsNull)
			{
				return xLessY;
			}

			string xValue = GetDisplayValue(x.Value);
			string yValue = GetDisplayValue(y.Value);
			if (String.IsNullOrEmpty(xValue) && String.IsNullOrEmpty(yValue))
			{
				return xEqualY;
			}

			if (String.IsNullOrEmpty(xValue))
			{
				return xGreaterY;
			}

			if (String.IsNullOrEmpty(yValue))
			{
				return xLessY;
			}

			return String.CompareOrdinal(xValue, yValue);
		}

		#endregion IComparer

		public VirtualColumnGroupType(bool onlyScope)
		{
			this.onlyScope = onlyScope;
		}

		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(this.onlyScope
					? InjectableResourceId.AdaxesVirtualColumnGroupScope
					: InjectableResourceId.AdaxesVirtualColumnGroupType
				);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.Unknown;
			}
		}

		public override string[] GetPropertiesToLoad()
		{
			return GroupTypeValue.GetPropertiesToLoad();
		}

		/// <summary>
		/// Every row gets a GroupTypeValue regardless of object type; values that have neither part
		/// set are treated as null by the comparer.
		/// </summary>
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			return new GroupTypeValue(searchResult);
		}

		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			if (value is GroupTypeValue)
			{
				var groupType = (GroupTypeValue)value;
				return onlyScope ? GetColumnValueGroupForScope(groupType) : GetColumnValueGroupForType(groupType);
			}

			return null;
		}

		public override string FormatValue(object value)
		{
			return GetDisplayValue(value);
		}

		public override IComparer ValueComparer
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// The same text feeds both FormatValue and Compare, so sort order follows exactly what the
		/// user sees.
		/// </summary>
		private string GetDisplayValue(object value)
		{
			if (value is GroupTypeValue)
			{
				var groupType = (GroupTypeValue)value;
				return this.onlyScope ? GetScope(groupType) : GetType(groupType);
			}

			return String.Empty;
		}

		private static bool IsNull(GroupTypeValue? x)
		{
			return (x == null) || (x.Value.OnPremise == null && x.Value.Azure == null);
		}

		/// <summary>
		/// An on-premises group reads as scope then type, such as "Global Security". An Azure group
		/// shows only its Azure kind name, and OnPremise takes precedence when both parts are set.
		/// </summary>
		private static string GetType(GroupTypeValue value)
		{
			if (value.OnPremise != null)
			{
				return GetOnPremScope(value.OnPremise.Value) + " " + GetOnPremType(value.OnPremise.Value);
			}
			if (value.Azure != null)
			{
				return GetAzureScope(value.Azure.Value);
			}
			return string.Empty;
		}

		private static string GetScope(GroupTypeValue value)
		{
			if (value.OnPremise != null)
			{
				return GetOnPremScope(value.OnPremise.Value);
			}
			return string.Empty;
		}

		/// <summary>
		/// The flags are tested in the order Global, Local, Universal, and the first set bit wins.
		/// If none is set, the text is NotAvailable.
		/// </summary>
		private static string GetOnPremScope(ADS_GROUP_TYPE_ENUM groupType)
		{
			InjectableResourceId scopeResourceId;
			if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
			{
				scopeResourceId = InjectableResourceId.Global;
			}
			else if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
			{
				scopeResourceId = InjectableResourceId.Local;
			}
			else if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
			{
				scopeResourceId = InjectableResourceId.Universal;
			}
			else
			{
				scopeResourceId = InjectableResourceId.NotAvailable;
			}
			return LocalizationContext.Current.GetString(scopeResourceId);
		}

		/// <summary>
		/// Any group without the security-enabled bit is reported as a distribution group.
		/// </summary>
		private static string GetOnPremType(ADS_GROUP_TYPE_ENUM groupType)
		{
			InjectableResourceId typeResourceId = (groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0
				? InjectableResourceId.Security
				: InjectableResourceId.Distribution;
			return LocalizationContext.Current.GetString(typeResourceId);
		}

		private static string GetAzureScope(AzureADGroupType groupType)
		{
			InjectableResourceId scopeResourceId;
			switch (groupType)
			{
				case AzureADGroupType.Microsoft365:
					scopeResourceId = InjectableResourceId.Microsoft365;
					break;
				case AzureADGroupType.MailEnabledSecurity:
					scopeResourceId = InjectableResourceId.MailEnabledSecurity;
					break;
				case AzureADGroupType.Security:
					scopeResourceId = InjectableResourceId.Security;
					break;
				case AzureADGroupType.Distribution:
					scopeResourceId = InjectableResourceId.Distribution;
					break;
				default:
					scopeResourceId = InjectableResourceId.Unknown;
					break;
			}
			return LocalizationContext.Current.GetString(scopeResourceId);
		}

		/// <summary>
		/// The scope bits are tested in the same order as in GetOnPremScope, so each weight matches
		/// its label. A group with no scope bit gets 1000 instead of 100-plus, which places it
		/// after all on-premises scopes.
		/// </summary>
		private static int GetOnPremScopeWeight(ADS_GROUP_TYPE_ENUM groupType)
		{
			int groupTypeWeight = (int)GroupTypeWeight.OnPremise;
			if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
			{
				groupTypeWeight += (int)GroupTypeWeight.Global;
			}
			else if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
			{
				groupTypeWeight += (int)GroupTypeWeight.Local;
			}
			else if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
			{
				groupTypeWeight += (int)GroupTypeWeight.Universal;
			}
			else
			{
				groupTypeWeight = 1000; // Put not-available at the end
			}
			return groupTypeWeight;
		}

		private static int GetOnPremTypeWeight(ADS_GROUP_TYPE_ENUM groupType)
		{
			return (groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0
				? 0
				: (int)GroupTypeWeight.Distribution; // Security, then Distribution
		}

		/// <summary>
		/// Only on-premises groups have a scope group; Azure-only values get null.
		/// </summary>
		private static ColumnValueGroup? GetColumnValueGroupForScope(GroupTypeValue value)
		{
			if (value.OnPremise != null)
			{
				return new ColumnValueGroup(GetOnPremScope(value.OnPremise.Value), GetOnPremScopeWeight(value.OnPremise.Value));
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// The group order is the scope weight plus the type weight. A group with no scope bit and
		/// no security bit would get 1003, for example. Azure groups use the numeric value of their
		/// AzureADGroupType member as the order.
		/// </summary>
		private static ColumnValueGroup? GetColumnValueGroupForType(GroupTypeValue value)
		{
			if (value.OnPremise != null)
			{
				return new ColumnValueGroup(GetOnPremScope(value.OnPremise.Value) + " " + GetOnPremType(value.OnPremise.Value), GetOnPremScopeWeight(value.OnPremise.Value) + GetOnPremTypeWeight(value.OnPremise.Value));
			}
			else if (value.Azure != null)
			{
				return new ColumnValueGroup(GetAzureScope(value.Azure.Value), (int)value.Azure.Value);
			}
			else
			{
				return null;
			}
		}
	}
	#endregion VirtualColumnGroupType
}
