using System;

namespace Daldalio.Adaxes.Web.Common.Core
{
    /// <summary>
    /// Предоставляет доступ к API класса <see cref="IAdaxesService"/>
    /// </summary>
    public interface IAdaxesServiceProvider
    {
        /// <summary>
        /// На основе алгоритма выбора ближайшего сервиса выбирает ближайший
        /// и возвращает класс-обёртку <see cref="IAdaxesService"/> для работы с сервиом.
        /// </summary>
        /// <returns>Интерфейс для работы с выбраным сервисом</returns>
        IAdaxesService GetNearestService();

        /// <summary>
        /// Поиск сервиса по GUID
        /// </summary>
        /// <param name="serviceId">GUID сервиса</param>
        /// <returns>Интерфейс для работы с выбраным сервисом</returns>
        IAdaxesService GetService(Guid serviceId);
    }
}
