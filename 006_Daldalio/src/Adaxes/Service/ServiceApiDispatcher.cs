/*
 * Takes a serialized request naming a target type, a method name and typed arguments, and calls
 * the matching public instance method on the wrapped delegatee by reflection. The synchronous path
 * serializes the return value using the method's declared return type, and returns null for void
 * methods. The asynchronous path waits for the returned Task and serializes its Result using the
 * Task's generic argument. Requests may only name T, the interfaces T implements, and
 * IDirectoryObjectFetcher when T is an enumerator of DirectoryObjectDto. The string overloads wrap
 * and unwrap ServiceApiSerializedData around the same logic.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Remoting;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Service.RemoteExecution;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Service;

/// <summary>
/// A class responsible for the service API
/// </summary>
internal class ServiceApiDispatcher<T> : AdmMarshalByRefObject, IServiceApiDispatcher2, IDelegateeProvider
{
	/// <summary>
	/// Every dispatched method is invoked on this object, and GetDelegatee returns it as is.
	/// </summary>
	private readonly T delegatee;

	private readonly IServiceApiSerializer serializer;

	/// <summary>
	/// Initializes a new instance of the ServiceApiDispatcher class.
	/// </summary>
	public ServiceApiDispatcher(T delegatee, IServiceApiSerializer serializer)
	{
		this.delegatee = delegatee;
		this.serializer = serializer;
	}

	/// <summary>
	/// Handles the API request and provides a response.
	/// </summary>
	public string Dispatch(string requestSerialized)
	{
		var serializedData = new ServiceApiSerializedData(requestSerialized, null);
		var result = this.Dispatch(serializedData);
		// The null-conditional is needed because void methods produce no serialized data, so the
		// string overload returns null for them.
		return result?.Body;
	}

	/// <summary>
	/// Handles the API request and provides a response asynchronously.
	/// </summary>
	public async Task<string> DispatchAsync(string requestSerialized)
	{
		var serializedData = new ServiceApiSerializedData(requestSerialized, null);
		var result = await this.DispatchAsync(serializedData)
			.ConfigureAwait(false);
		// A non-generic Task completes with null data, so this returns null in that case.
		return result?.Body;
	}

	/// <summary>
	/// Handles the API request and provides a response.
	/// </summary>
	/// <param name="serializedData">Contains serialized API request data. Return value contains serialized data of the execution response.</param>
	public ServiceApiSerializedData Dispatch(ServiceApiSerializedData serializedData)
	{
		ExceptionHelper.ThrowIfNull(serializedData, nameof(serializedData));

		var request = (ServiceApiRequest)serializer.Deserialize(serializedData, typeof(ServiceApiRequest));
		var result = DispatchCore(request);
		// For void methods Invoke returns null, so nothing is serialized.
		if (result.ReturnType == typeof(void))
		{
			return null;
		}
		// The value is serialized as the declared return type, not as its runtime type.
		return serializer.Serialize(result.Result, result.ReturnType);
	}

	/// <summary>
	/// Handles the API request and provides a response asynchronously.
	/// </summary>
	/// <param name="serializedData">Contains serialized API request data.</param>
	/// <returns>Returns serialized data of the execution response.</returns>
	public Task<ServiceApiSerializedData> DispatchAsync(ServiceApiSerializedData serializedData)
	{
		ExceptionHelper.ThrowIfNull(serializedData, nameof(serializedData));

		var request = (ServiceApiRequest)serializer.Deserialize(serializedData, typeof(ServiceApiRequest));

		// The response task completes only after the delegatee's task has finished and its result
		// has been serialized.
		var tcs = new TaskCompletionSource<ServiceApiSerializedData>();

		// The method runs synchronously on the caller's thread, and its return value is cast to
		// Task. The target method must therefore return Task or Task<TResult>.
		var result = DispatchCore(request);
		((System.Threading.Tasks.Task)result.Result).ContinueWith(prevTask =>
		{
			// The continuation runs with no cancellation token and no conditions, so it runs
			// however the delegatee's task ends. It runs inline on the thread that completes that
			// task.
			if (prevTask.IsCanceled)
			{
				tcs.SetCanceled();
				return;
			}

			if (prevTask.IsFaulted)
			{
				// GetBaseException unwraps the AggregateException, so the caller sees the original
				// error.
				tcs.SetException(prevTask.Exception.GetBaseException());
				return;
			}

			if (!result.ReturnType.GetTypeInfo().IsGenericType)
			{
				tcs.SetResult(null);
			}
			else
			{
				try
				{
					// For example, a Task<int> return type gives an element type of int. Result is
					// read by reflection and does not block, because prevTask has already
					// completed.
					var elementType = result.ReturnType.GetGenericArguments()[0];
					var taskResult = result.ReturnType.GetProperty(nameof(Task<object>.Result)).GetValue(prevTask);
					var serializedResult = serializer.Serialize(taskResult, elementType);
					tcs.SetResult(serializedResult);
				}
				catch (Exception ex)
				{
					// Reflection or serialization failures fault the response task instead of
					// being lost inside the continuation.
					tcs.SetException(ex);
				}
			}
		}, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);

		return tcs.Task;
	}

	public object GetDelegatee() => delegatee;

	/// <summary>
	/// Holds the raw returned value together with the method's declared return type, which decides
	/// how the value is serialized.
	/// </summary>
	readonly struct DispatchResult(object result, Type returnType)
	{
		public object Result { get; } = result;

		public Type ReturnType { get; } = returnType;
	}

	private DispatchResult DispatchCore(ServiceApiRequest request)
	{
		// An empty type array matches only parameterless overloads, and the null argument list is
		// what Invoke gets for them.
		Type[] argTypes = Type.EmptyTypes;
		object[] args = null;
		if (request.Args != null && request.Args.Length > 0)
		{
			argTypes = new Type[request.Args.Length];
			args = new object[request.Args.Length];
			for (int i = 0; i < request.Args.Length; i++)
			{
				// Overloads are chosen by each argument's declared ArgType rather than its value's
				// type, so a null value can still select an overload.
				argTypes[i] = request.Args[i].ArgType;
				args[i] = request.Args[i].Value;
			}
		}

		// Use reflection to find the appropriate method.
		if (!allowedTypes.Contains(request.Type))
		{
			// Types outside allowedTypes are rejected before lookup, with the same message as a
			// missing method.
			var message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorMethodNotFoundTemplate, request.Action, typeof(T));
			throw new ArgumentException(message);
		}
		// Parameter types must match exactly among public instance methods of the requested type.
		var methodInfo = request.Type.GetMethod(request.Action, BindingFlags.Instance | BindingFlags.Public, null, argTypes, null);

		if (methodInfo == null)
		{
			var message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorMethodNotFoundTemplate, request.Action, typeof(T));
			throw new ArgumentException(message);
		}

		try
		{
			var executionResult = methodInfo.Invoke(delegatee, args);
			return new DispatchResult(executionResult, methodInfo.ReturnType);
		}
		catch (TargetInvocationException ex)
		{
			if (ex.InnerException != null)
			{
				// Rethrows the method's own exception in place of the reflection wrapper.
				throw ex.InnerException;
			}
			throw;
		}
	}

	private static HashSet<Type> GetAllowedTypes(Type t)
	{
		var allowedTypes = new HashSet<Type>();
		allowedTypes.Add(t);
		// Interface types are added so that requests can address methods through an interface T
		// implements.
		allowedTypes.UnionWith(t.GetInterfaces());

		if (t == typeof(IEnumerator<DirectoryObjectDto>))
		{
			allowedTypes.Add(typeof(IDirectoryObjectFetcher));
		}

		return allowedTypes;
	}

	/// <summary>
	/// Because this field is static in a generic class, each closed T gets one set, built once.
	/// </summary>
	private static readonly HashSet<Type> allowedTypes = GetAllowedTypes(typeof(T));
}
