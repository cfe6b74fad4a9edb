using Daldalio.Adaxes.Interop.Adsi.Management;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Management
{
	#region AttributeFriendlyNamesCacheItem

	/// <summary>
	/// Данные об именах атрибутов для определённого языка.
	/// </summary>
	internal class AttributeFriendlyNamesCacheItem
	{
		/// <summary>
		/// Описывает данные об имени атрибута.
		/// </summary>
		private class AttributeItem
		{
			private readonly string genericFriendlyName;
			private readonly ReadOnlyDictionary<string, string> typeSpecificFriendlyNames;

			//---------------------------------------------
			/// <summary>
			/// Создать данные для элемента на основе переданного объекта.
			/// </summary>
			/// <param name="admItem">Объект, хранящий имя атрибута, общепринятое отображаемое имя 
			/// и, возможно, список отображаемых имён для разных типов объектов.</param>
			public AttributeItem(IAdmAttributeFriendlyNames admItem)
			{
				this.genericFriendlyName = admItem.GenericFriendlyName;

				// With no type-specific entries the map stays null, and callers get null from
				// GetTypeSpecificFriendlyNames.
				if (admItem.TypeSpecificFriendlyNames.Length > 0)
				{
					var map = new Dictionary<string, string>(admItem.TypeSpecificFriendlyNames.Length,
						StringComparer.OrdinalIgnoreCase);
					foreach (var item in admItem.TypeSpecificFriendlyNames)
					{
						// Entries without a type or a name are dropped, and for a type repeated in
						// any letter case the first one wins.
						if (item == null || string.IsNullOrEmpty(item.ObjectType) ||
							string.IsNullOrEmpty(item.FriendlyName) || map.ContainsKey(item.ObjectType))
							continue;

						map.Add(item.ObjectType, item.FriendlyName);
					}

					this.typeSpecificFriendlyNames = new ReadOnlyDictionary<string, string>(map);
				}
			}

			//---------------------------------------------
			/// <summary>
			/// Получить отображаемое имя для определённого типа объекта.
			/// </summary>
			/// <param name="objectType">Тип объекта.</param>
			public string GetFriendlyName(string objectType)
			{
				string result;
				// A null or empty object type, or one with no specific entry, gets the generic
				// name, which the outer constructor ensures is non-empty.
				if (this.typeSpecificFriendlyNames != null && !string.IsNullOrEmpty(objectType) &&
					this.typeSpecificFriendlyNames.TryGetValue(objectType, out result))
					return result;

				return this.genericFriendlyName;
			}

			//---------------------------------------------
			/// <summary>
			/// Получить отображаемые имена для типов объектов.
			/// </summary>
			public IReadOnlyDictionary<string, string> GetTypeSpecificFriendlyNames()
			{
				return this.typeSpecificFriendlyNames;
			}

			//---------------------------------------------
			/// <summary>
			/// Создать объект, содержащий данные об имени атрибута.
			/// </summary>
			/// <param name="attributeName">Имя атрибута.</param>
			public IAdmAttributeFriendlyNames ToAdmItem(string attributeName)
			{
				IAdmTypeSpecificAttributeFriendlyName[] specificItems = null;
				if (this.typeSpecificFriendlyNames != null)
				{
					// The array is sized from the same read-only map it is filled from, so the
					// count and the index always match.
					specificItems = new IAdmTypeSpecificAttributeFriendlyName[typeSpecificFriendlyNames.Count];

					var index = 0;
					foreach (var pair in this.typeSpecificFriendlyNames)
					{
						specificItems[index] = new AdmTypeSpecificAttributeFriendlyName(pair.Key, pair.Value);
						index++;
					}
				}

				// specificItems stays null when there are no type-specific names, not an empty
				// array.
				return new AdmAttributeFriendlyNames(attributeName, this.genericFriendlyName, specificItems);
			}
		}

		//---------------------------------------------
		/// <summary>
		/// Данные и уникальных именах атрибутов.
		/// </summary>
		private readonly ReadOnlyDictionary<string, AttributeItem> attributesMap;

		//---------------------------------------------
		/// <summary>
		/// Создать данные на основе переданных.
		/// </summary>
		/// <param name="admItems">Переданные данные, каждый элемент которых описывает 
		/// определённый атрибут. Имена атрибутов уникальны.</param>
		public AttributeFriendlyNamesCacheItem(IAdmAttributeFriendlyNames[] admItems)
		{
			var map = new Dictionary<string, AttributeItem>(StringComparer.OrdinalIgnoreCase);

			foreach (var admItem in admItems)
			{
				// Attributes lacking a name or a generic display name are skipped; of duplicate
				// names in any case the first is kept.
				if (string.IsNullOrEmpty(admItem.AttributeName) ||
					string.IsNullOrEmpty(admItem.GenericFriendlyName) ||
					map.ContainsKey(admItem.AttributeName))
					continue;

				var item = new AttributeItem(admItem);
				map.Add(admItem.AttributeName, item);
			}

			this.attributesMap = new ReadOnlyDictionary<string, AttributeItem>(map);
		}

		//---------------------------------------------
		/// <summary>
		/// Попытаться получить отображаемое имя для атрибута с учётом типа объекта.
		/// </summary>
		/// <param name="attributeName">Имя атрибута.</param>
		/// <param name="objectType">Тип объекта. Если <c>null</c> или пустая строка, то 
		/// возвращается имя атрибута, не зависимое от типа объекта.</param>
		/// <param name="result">Результат выполнения метода. В случае успешного выполнения возвращается
		/// отображаемое имя атрибута. В противном случае всегда возвращается <c>null</c>.</param>
		/// <returns>В случае, если отображаемое имя успешно получено - возвращается <c>true</c>, иначе
		/// возвращается <c>false</c>.</returns>
		public bool TryGetFriendlyName(string attributeName, string objectType, out string result)
		{
			AttributeItem item;
			// Lookup ignores case because the map was built with OrdinalIgnoreCase.
			if (!this.attributesMap.TryGetValue(attributeName, out item))
			{
				result = null;
				return false;
			}

			result = item.GetFriendlyName(objectType);
			return true;
		}

		//---------------------------------------------
		/// <summary>
		/// Получить таблицу соответствий типам объектов для имени атрибута.
		/// </summary>
		/// <param name="attributeName">Имя атрибута.</param>
		/// <returns>Таблица соответствий типам объектов для имени атрибута. Если не найден атрибут, для которого
		/// нужно получить имя, возвращает <c>null</c>.</returns>
		public IReadOnlyDictionary<string, string> GetTypeSpecificFriendlyNames(string attributeName)
		{
			AttributeItem item;
			return this.attributesMap.TryGetValue(attributeName, out item) ? item.GetTypeSpecificFriendlyNames() : null;
		}

		//---------------------------------------------
		/// <summary>
		/// Получить данные в виде массива элементов, каждый из которых описывает определённый атрибут.
		/// </summary>
		public IAdmAttributeFriendlyNames[] ToAdmFriendlyNames()
		{
			// Order follows the dictionary's enumeration, which is not guaranteed to match the
			// input order.
			var items = new IAdmAttributeFriendlyNames[this.attributesMap.Count];

			int index = 0;
			foreach (var pair in this.attributesMap)
			{
				items[index] = pair.Value.ToAdmItem(pair.Key);
				index++;
			}

			return items;
		}
	}
	#endregion
}
