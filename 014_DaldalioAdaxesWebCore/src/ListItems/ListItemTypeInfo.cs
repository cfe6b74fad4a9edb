namespace Daldalio.Adaxes.Web.Core.ListItems
{
    /// <summary>
    /// Свойства для фильтра по типу.
    /// </summary>
    public class ListItemTypeInfo
	{
		public ListItemTypeInfo(int count, ListItemEntityType entityType, object entitySubtype)
		{
			Count = count;
			EntityType = entityType;
			EntitySubtype = entitySubtype;
		}

		/// <summary>
		/// Количество элементов данного типа.
		/// </summary>
		public int Count { get; }

		/// <summary>
		/// Тип объектной сущности.
		/// </summary>
		public ListItemEntityType EntityType { get; }

		/// <summary>
		/// Тип объекта (подтип сущности).
		/// </summary>
		public object EntitySubtype { get; }

		/// <summary>
		/// Дополнительные данные для типа объекта.
		/// </summary>
		public object AdditionalData { get; set; }
	}
}
