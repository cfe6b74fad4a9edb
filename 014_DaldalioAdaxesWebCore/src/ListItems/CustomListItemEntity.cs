namespace Daldalio.Adaxes.Web.Core.ListItems
{
    /// <summary>
    /// Сущность <see cref="ListItem" /> с типом <see cref="ListItemEntityType.Custom" />.
    /// </summary>
    public class CustomListItemEntity
	{
		private readonly int icon;
		private readonly string displayName;
		private readonly string displayType;

		/// <summary>
		/// Создает новый экземпляр <see cref="CustomListItemEntity" />.
		/// </summary>
		/// <param name="icon">Иконка.</param>
		/// <param name="displayName">Отображаемое имя.</param>
		public CustomListItemEntity(int icon, string displayName)
			: this(icon, displayName, null)
		{
		}

		/// <summary>
		/// Создает новый экземпляр <see cref="CustomListItemEntity" />.
		/// </summary>
		/// <param name="icon">Иконка.</param>
		/// <param name="displayName">Отображаемое имя.</param>
		/// <param name="displayType">Отображаемый тип.</param>
		public CustomListItemEntity(int icon, string displayName, string displayType)
		{
			// Values are stored unchecked; displayName and displayType may be null.
			this.icon = icon;
			this.displayName = displayName;
			this.displayType = displayType;
		}

		public int Icon
		{
			get { return icon; }
		}

		public string DisplayName
		{
			get { return displayName; }
		}

		public string DisplayType
		{
			get { return displayType; }
		}

		/// <summary>
		/// Возвращает значение кастомного объекта.
		/// </summary>
		/// <returns>Значение для кастомного объекта.</returns>
		public virtual string GetValue()
		{
			// By default the value is the display name; derived types may override it.
			return DisplayName;
		}
	}
}
