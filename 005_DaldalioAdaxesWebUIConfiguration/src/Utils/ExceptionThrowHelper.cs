using System;
using System.Configuration;
using System.Globalization;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    /// <summary>
    /// Простой класс, выделящий общую для всей конфигурации повторяющуюся
    /// логику бросания исключений определённых типов.
    /// </summary>
    public static class ExceptionThrowHelper
    {
        /// <summary>
        /// Проверяет, является ли указанный объект экземпляром определённого типа.
        /// Если нет, то выбрасывает InvalidCastException.
        /// 
        /// Используется для проверки того, что соответствующий указанному типу
        /// конфигурационный элемент является экземпляром ожидаемого типа.
        /// </summary>
        /// <param name="configElement">проверяемый объект,
        /// ожидается, что являющийся конфигурационным элементом
        /// <see cref="ConfigurationElement"/>.</param>
        /// <param name="type">тип, экземпляр которого ожидается</param>
        public static void ThrowIfFailedToCastConfigElement(object configElement, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // IsInstanceOfType is false for null, so a null element also raises
            // InvalidCastException.
            if (!type.IsInstanceOfType(configElement))
            {
                throw new 
                    InvalidCastException(string.Format(CultureInfo.CurrentCulture, Resources.Strings.ErrorFailToCastConfigurationElementTemplate, type));
            }
        }

        /// <summary>
        /// Выбрасывает исключение типа <see cref="InvalidCastException"/>,
        /// сообщение для которого создаётся на основе указанного типа ожидаемого
        /// конфигурационного элемента.
        /// </summary>
        /// <param name="type">тип конфигурационного элемента, экземпляр которого
        /// ожидается.</param>
        public static void ThrowConfigElementInvalidCastException(Type type)
        {
            // Throws on every call. Callers reach this only after their own null or type check has
            // failed.
            throw new InvalidCastException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.Strings.ErrorFailToCastConfigurationElementTemplate,
                    type));
        }

        /// <summary>
        /// Бросает исключение типа <see cref="InvalidOperationException"/>,
        /// если переданный в метод элемент конфигурации равен null.
        /// </summary>
        /// <param name="element">проверяемый элемент конфигурации</param>
        public static void ThrowIfConfigElementIsNull(ConfigurationElement element)        
        {
            if (element == null)
            {
                // The message is fixed and does not name the element type, unlike the cast errors
                // above.
                throw new InvalidOperationException(Resources.Strings.ErrorConfigurationElementNotSpecified);
            }
        }
    }
}
