using System;
using System.Collections.Generic;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Messaging {
    /// <summary>
    /// Базовый класс сообщения для общения клиента и сервера.
    /// </summary>
    [Serializable]
    public abstract class Message {
        /// <summary>
        /// Свойства сообщения.
        /// </summary>
        private IDictionary<string, object> properties;

        /// <summary>
        /// Свойства сообщения.
        /// </summary>
        public IDictionary<string, object> Properties {
            // The dictionary is created on first access through Properties only; GetProperty reads
            // the field, so lookups on an empty message allocate nothing.
            get {
                if (properties == null) {
                    properties = new Dictionary<string, object>(StringComparer.Ordinal);
                }
                return properties;
            }
        }

        /// <summary>
        /// Получение значения свойства по имени.
        /// </summary>
        /// <typeparam name="T">Тип значения.</typeparam>
        /// <param name="name">Имя свойства.</param>
        /// <returns>Значение свойства.</returns>
        public T GetProperty<T>(string name) {
            ExceptionHelper.ThrowIfNull(name, "name");

            object temp;
            if (properties == null || !properties.TryGetValue(name, out temp)) {
                return default(T);
            }
            // A missing name gives default(T); a stored value of another type throws
            // InvalidCastException.
            return (T)temp;
        }

        /// <summary>
        /// Установка значения свойства сообщения.
        /// </summary>
        /// <typeparam name="T">Тип параметра.</typeparam>
        /// <param name="name">Имя свойства.</param>
        /// <param name="value">Новое значение.</param>
        public void SetProperty<T>(string name, T value) {
            ExceptionHelper.ThrowIfNull(name, "name");
            // An existing value under the same name is overwritten.
            Properties[name] = value;
        }

        /// <summary>
        /// Копирование свойств текущего сообщения в другое.
        /// </summary>
        /// <param name="destination">Сообщение назначения.</param>
        /// <param name="names">Имена свойств для копирования.</param>
        public void CopyPropertiesTo(Message destination, params string[] names) {
            ExceptionHelper.ThrowIfNull(destination, "destination");
            ExceptionHelper.ThrowIfNull(names, "names");

            // A name absent here is removed from the destination, so afterwards the destination
            // matches this message for every listed name.
            foreach (string name in names) {
                object val;
                if (Properties.TryGetValue(name, out val)) {
                    destination.SetProperty(name, val);
                } else {
                    destination.Properties.Remove(name);
                }
            }
        }
    }
}
