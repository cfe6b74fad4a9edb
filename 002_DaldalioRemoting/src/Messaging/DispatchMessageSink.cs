using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Remoting.Lifetime;
using Daldalio.Remoting.Resources;

namespace Daldalio.Remoting.Messaging {
	/// <summary>
	/// Менеджер отправки сообщений, вызывающий методы локальных объектов.
	/// </summary>
	internal class DispatchMessageSink : ServerMessageSink {
		/// <summary>
		/// Максимальное количество потоков, которое разрешает использовать ThreadPool.
		/// </summary>
		private readonly int availableThreadLimit;

		/// <summary>
		/// Время ожидания длнных вызовов в потоках.
		/// </summary>
		private readonly TimeSpan waitTimeout;

		/// <summary>
		/// Семафор для управления доступом к потокам ThreadPool.
		/// </summary>
		private readonly SemaphoreSlim queueSemaphore;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DispatchMessageSink"/>.
		/// </summary>
		public DispatchMessageSink() {
			availableThreadLimit = CalculateAvailableThreadLimit();
			waitTimeout = TimeSpan.FromSeconds(60);
			queueSemaphore = new SemaphoreSlim(availableThreadLimit);
		}

		/// <summary>
		/// Обработка сообщения.
		/// </summary>
		/// <param name="message">
		/// Входящее сообщение.
		/// </param>
		/// <returns>
		/// Результирующее сообщение.
		/// </returns>
		public async override Task<Message> ProcessMessage(Message message) {
			// Проверка количества освободившихся потоков
			ThreadPool.GetAvailableThreads(out int availableWorkerThreads, out int _);
			// Example: with a limit of 20, calls skip the semaphore while more than 40 pool worker
			// threads are free; otherwise no more than 20 run through the gated path at once.
			if (availableWorkerThreads > availableThreadLimit * 2) {
				return await ProcessMessageCore(message).ConfigureAwait(false);
			} else {
				// Отбрасываем сообщения в случае сильной загрузки сервера и долгого ожидания
				// на входе
				if (!await queueSemaphore.WaitAsync(waitTimeout).ConfigureAwait(false)) {
					// A call that gets no slot within waitTimeout (60 seconds) fails with
					// ServerBusy instead of waiting longer.
					throw new RemotingException(Strings.ErrorServerBusy);
				}

				// The try starts only after a slot was taken, so Release is never called for a
				// wait that timed out.
				try {
					return await ProcessMessageCore(message).ConfigureAwait(false);
				} finally {
					// Освобождаем вход в случае максимальной обработки сообщений
					queueSemaphore.Release();
				}
			}
		}

		/// <summary>
		/// Установка следующего вызываемого менеджера сообщений в цепочке ответственности.
		/// </summary>
		/// <param name="sink">Следующий вызываемый менеджер сообщений.</param>
		/// <exception cref="NotSupportedException">Данный метод не поддерживается.</exception>
		public override void SetNext(IServerMessageSink sink) {
			// This sink ends the chain: it invokes the target itself and never forwards.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Освобождает ресурсы.
		/// </summary>
		/// <param name="disposing">Признак того, что освобждение ресурсов инициировали пользовательским кодом.</param>
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);

			if (disposing) {
				// Освобождаем Semaphor
				queueSemaphore.Dispose();
			}
		}

