using System;

namespace Daldalio.Remoting.Lifetime {
    /// <summary>
    /// Параметры события при изменении состояния аренды.
    /// </summary>
    public class LeaseStateChangeEventArgs : EventArgs {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LeaseStateChangeEventArgs"/>.
        /// </summary>
        /// <param name="prevState">Последнее состояние объекта.</param>
        /// <param name="newState">Новое состояние объекта.</param>
        public LeaseStateChangeEventArgs(LeaseState prevState, LeaseState newState) {
            // Lease raises a change to Active on activation, from Initial or Expired, and from
            // Active to Expired on expiry; both values are fixed here.
            PrevState = prevState;
            NewState = newState;
        }

        /// <summary>
        /// Последнее состояние объекта.
        /// </summary>
        public LeaseState PrevState { get; }

        /// <summary>
        /// Новое состояние объекта.
        /// </summary>
        public LeaseState NewState { get; }
    }
}
