/*
 * Intercepts each call on a service API proxy, packs the method's declaring type, name and
 * arguments into a ServiceApiRequest, serializes it and sends it through the lazily created
 * dispatcher, then deserializes the reply into the method's return type. The return type picks the
 * path: other calls block on Dispatch, non-generic Task methods return the dispatcher's task, and
 * Task<T> methods get a reflection-built TaskCompletionSource<T> completed by a continuation.
 * Dispatchers that also implement IServiceApiDispatcher2 receive the whole serialized request;
 * others receive only its body, and their reply is wrapped with null as its second part.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Daldalio.Adaxes.Service.RemoteExecution.Json;
using Daldalio.Adaxes.Utils;
using static Daldalio.Adaxes.Service.RemoteExecution.ServiceApiProxyInterceptor;

namespace Daldalio.Adaxes.Service.RemoteExecution
{
	internal class ServiceApiProxyInterceptor : IInterceptor
    {
		private enum MethodType
		{
			Synchronous,
			AsyncAction,
			AsyncFunction
		}

		/// <summary>
		/// Protected so instances come from GetAll, which wraps the single interceptor in the array
		/// the proxy generator expects.
		/// </summary>
		protected ServiceApiProxyInterceptor(Lazy<IServiceApiDispatcher> dispatcher)
		{
			this.dispatcher = dispatcher;
		}

		public void Intercept(IInvocation invocation)
		{
			// GetDispatcher from the mixed-in holder interface is answered locally with the
			// dispatcher itself, forcing its lazy creation without any remote call.
			if (invocation.Method == getDispatcherMethod)
			{
				invocation.ReturnValue = this.dispatcher.Value;
				return;
			}

			var methodType = GetMethodType(invocation.Method.ReturnType);
			switch (methodType)
			{
				case MethodType.AsyncAction:
					this.InterceptAsynchronousAction(invocation);
					return;

				case MethodType.AsyncFunction:
					this.InterceptAsynchronousFunction(invocation);
					return;

				case MethodType.Synchronous:
				default:
					this.InterceptSynchronous(invocation);
					return;
			}
		}

		public static IInterceptor[] GetAll(Lazy<IServiceApiDispatcher> dispatcher)
		{
			return new IInterceptor[] {
				new ServiceApiProxyInterceptor(dispatcher)
			};
		}

		#region Impl

		/// <summary>
		/// Type is the method's declaring type, so a member inherited from a base interface is sent
		/// under that base interface.
		/// </summary>
		private ServiceApiRequest CreateRequest(IInvocation invocation)
		{
			var method = ExtractMethodInfo(invocation);
			return new ServiceApiRequest
			{
				Type = method.DeclaringType,
				Action = method.Name,
				Args = BuildMethodParameterInfos(method, invocation.Arguments)
			};
		}

		private static MethodInfo ExtractMethodInfo(IInvocation invocation)
		{
			return invocation.Method;
		}

		private object DeserializeResult(ServiceApiSerializedData serializedData, Type returnType)
		{
			return serializer.Deserialize(serializedData, returnType);
		}

		/// <summary>
		/// The call blocks until the dispatcher replies; for void methods the reply is received but
		/// not deserialized.
		/// </summary>
		private void InterceptSynchronous(IInvocation invocation)
		{
			var request = this.CreateRequest(invocation);
			var serializedRequest = serializer.Serialize(request, typeof(ServiceApiRequest));
			// The as/is pair just tests whether the richer dispatcher interface is available.
			var serializedResult = ((this.dispatcher.Value as IServiceApiDispatcher2) is IServiceApiDispatcher2 dispatcher2)
				? dispatcher2.Dispatch(serializedRequest)
				: new ServiceApiSerializedData(this.dispatcher.Value.Dispatch(serializedRequest.Body), null);

			if (invocation.Method.ReturnType != typeof(void))
			{
				invocation.ReturnValue = this.DeserializeResult(serializedResult, invocation.Method.ReturnType);
			}
		}

		/// <summary>
		/// The dispatcher's task is returned as-is, so the caller awaits completion only and any
		/// reply content is not read.
		/// </summary>
		private void InterceptAsynchronousAction(IInvocation invocation)
		{
			var request = this.CreateRequest(invocation);
			var serializedRequest = serializer.Serialize(request, typeof(ServiceApiRequest));
			if ((this.dispatcher.Value as IServiceApiDispatcher2) is IServiceApiDispatcher2 dispatcher2)
				invocation.ReturnValue = dispatcher2.DispatchAsync(serializedRequest);
			else
				invocation.ReturnValue = this.dispatcher.Value.DispatchAsync(serializedRequest.Body);
		}

		private void InterceptAsynchronousFunction(IInvocation invocation)
		{
			var returnedType = invocation.Method.ReturnType;

			var request = this.CreateRequest(invocation);
			var serializedRequest = serializer.Serialize(request, typeof(ServiceApiRequest));

			// The single generic argument of the return type is the result type, e.g. Task<string>
			// gives string.
			var taskReturnType = returnedType.GetGenericArguments()[0];
			var tcs = new TaskCompletionSourceDispatcher(taskReturnType);
			// The task is handed back before dispatching so the caller gets it immediately; the
			// continuations below complete it exactly once.
			invocation.ReturnValue = tcs.Task;

			if ((this.dispatcher.Value as IServiceApiDispatcher2) is IServiceApiDispatcher2 dispatcher2)
			{
				// Cancellation and faults are forwarded, GetBaseException unwraps the
				// AggregateException, and a deserialization failure faults the returned task
				// instead of escaping the continuation. ExecuteSynchronously on the default
				// scheduler keeps completion off the caller's synchronization context.
				dispatcher2.DispatchAsync(serializedRequest).ContinueWith(prevTask =>
				{
					if (prevTask.IsCanceled)
					{
						tcs.SetCanceled();
						return;
					}
					if (prevTask.IsFaulted)
					{
						tcs.SetException(prevTask.Exception.GetBaseException());
						return;
					}

					var serializedResult = prevTask.Result;

					try
					{
						var returnValue = DeserializeResult(serializedResult, taskReturnType);
						tcs.SetResult(returnValue);
					}
					catch (Exception ex)
					{
						tcs.SetException(ex);
					}
					return;
				}, System.Threading.CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
			}
			else {
				dispatcher.Value.DispatchAsync(serializedRequest.Body).ContinueWith(prevTask =>
				{
					if (prevTask.IsCanceled)
					{
						tcs.SetCanceled();
						return;
					}
					if (prevTask.IsFaulted)
					{
						tcs.SetException(prevTask.Exception.GetBaseException());
						return;
					}

					var serializedResult = prevTask.Result;

					try
					{
						var returnValue = DeserializeResult(new ServiceApiSerializedData(serializedResult, null), taskReturnType);
						tcs.SetResult(returnValue);
					}
					catch (Exception ex)
					{
						tcs.SetException(ex);
					}
					return;
				}, System.Threading.CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
			}
		}

		/// <summary>
		/// Arguments pair with parameters by position and each records the declared parameter type,
		/// not the runtime type; an object parameter given a string is recorded as object.
		/// </summary>
		private static ServiceApiRequestArg[] BuildMethodParameterInfos(MethodInfo targetMethod, object[] args)
		{
			var targetParameters = targetMethod.GetParameters();
			var methodParameterInfos = new ServiceApiRequestArg[targetParameters.Length];
			for (int i = 0; i < targetParameters.Length; i++)
			{
				var arg = args[i];
				var targetParameter = targetParameters[i];
				methodParameterInfos[i] = new ServiceApiRequestArg(targetParameter.ParameterType, arg);
			}
			return methodParameterInfos;
		}

		/// <summary>
		/// Examples: void or int gives Synchronous, Task gives AsyncAction, Task&lt;int&gt; gives
		/// AsyncFunction; any generic type assignable to Task counts as a function.
		/// </summary>
		private static MethodType GetMethodType(Type returnType)
		{
			if (returnType == typeof(void)
				|| !typeof(Task).IsAssignableFrom(returnType))
			{
				return MethodType.Synchronous;
			}

			if (!returnType.GetTypeInfo().IsGenericType)
			{
				return MethodType.AsyncAction;
			}

			return MethodType.AsyncFunction;
		}

		#endregion

		#region Fields

		private readonly Lazy<IServiceApiDispatcher> dispatcher;

		private static readonly IServiceApiSerializer serializer = new JsonServiceApiSerializerClient();

		/// <summary>
		/// Kept for the reference comparison in Intercept that detects GetDispatcher calls.
		/// </summary>
		private static readonly MethodInfo getDispatcherMethod = typeof(IServiceApiDispatcherHolder).GetMethod(nameof(IServiceApiDispatcherHolder.GetDispatcher));

		/// <summary>
		/// Wraps TaskCompletionSource&lt;T&gt; through reflection because T is known only at run
		/// time from the intercepted method's return type.
		/// </summary>
		private class TaskCompletionSourceDispatcher
		{
			private readonly Type targetType;
			private readonly object target;

			public TaskCompletionSourceDispatcher(Type taskReturnType)
			{
				this.targetType = typeof(TaskCompletionSource<>).MakeGenericType(taskReturnType);
				this.target = Activator.CreateInstance(this.targetType);
			}

			/// <summary>
			/// The Task property of TaskCompletionSource&lt;T&gt; is really a Task&lt;T&gt;, which
			/// is what the proxy must return for the declared return type.
			/// </summary>
			public Task Task => (Task) this.targetType.GetProperty("Task").GetValue(this.target);

			public void SetCanceled()
			{
				// The empty type array selects the parameterless SetCanceled overload explicitly.
				var method = this.targetType.GetMethod("SetCanceled", new Type[0]);
				method.Invoke(this.target, new object[0]);
			}

			public void SetException(Exception exception)
			{
				var method = this.targetType.GetMethod("SetException", new Type[] { typeof(Exception) });
				method.Invoke(this.target, new object[] { exception });
			}

			public void SetResult(object value)
			{
				// TResult is an unknown type in our context so we cannot map SetResult to the function /we don't know the args types/. 
				// Luckily result is 1 argument, so we can avoid exceptions.
				this.targetType.GetMethod("SetResult").Invoke(this.target, new object[] { value });
			}
		}
		#endregion
	}
}
