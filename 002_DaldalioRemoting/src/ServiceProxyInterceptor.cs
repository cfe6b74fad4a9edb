using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Daldalio.Remoting.Channels;
using Daldalio.Remoting.Messaging;
using Daldalio.Remoting.Resources;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting
{
	/// <summary>
	/// Behind every proxy a <see cref="RemotingClient"/> builds: answers <see cref="IServiceProxy.ObjRef"/>
	/// itself and turns every other call into a <see cref="MethodCallMessage"/> sent to the object's
	/// URI. The result's exception is thrown, its out values are copied back. Methods returning a
	/// <see cref="Task"/> are sent asynchronously.
	/// </summary>
	internal sealed class ServiceProxyInterceptor : IInterceptor
	{
		private static readonly MethodInfo castTaskMethod =
			typeof(ServiceProxyInterceptor).GetMethod(nameof(CastTask), BindingFlags.NonPublic | BindingFlags.Static)!;

		private readonly ObjRef objRef;
		private readonly RemotingClient client;

		public ServiceProxyInterceptor(ObjRef objRef, RemotingClient client)
		{
			ExceptionHelper.ThrowIfNull(objRef, nameof(objRef));
			ExceptionHelper.ThrowIfNull(client, nameof(client));

			this.objRef = objRef;
			this.client = client;
		}

		public void Intercept(IInvocation invocation)
		{
			var method = invocation.Method;
			if (method.DeclaringType == typeof(IServiceProxy))
			{
				invocation.ReturnValue = objRef;
				return;
			}

			var message = CreateMessage(invocation);
			var returnType = method.ReturnType;
			if (!typeof(Task).IsAssignableFrom(returnType))
			{
				invocation.ReturnValue = GetResult(client.SendMessage(objRef.Uri, message), invocation);
				return;
			}

			var task = SendMessageAsync(message, invocation);
			invocation.ReturnValue = returnType.IsGenericType
				? castTaskMethod.MakeGenericMethod(returnType.GetGenericArguments()[0]).Invoke(null, new object[] { task })
				: task;
		}

		private MethodCallMessage CreateMessage(IInvocation invocation)
		{
			var parameters = invocation.Method.GetParameters();
			var callParameters = new MethodCallParameter[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				callParameters[i] = new MethodCallParameter {
					ParameterName = parameters[i].Name,
					ParameterType = parameters[i].ParameterType,
					// ref and out parameters both come back in the result.
					IsOut = parameters[i].ParameterType.IsByRef,
					Value = invocation.Arguments[i]
				};
			}

			return new MethodCallMessage {
				// The proxy itself leaves as its ObjRef, which the server resolves to the object.
				Object = invocation.Proxy,
				MethodName = invocation.Method.Name,
				Type = invocation.Method.DeclaringType,
				Parameters = callParameters
			};
		}

		private async Task<object> SendMessageAsync(Message message, IInvocation invocation)
		{
			var result = await client.SendMessageAsync(objRef.Uri, message).ConfigureAwait(false);
			return GetResult(result, invocation);
		}

		private static object GetResult(Message result, IInvocation invocation)
		{
			if (!(result is MethodCallResultMessage resultMessage))
				throw new ProtocolErrorException(Strings.ErrorInvalidResponseType);

			if (resultMessage.Exception != null)
				ExceptionDispatchInfo.Capture(resultMessage.Exception).Throw();

			if (resultMessage.OutParameters != null)
			{
				var parameters = invocation.Method.GetParameters();
				foreach (var outParameter in resultMessage.OutParameters)
				{
					var index = Array.FindIndex(parameters, p => p.Name == outParameter.ParameterName);
					if (index >= 0)
						invocation.SetArgumentValue(index, outParameter.OutValue);
				}
			}

			return resultMessage.ReturnValue;
		}

		private static async Task<T> CastTask<T>(Task<object> task)
		{
			return (T)await task.ConfigureAwait(false);
		}
	}
}