		/// <summary>
		/// Обработка сообщения.
		/// </summary>
		/// <param name="message">
		/// Входящее сообщение.
		/// </param>
		/// <returns>
		/// Результирующее сообщение.
		/// </returns>
		private static async Task<Message> ProcessMessageCore(Message message) {
			MethodCallMessage callMethod = message as MethodCallMessage;
			if (callMethod == null) {
				// This throw is outside the try below, so a wrong message type reaches the caller
				// as an exception rather than as a result message.
				throw new NotSupportedException();
			}
			// From here on every failure, including method lookup and the cast of Object, is
			// returned inside the result message instead of being thrown.
			try {
				MethodInfo methodInfo = callMethod.GetMethodInfoSafe();
				object[] paramValues = callMethod.GetParamValues();
				MarshalByRefObjectBase realObject = (MarshalByRefObjectBase)callMethod.Object;

				// The lease is renewed before the invoke, so even a long call extends the object's
				// life. Objects whose lifetime service is not an ILease are not renewed.
				RenewObjectOnCall(realObject);

				object returnValue = methodInfo.Invoke(realObject, paramValues);

				// Поддержка методов, возвращающих void/Task/Task<T>
				if (typeof(Task).IsAssignableFrom(methodInfo.ReturnType)) {
					// Метод возвращает Task, результат которого нужно дождаться
					Task returnValueAsTask = returnValue as Task;
					if (returnValueAsTask != null) {
						await returnValueAsTask.ConfigureAwait(false);

						// Результат (.Result) есть только у обобщенного Task<T>
						if (!methodInfo.ReturnType.IsGenericType) {
							// this is just a Task, not a Task<T>
							returnValue = null;
						} else {
							// can call returnValueAsTask.Result now, but we must
							// do it with reflection since we are polymorphic and
							// do not know the type at compile-time
							returnValue = methodInfo.ReturnType.GetProperty("Result")?.GetValue(returnValueAsTask);
						}
					}
				}

				return new MethodCallResultMessage {
					ReturnValue = returnValue,
					OutParameters = GetOutParameters(callMethod.Parameters, paramValues)
				};
			} catch (TargetInvocationException tie) {
				// Invoke wraps the target's exception, so it is unwrapped to give the client the
				// method's own exception.
				return new MethodCallResultMessage {
					Exception = tie.InnerException ?? tie
				};
			} catch (Exception ex) {
				return new MethodCallResultMessage {
					Exception = ex
				};
			}
		}

		/// <summary>
		/// Обновления срока жизни объекта.
		/// </summary>
		/// <param name="obj">Удаленный объект.</param>
		private static void RenewObjectOnCall(MarshalByRefObjectBase obj) {
			var lease = obj.GetLifetimeService() as ILease;
			if (lease != null) {
				lease.Renew(lease.RenewOnCallTime);
			}
		}

		/// <summary>
		/// Получение выходных параметров метода по переданным входным параметрам и результирующимм.
		/// </summary>
		/// <param name="methodParams">Входные параметры метода.</param>
		/// <param name="paramValues">Результирующие значения параметров.</param>
		/// <returns>Выходные параметры.</returns>
		private static MethodCallOutParameter[] GetOutParameters(MethodCallParameter[] methodParams, object[] paramValues) {
			// No parameters gives null, not an empty array.
			if (methodParams == null || methodParams.Length == 0) {
				return null;
			}

			List<MethodCallOutParameter> res = new List<MethodCallOutParameter>();
			for (int i = 0; i < methodParams.Length; i++) {
				MethodCallParameter methodParam = methodParams[i];
				// paramValues is index-aligned with methodParams. Invoke writes out values back
				// into this array, so they are read after the call.
				object resultValue = paramValues[i];

				if (methodParam.IsOut) {
					res.Add(new MethodCallOutParameter {
						ParameterName = methodParam.ParameterName,
						OutValue = resultValue
					});
				}
			}
			return res.ToArray();
		}

		/// <summary>
		/// Метод вычисляет лимит доступных к использованию потоков.
		/// </summary>
		/// <returns>
		/// Лимит доступных к использованию потоков.
		/// </returns>
		private static int CalculateAvailableThreadLimit() {
			int defaultThreadLimit = 20;
			ThreadPool.GetMaxThreads(out int workerThreadLimit, out int _);

			// Example: a pool maximum of 32767 gives 20, and a maximum of 30 gives 15.
			return Math.Min(workerThreadLimit / 2, defaultThreadLimit);
		}
	}
}
