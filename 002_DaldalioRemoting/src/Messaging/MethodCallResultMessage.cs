using System;

namespace Daldalio.Remoting.Messaging {
    /// <summary>
    /// Сообщение результата вызова метода.
    /// </summary>
    [Serializable]
    public class MethodCallResultMessage : Message {
        /// <summary>
        /// Возвращаемое значение метода.
        /// </summary>
        public object ReturnValue { get; set; }

        /// <summary>
        /// Исключение, если возникло при вызове.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Результирующие параметры метода.
        /// </summary>
        public MethodCallOutParameter[] OutParameters { get; set; }
    }
}
