using System;
using System.Threading.Tasks;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Messaging {
	/// <summary>
	/// Менеджер отправки сообщений клиентам. Принимает входящее сообщение и обрабатывает его.
	/// </summary>
	public abstract class ServerMessageSink : IServerMessageSink {
		private IServerMessageSink nextSink;


		/// <summary>
		/// Обработка сообщения.
		/// </summary>
		/// <param name="message">Входящее сообщение.</param>
		/// <returns>Результирующее сообщение.</returns>
		public abstract Task<Message> ProcessMessage(Message message);

        /// <summary>
		/// Освобождает ресурсы.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Установка следующего вызываемого менеджера сообщений в цепочке ответственности.
		/// </summary>
		/// <param name="sink">Следующий вызываемый менеджер сообщений.</param>
		public virtual void SetNext(IServerMessageSink sink) {
			// Null is rejected, so a link can be replaced but never cleared.
			ExceptionHelper.ThrowIfNull(sink, "sink");
			nextSink = sink;
		}

		/// <summary>
		/// Следующий вызываемый менеджер сообщений в цепочке ответственности.
		/// </summary>
		protected IServerMessageSink NextSink { get { return nextSink; } }

		/// <summary>
		/// Освобождает ресурсы.
		/// </summary>
		/// <param name="disposing">True, если объект явно освобождается вызывающим кодом. False - если объект освобождается GC.</param>
		protected virtual void Dispose(bool disposing) {
			// The next sink is released only on explicit disposal, not when called with disposing
			// set to false.
			if (disposing) {
				if (nextSink != null)
					nextSink.Dispose();
			}
		}
	}
}
