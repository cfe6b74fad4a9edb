using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting;

namespace Daldalio.Adaxes.Management
{
	//--------------------------------------------------
	/// <summary>
	/// Тиражируемый между доменами объект, распространяющий данные об отображаемых именах атрибутов.
	/// </summary>
	public class AttributeFriendlyNamesProvider : MarshalByRefObjectBase, IRemoteObjectProvider<IAttributeFriendlyNamesProvider>, IAttributeFriendlyNamesProvider
	{
		/// <summary>
		/// Объект-поставщик по умолчанию.
		/// </summary>
		private static readonly AttributeFriendlyNamesProvider instance = new AttributeFriendlyNamesProvider();

		//--------------------------------------------------
		/// <summary>
		/// Получить текущий USN кэша.
		/// </summary>
		public long GetUsnChanged()
		{
			// Goes through the process-wide cache, so remote callers see the same USN as local
			// code and may trigger a reload.
			return AttributeFriendlyNamesCache.Instance.GetUsnChanged();
		}

		//--------------------------------------------------
		/// <summary>
		/// Получить отображаемые имена атрибутов для определённого языка.
		/// </summary>
		/// <param name="language">Язык.</param>
		/// <returns>Если для указанного языка не нашлось отображаемых имён, то возвращается <c>null</c>.
		/// Иначе - массив данных, в котором каждый элемент содержит имя атрибута, отображаемое имя по умолчанию,
		/// и, возможно, отображаемые имена, зависящие от типов объектов.</returns>
		public IAdmAttributeFriendlyNames[] GetFriendlyNames(string language)
		{
			// Empty language is rejected; unlike the local lookup there is no culture default or
			// fallback to "eng" here.
			ExceptionHelper.ThrowIfNullOrEmpty(language, "language");
			var item = AttributeFriendlyNamesCache.Instance.GetItem(language);
			// Items are rebuilt as new objects on each call, so remote callers never hold the
			// cache's own dictionaries.
			return item == null ? null : item.ToAdmFriendlyNames();
		}

		#region IRemoteObjectProvider<...> implementation

		IAttributeFriendlyNamesProvider IRemoteObjectProvider<IAttributeFriendlyNamesProvider>.GetInstance()
		{
			return GetInstance();
		}

		#endregion

		//--------------------------------------------------
		/// <summary>
		/// Получить время жизни удалённого объекта.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			// Without this the remoting lease would expire and a shared singleton would be
			// disconnected from other domains.
			return null; // Означает бесконечное время жизни.
		}

		//--------------------------------------------------
		/// <summary>
		/// Получить объект-поставщик по умолчанию.
		/// </summary>
		public static IAttributeFriendlyNamesProvider GetInstance()
		{
			return AttributeFriendlyNamesProvider.instance;
		}
	}
}
