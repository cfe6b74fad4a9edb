using System;
using System.Threading.Tasks;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Messaging {
	/// <summary>
	/// Менеджер отправки сообщений удаленному серверу. Принимает исходящее сообщение и отправляет его на сервер.
	/// </summary>
	public abstract class ClientMessageSink : IClientMessageSink {
		private IClientMessageSink nextSink;

		/// <summary>
		/// Обработка сообщения.
		/// </summary>
		/// <param name="uri">Uri объекта, к которому обращается сообщение.</param>
		/// <param name="message">Исходящее сообщение.</param>
		/// <returns>Результирующее сообщение.</returns>
		public abstract Message ProcessMessage(string uri, Message message);

		/// <summary>
		/// Асинхронная обработка сообщения.
		/// </summary>
		/// <param name="uri">Uri объекта, к которому обращается сообщение.</param>
		/// <param name="message">Исходящее сообщение.</param>
		/// <returns>Задача, ожидающая результирующее сообщение.</returns>
		public abstract Task<Message> ProcessMessageAsync(string uri, Message message);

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
		public virtual void SetNext(IClientMessageSink sink) {
			// Null is rejected, so a link in the chain can be replaced but never cleared once set.
			ExceptionHelper.ThrowIfNull(sink, "sink");
			nextSink = sink;
		}

		/// <summary>
		/// Следующий вызываемый менеджер сообщений в цепочке ответственности.
		/// </summary>
		protected IClientMessageSink NextSink { get { return nextSink; } }

		/// <summary>
		/// Освобождает ресурсы.
		/// </summary>
		/// <param name="disposing">True, если объект явно освобождается вызывающим кодом. False - если объект освобождается GC..</param>
		protected virtual void Dispose(bool disposing) {
			// The next sink is disposed whether or not disposing is true, so disposing the head
			// sink releases the whole chain behind it.
			if (nextSink != null)
				nextSink.Dispose();
		}
	}
}
