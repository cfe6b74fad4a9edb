/*
 * Adds a Boolean column showing whether a user or inetOrgPerson account has adm-Guest set. Other
 * object types get null, and users without the property count as false. Grouping puts Yes first,
 * No second and everything else last.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
	#region VirtualColumnGuest

	internal class VirtualColumnGuest : VirtualColumn
	{
		#region Overrides

		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGuest);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.Boolean;
			}
		}

		public override string[] GetPropertiesToLoad()
		{
			return new[] { "adm-Guest" };
		}

		/// <summary>
		/// True only when the first value is a bool true. A missing property, an empty array or a
		/// non-bool value all give false.
		/// </summary>
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			if (searchResult == null)
			{
				return null;
			}

			if (!StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, "user")
			    && !StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, "inetOrgPerson"))
			{
				return null;
			}

			if (!searchResult.ContainsProperty("adm-Guest"))
			{
				return false;
			}

			object[] rawResult = (object[])searchResult.GetPropertyByName("adm-Guest").Values;
			return !CollectionExtensions.IsNullOrEmpty(rawResult) && rawResult[0] is bool && ((bool)rawResult[0]);
		}

		/// <summary>
		/// Users always produce true or false, so the Other group (order 1000) holds only rows that
		/// are not users, whose value is null.
		/// </summary>
		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			var boolValue = value as bool?;
			if (boolValue == null)
			{
				return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Other), 1000);
			}

			return boolValue.Value
				? new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGuestYes), 0)
				: new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGuestNo), 1);
		}

		#endregion
	}

	#endregion
}
