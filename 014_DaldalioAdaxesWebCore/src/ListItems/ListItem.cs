using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Web.Core.ListItems
{
    /// <summary>
    /// Элемент списка.
    /// </summary>
    public class ListItem
	{
		private readonly int id;
		private readonly ListItemEntityType entityType;
		private readonly object entity;
		private ListItemStyle style;

		/// <summary>
		/// Создает новый экземпляр <see cref="ListItem" />.
		/// </summary>
		/// <param name="id">Идентификатор элемента, уникальный в пределах списка.</param>
		/// <param name="entityType">Тип объектной сущности.</param>
		/// <param name="entity">Объектная сущность.</param>
		/// <param name="style">Стиль отдельного элемента.</param>
		public ListItem(int id, ListItemEntityType entityType, object entity, ListItemStyle style)
		{
			// Entity must be non-null; the equality comparer relies on this when it hashes the
			// entity.
			if (entity == null)
			{
				throw new ArgumentNullException("entity");
			}

			this.id = id;
			this.entityType = entityType;
			this.entity = entity;
			this.style = style;
		}

		public int Id
		{
			get { return id; }
		}

		public ListItemEntityType EntityType
		{
			get { return entityType; }
		}

		public object Entity
		{
			get { return entity; }
		}

		public ListItemStyle Style
		{
			get { return style; }
			// Style is the only mutable state, so it can change after the item has been built.
			set { style = value; }
		}
	}
}
